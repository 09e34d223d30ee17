/*
 * Builds a zip in the cache folder holding log archives, local database files and any attachments,
 * then posts it with the feedback fields to the feedback service path as a multipart request.
 * Services are resolved from the MvvmCross container at call time, and the subclass supplies only
 * how the user's email is obtained.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using MvvmCross;
using NLog;
using RestSharp;
using MivoVik.Core.DataModel;

namespace MivoVik.Core.Services
{
    public abstract class UserService : IUserService
    {
        private IProxyService ProxyService => Mvx.IoCProvider.Resolve<IProxyService>();

        public async Task SubmitFeedback(string emails, string subject, string content, string source = "APP",
            AttachmentEntry[] extraFiles = null)
        {
            string url = AppConstants.ServicePaths.SendFeedBack;
            var pref = Mvx.IoCProvider.Resolve<IAppPreferenceService>();
            var db = Mvx.IoCProvider.Resolve<ILocalDataService>();
            var mediaService = Mvx.IoCProvider.Resolve<IMediaService>();

            // Create archive
            var uploadArchivePath = Path.Combine(pref.CachePath, $"Log_{DateTime.Now:yyyyMMddHHmmss}.zip");
            // The name carries the time to the second, so two calls that start in the same second
            // share a path, and File.Create overwrites the earlier archive.
            using (var uploadArchiveStream = File.Create(uploadArchivePath))
            {
                //copy logs to archive
                var uploadArchive = new ZipArchive(uploadArchiveStream, ZipArchiveMode.Create);
                {
                    // Only files under the archives subfolder of the log folder are added, each
                    // stored under its bare file name.
                    if (Directory.Exists(pref.LogFolderPath))
                    {
                        var cacheFolder = Path.GetDirectoryName(uploadArchivePath);
                        if (!Directory.Exists(cacheFolder)) Directory.CreateDirectory(cacheFolder);
                        var archivesFolder = Path.Combine(pref.LogFolderPath, "archives");
                        if (Directory.Exists(archivesFolder))
                        {
                            var logFiles = Directory.GetFiles(archivesFolder, "*.*", SearchOption.AllDirectories);
                            foreach (var logFile in logFiles)
                                uploadArchive.CreateEntryFromFile(logFile, Path.GetFileName(logFile),
                                    CompressionLevel.Optimal);
                        }
                    }
                }
                // The placeholder name is used only to find the folder that holds the local
                // databases; every .db file under that folder is added.
                var databaseFolder = Path.GetDirectoryName(Mvx.IoCProvider.Resolve<IAppPreferenceService>()
                    .GetLocalDatabasePath("null.db"));
                if (Directory.Exists(databaseFolder))
                {
                    var databaseFiles = Directory.GetFiles(databaseFolder, $"*.db", SearchOption.AllDirectories);
                    {
                        foreach (var f in databaseFiles)
                            try
                            {
                                uploadArchive.CreateEntryFromFile(f, Path.GetFileName(f), CompressionLevel.Optimal);
                            }
                            catch (Exception ee)
                            {
                                LogManager.GetCurrentClassLogger().Error(ee);
                                //copy db will ignore this exception
                            }
                    }
                }

                // Attachments are streamed in through the media service. Unlike the database
                // copies, a failure here is not caught and abandons the whole submission.
                if (extraFiles != null)
                {
                    foreach (var f in extraFiles)
                    {
                        var copied = uploadArchive.CreateEntry(f.Name);
                        using (var dest = copied.Open())
                        using (var attachment = await mediaService.OpenReadAsync(f.FileResult))
                        {
                            await attachment.CopyToAsync(dest);
                        }
                    }
                }

                // Disposing the archive writes its central directory, which must happen before the
                // stream closes and the file is uploaded.
                uploadArchive.Dispose();
            }

            var client = new RestClient(url);
            var request = new RestRequest();
            request.AddParameter("emails", emails);
            request.AddParameter("content", content);
            request.AddParameter("subject", subject);
            request.AddParameter("source", source);
            // The archive is attached whenever the file exists, even if no entries were added to
            // it.
            if (File.Exists(uploadArchivePath))
                request.AddFile("file", uploadArchivePath);

            await client.PostAsync<object>(request);
        }

        public abstract Task<string> ObtainUserEmail();
    }
}
