/*
 * UpdateProduct is async void, so callers cannot await it or see its outcome. Every failure,
 * whether the download, the write or an MD5 mismatch, is caught and logged, and the installer then
 * is not started. The package is always written to update.apk in the cache folder, replacing any
 * earlier one.
 */
using System;
using System.IO;
using System.Net.Http;
using Android.App;
using Android.Content;
using MivoVik.Core.Services;
using MvvmCross;
using NLog;

namespace MivoVik.Forms.Droid.Services
{
    public class DroidSoftwareUpdateService : SoftwareUpdateService
    {
        private readonly ICryptoService cryptoService;

        public DroidSoftwareUpdateService(IProxyService proxyService, ILocalDataService localDataService, ICryptoService cryptoService)
            : base(proxyService, localDataService)
        {
            this.cryptoService = cryptoService;
        }

        /// <summary>
        /// Downloads the package, checks its MD5 and hands it to the package installer.
        /// </summary>
        public override async void UpdateProduct(UpdateInfo updateInfo)
        {
            try
            {
                // CachePath is resolved from the IoC container at call time, so that folder exists
                // before the write.
                var path = Path.Combine(Mvx.IoCProvider.Resolve<IAppPreferenceService>().CachePath, "update.apk");
                using (var client = new HttpClient())
                {
                    // The whole package is held in memory before it is written to the file.
                    await File.WriteAllBytesAsync(path, await client.GetByteArrayAsync(updateInfo.DownloadUrl));
                }
                // CalculateFileMd5 gives upper-case hex
                if (!string.Equals(cryptoService.CalculateFileMd5(path), updateInfo.Md5, StringComparison.OrdinalIgnoreCase))
                {
                    // Thrown so the catch below logs it and the installer is never started for
                    // that file.
                    throw new InvalidDataException("The downloaded update does not match its MD5");
                }
                // The Android package MIME type is what routes the file to the package installer.
                var intent = new Intent(Intent.ActionView)
                    .SetDataAndType(Android.Net.Uri.Parse("file://" + path), "application/vnd.android.package-archive")
                    .AddFlags(ActivityFlags.NewTask);
                Application.Context.StartActivity(intent);
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex);
            }
        }
    }
}
