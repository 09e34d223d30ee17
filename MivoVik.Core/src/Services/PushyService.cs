/*
 * Handles actions triggered by push messages: sending a feedback message when a log is requested,
 * storing a new chatbot address in app preferences, and registering the stored device token with
 * the backend. The registration includes the serial ID of each locally stored serial number. The
 * user and preference services are resolved from the MvvmCross container at call time, while the
 * local and remote data services come in through the constructor.
 */
using NLog;
using System.Linq;
using MvvmCross;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;


using Xamarin.Essentials;

namespace MivoVik.Core.Services
{
    public class PushyService : IPushyService
    {
        Logger logger = LogManager.GetCurrentClassLogger();
        readonly IRemoteDataService remoteDataService;
        readonly ILocalDataService localDataService;

        public PushyService(IRemoteDataService remoteDataService, ILocalDataService localDataService)
        {
            this.remoteDataService = remoteDataService;
            this.localDataService = localDataService;
        }

        public async Task HandleLogRequest(string serialId)
        {
            logger.Info($"Log requested for serial ID: " + serialId);

            // The serial ID is only logged; the submitted feedback holds fixed texts and the
            // current UTC time in the universal sortable format.
            await Mvx.IoCProvider.Resolve<IUserService>().SubmitFeedback(
                AppConstants.FeedbackReminderEmail,
                "Log requested by DalriRia",
                string.Format("{0:u}", DateTime.UtcNow),
                "DalriRiaAdmin"
            );

            logger.Info($"Log requested for serial ID: " + serialId + " - done");
        }

        public void UpdateChatbotUrl(string chatbotUrl)
        {
            // The doubled braces leave the literal {ChatBotUrl} in the string, which NLog reads as
            // a message template and fills from chatbotUrl.
            logger.Info($"New chatbot URL: {{ChatBotUrl}}", chatbotUrl);

            Mvx.IoCProvider.Resolve<IAppPreferenceService>().SetConfig("ChatbotUrl", chatbotUrl);
        }

        public async Task RegisterDeviceTokenWithSerialIds()
        {
            var deviceToken = Preferences.Get("PUSHY_DEVICE_TOKEN", "");
            logger.Info($"Registering device token: " + deviceToken);
            
            // An empty token, which is the default when none has been stored, means registration
            // is skipped without any error.
            if (!string.IsNullOrEmpty(deviceToken))
            {
                logger.Info("Registering device token with serial IDs");
                var serialNumbers = await localDataService.GetAllSerialNumbers();
                logger.Info($"Found {serialNumbers.Count} serial numbers");
                if (serialNumbers == null || serialNumbers.Count == 0)
                {
                    logger.Info("No serial numbers found, skipping registration");
                    return;
                }

                var serialIds = new List<string>();
                // Serial numbers are mapped to IDs one at a time and in the same order, with each
                // lookup awaited before the next starts.
                foreach (var serialNumber in serialNumbers)
                {
                    var serialId = await localDataService.GetSerialIdBySerialNumber(serialNumber);
                    serialIds.Add(serialId);
                }
                logger.Info($"Registering device token with {serialIds.Count} serial IDs");
                logger.Info("Serial IDs: " + string.Join(",", serialIds));
                string platform = Xamarin.Essentials.DeviceInfo.Platform.ToString();
                logger.Info("Device platform: " + platform);
                await remoteDataService.RegisterPushyToken(deviceToken, platform, serialIds.ToArray());
            }
        }
    }
}
