// Stands in for Plugin.DownloadManager: downloads over HTTP to the path PathNameForDownloadedFile gives, reporting through PropertyChanged.
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Plugin.DownloadManager.Abstractions;

namespace Plugin.DownloadManager.Abstractions
{
    public enum DownloadFileStatus { PENDING, RUNNING, PAUSED, COMPLETED, CANCELED, FAILED }

    public interface IDownloadFile : INotifyPropertyChanged
    {
        string Url { get; }
        DownloadFileStatus Status { get; }
        float TotalBytesExpected { get; }
        float TotalBytesWritten { get; }
    }

    public interface IDownloadManager
    {
        Func<IDownloadFile, string> PathNameForDownloadedFile { get; set; }
        IDownloadFile CreateDownloadFile(string url);
        void Start(IDownloadFile file, bool mobileNetworkAllowed = true);
    }
}

namespace Plugin.DownloadManager
{
    public class DownloadFile : IDownloadFile
    {
        DownloadFileStatus status;
        float expected, written;

        public DownloadFile(string url) => Url = url;

        public event PropertyChangedEventHandler PropertyChanged;
        public string Url { get; }
        public DownloadFileStatus Status { get => status; internal set => Set(ref status, value); }
        public float TotalBytesExpected { get => expected; internal set => Set(ref expected, value); }
        public float TotalBytesWritten { get => written; internal set => Set(ref written, value); }

        void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    public class DownloadManager : IDownloadManager
    {
        static readonly HttpClient http = new HttpClient();

        /// <summary>Set by the app's platform part: where a file is stored.</summary>
        public Func<IDownloadFile, string> PathNameForDownloadedFile { get; set; }

        public IDownloadFile CreateDownloadFile(string url) => new DownloadFile(url);

        /// <summary>Runs in the background; there is no mobile network here, so mobileNetworkAllowed changes nothing.</summary>
        public void Start(IDownloadFile file, bool mobileNetworkAllowed = true)
        {
            var f = (DownloadFile)file;
            var path = PathNameForDownloadedFile(f);
            f.Status = DownloadFileStatus.PENDING;
            // The download runs as a pool task inside this process instead of in the platform's
            // download service, so it ends when the app exits and PropertyChanged is raised on a
            // pool thread.
            Task.Run(() => Download(f, path));
        }

        static async Task Download(DownloadFile f, string path)
        {
            var part = path + ".part";
            try
            {
                f.Status = DownloadFileStatus.RUNNING;
                using (var response = await http.GetAsync(f.Url, HttpCompletionOption.ResponseHeadersRead))
                {
                    response.EnsureSuccessStatusCode();
                    f.TotalBytesExpected = response.Content.Headers.ContentLength ?? 0;
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                    using (var source = await response.Content.ReadAsStreamAsync())
                    using (var target = File.Create(part))
                    {
                        var buffer = new byte[81920];
                        int n;
                        while ((n = await source.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            await target.WriteAsync(buffer, 0, n);
                            f.TotalBytesWritten += n;
                        }
                    }
                }
                if (f.TotalBytesExpected == 0) f.TotalBytesExpected = f.TotalBytesWritten;
                File.Move(part, path, true);
                f.Status = DownloadFileStatus.COMPLETED;
            }
            catch (Exception)
            {
                if (File.Exists(part)) File.Delete(part);
                f.Status = DownloadFileStatus.FAILED;
            }
        }
    }
}
