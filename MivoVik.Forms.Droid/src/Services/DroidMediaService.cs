/*
 * FileExists checks the local file system directly, and OpenFile starts a view intent for the
 * file's path.
 */
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using MivoVik.Core.Services;

namespace MivoVik.Forms.Droid.Services
{
    public class DroidMediaService : MediaService
    {
        public override bool FileExists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Hands the file to the app that views it.
        /// </summary>
        public override Task OpenFile(string path)
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("file://" + path)).AddFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);
            return Task.CompletedTask;
        }
    }
}
