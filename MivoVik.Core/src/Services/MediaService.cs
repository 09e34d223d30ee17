/*
 * Supplies file and media access: reading resources embedded in this assembly, and thin wrappers
 * over the Xamarin.Essentials file picker and media picker. Checking whether a file exists and
 * opening a file are left abstract, so each platform subclass supplies them. Of the picker
 * methods, only PickPhotoAsync catches errors and turns them into null.
 */
using Xamarin.Essentials;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Linq;

namespace MivoVik.Core.Services
{
    public abstract class MediaService : IMediaService
    {
        public Stream GetEmbedStreamFromCore(string path)
        {
            var assembly = typeof(MediaService).Assembly;
            // The match is by suffix against the full manifest resource names, so the first name
            // that ends with the given text is the one opened.
            var resourceName = assembly.GetManifestResourceNames().FirstOrDefault(r => r.EndsWith(path));
            if (resourceName == null)
            {
                return null;
            }

            return assembly.GetManifestResourceStream(resourceName);
        }

        public abstract bool FileExists(string path);

        public virtual async Task<Stream> OpenReadAsync(FileResult fileResult)
        {
            return await fileResult.OpenReadAsync();
        }

        public virtual async Task<FileResult> PickFileAsync(PickOptions options = null)
        {
            return await Xamarin.Essentials.FilePicker.PickAsync(options);
        }

        public virtual async Task<IEnumerable<FileResult>> PickMultipleFileAsync(PickOptions options = null)
        {
            return await Xamarin.Essentials.FilePicker.PickMultipleAsync(options);
        }

        public abstract Task OpenFile(string path);

        public async Task<FileResult> PickPhotoAsync()
        {
            // Every exception becomes null, so a caller gets the same null for an unsupported
            // device, a refused permission or any other failure.
            try
            {
                return await MediaPicker.PickPhotoAsync();
            }
            catch (FeatureNotSupportedException)
            {
                // Feature is not supported on the device
                return null;
            }
            catch (PermissionException)
            {
                // Permissions not granted
                return null;
            }
            catch (System.Exception)
            {
                // Other error has occurred.
                return null;
            }
        }
    }
}
