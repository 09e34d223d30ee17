/*
 * Asks the server whether a newer app version exists, sending the platform code, the app version
 * and the comma-joined list of locally stored serial numbers. Applying an update is left to
 * platform subclasses. Errors are logged and give null.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using System.Net.Http;
using Newtonsoft.Json;
using System.Resources;
using Xamarin.Essentials;

namespace MivoVik.Core.Services
{
    public abstract class SoftwareUpdateService : ISoftwareUpdateService
    {
        public SoftwareUpdateService(IProxyService proxyService, ILocalDataService localDataService)
        {
            this.ProxyService = proxyService;
            this.localDataService = localDataService;

        }

        public async Task<UpdateInfo> GetUpdateInfoAsync()
        {
            var serials = new List<int>();
            try
            {
                // If reading the serial numbers fails, the request is still sent, with an empty
                // serial list.
                serials = await localDataService.GetAllSerialNumbers();
            }
            catch(Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex);
            }
            try
            {
                var appVersionInfo = new AppVersionInfo(AppPreference.PlatformCode, AppPreference.AppVersion, string.Join(",", serials));

                return await ProxyService.PostAsync<UpdateInfo>(AppConstants.ServicePaths.VersionChecker, appVersionInfo);
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex);
                return null;
            }
        }

        public abstract void UpdateProduct(UpdateInfo updateInfo);
        /// <summary>
        /// Resolved from the container on every access rather than held in a field.
        /// </summary>
        IAppPreferenceService AppPreference { get { return Mvx.IoCProvider.Resolve<IAppPreferenceService>(); } }
        IProxyService ProxyService { get; set; }
        readonly ILocalDataService localDataService;

    }
}
