/*
 * A downloadable resource described by server JSON, bindable through its progress, percentage and
 * status. Start creates the download once and hooks its property changes before doing anything
 * else. It then checks any file already on disk with Verify and either starts the download or
 * marks itself complete at once. DownloadCompleted fires on both paths, so listeners see one kind
 * of completion whether or not bytes were fetched.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using MivoVik.Core.Services;

namespace MivoVik.Core.DataModel
{
    public class ResourceFile : MvxNotifyPropertyChanged
    {
        private double percentage;
        private double progress;
        private DownloadFileStatus status;
        private FileStream fileStream;
        private IDownloadFile downloadFile;

        [JsonProperty(PropertyName = "root")]
        public string Root { get; set; }

        [JsonProperty(PropertyName = "id")]
        public string ID { get; set; }

        [JsonProperty(PropertyName = "fileType")]
        public string FileType { get; set; }

        [JsonProperty(PropertyName = "fileName")]
        public string FileName { get; set; }

        [JsonProperty(PropertyName = "cmpsrType")]
        public string CompressorType { get; set; }

        [JsonProperty(PropertyName = "lang")]
        public string Language { get; set; }

        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }

        [JsonProperty(PropertyName = "contentUrl")]
        public string ContentUrl{ get; set; }

        /// <summary>
        /// Whole-number percent from 0 to 100, derived from Progress.
        /// </summary>
        [JsonIgnore]
        public double Percentage
        {
            get => percentage;
            private set => SetProperty(ref percentage, value);
        }

        /// <summary>
        /// Fraction from 0 to 1 of bytes written against bytes expected.
        /// </summary>
        [JsonIgnore]
        public double Progress
        {
            get => progress;
            private set => SetProperty(ref progress, value);
        }

        [JsonIgnore]
        public DownloadFileStatus Status
        {
            get => status;
            private set => SetProperty(ref status, value);
        }

        /// <summary>
        /// Empty until Start has created the download, then the manager's target path for it.
        /// </summary>
        [JsonIgnore]
        public string LocalPath => downloadFile != null ? DownloadManager.PathNameForDownloadedFile(downloadFile) : string.Empty;

        [JsonIgnore]
        public EventHandler DownloadCompleted;

        /// <summary>
        /// Both services are resolved from the IoC container on every access, so the container must
        /// be set up before these members are used.
        /// </summary>
        [JsonIgnore]
        public IAppPreferenceService AppPreference => Mvx.IoCProvider.Resolve<IAppPreferenceService>();

        [JsonIgnore]
        private IDownloadManager DownloadManager => Mvx.IoCProvider.Resolve<IDownloadManager>();

        /// <summary>
        /// Returns false when there is no file at the path. Otherwise it asks the content endpoint
        /// for the expected MD5. If that lookup gives null, the existing file is accepted as it is.
        /// </summary>
        public async Task<bool> Verify(string path)
        {
            if(!File.Exists(path))
            {
                return false;
            }

            var resource = await Mvx.IoCProvider.Resolve<IProxyService>().PostAsync<ResourceFileContent>(ContentUrl);
            if(resource == null)
            {
                return true;
            }

            using var fileStream = File.OpenRead(path);
            var md5 = MD5.HashData(fileStream);
            fileStream.Close();
            // BitConverter gives text like "0A-1B-…"; removing the dashes gives "0A1B…", which is
            // compared with the server value ignoring case.
            return BitConverter.ToString(md5).Replace("-",string.Empty).Equals(resource.Md5, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Does nothing on later calls, because downloadFile is set the first time.
        /// </summary>
        public async Task Start()
        {
            if (downloadFile == null)
            {
                downloadFile = DownloadManager.CreateDownloadFile(Url);

                // The handler is attached before the download starts, so early status and
                // byte-count changes are not missed.
                downloadFile.PropertyChanged += (sender, e) =>
                {
                    var d = (IDownloadFile)sender;
                    if (e.PropertyName == nameof(d.Status))
                    {
                        // Mirrors the download's status onto this object and raises
                        // DownloadCompleted when it reaches COMPLETED.
                        Status = d.Status;

                        switch (d.Status)
                        {
                            case DownloadFileStatus.COMPLETED:
                                DownloadCompleted?.Invoke(this, EventArgs.Empty);
                                break;
                        }
                    }

                    if (e.PropertyName == nameof(d.TotalBytesWritten) || e.PropertyName == nameof(d.TotalBytesExpected))
                    {
                        float total = d.TotalBytesExpected;
                        float written = d.TotalBytesWritten;

                        // The expected size can be zero before it is known; the guard avoids
                        // dividing by it. For example, 512 of 2048 bytes gives Progress 0.25 and
                        // Percentage 25.
                        if (total > 0)
                        {
                            Progress = written / total;
                            // Reads the field just updated by the Progress setter above.
                            Percentage = Math.Round(progress * 100);
                        }
                    }
                };

                var path = DownloadManager.PathNameForDownloadedFile(downloadFile);

                // A file already on disk that passes Verify is not downloaded again.
                if (!await Verify(path))
                {
                    DownloadManager.Start(downloadFile, true);
                }
                else
                {
                    // Sets the finished values by hand, because no download events will come.
                    Progress = 1;
                    Percentage = 100;
                    Status = DownloadFileStatus.COMPLETED;
                    DownloadCompleted?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Comma-joined file type, compressor type and language.
        /// </summary>
        public override string ToString()
        {
            return $"{FileType},{CompressorType},{Language}";
        }
    }
}
