/*
 * Configures the MvvmCross application at startup. Initialize registers services and singletons in
 * the IoC container and picks IntroViewModel as the first screen. It then fills the inverter
 * registry, copies saved serial numbers into local data and starts Twilio Voice registration. The
 * registry and migration steps resolve services from the container, so they must run after the
 * registrations. SetupTwilio keeps shared static state: a flag that blocks overlapping setups and,
 * once registration succeeds, a public registered flag and access token. SetupTwilio and
 * MigrateConfigs are async void, so Initialize does not wait for them to finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Acr.UserDialogs;

using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Plugin.Network.Reachability;
using MvvmCross.Plugin.ResxLocalization;
using MvvmCross.ViewModels;

using NLog;

using OneSignalSDK.Xamarin;

using MivoVik.Core.Data;
using MivoVik.Core.Hal.Modbus;
using MivoVik.Core.Localizations;
using MivoVik.Core.Services;
using MivoVik.Core.ViewModels;

using Xamarin.Essentials;
using DeviceInfo = Xamarin.Essentials.DeviceInfo;

namespace MivoVik.Core
{
    public class App : MvxApplication
    {
        /// <summary>
        /// Set just before the token request and cleared when registration succeeds, fails or
        /// throws; while it is set, further SetupTwilio calls return at once.
        /// </summary>
        private static bool twilioSetupInProgress = false;

        /// <summary>
        /// Becomes true only in the RegisterSucceeded handler and is set back to false by
        /// RegisterFailed.
        /// </summary>
        public static bool IsTwilioRegistered { get; private set; } = false;

        /// <summary>
        /// Holds the token that was passed to the successful Register call and stays null until
        /// then.
        /// </summary>
        public static string TwilioAccessToken { get; private set; }

        /// <summary>
        /// Services found by the name scan are registered by interface as lazy singletons, built on
        /// first resolve and then shared. The later steps resolve services, so they depend on this
        /// order.
        /// </summary>
        public override void Initialize()
        {
            // register all services
            CreatableTypes()
               .EndingWith("Service")
               .AsInterfaces()
               .RegisterAsLazySingleton();

            // register modbus ble device service
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ModbusBleDevice, ModbusBleDevice>();

            // app start view-model
            RegisterAppStart<IntroViewModel>();

            // localization
            Mvx.IoCProvider.RegisterSingleton<IMvxTextProvider>(
                new MvxResxTextProvider(AppResource.ResourceManager));

            // dialogs
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton(
                () => UserDialogs.Instance);

            // Preload inverter library
            InitializeInverterRegistry();

            // try fix compressor list lost issue
            MigrateConfigs();

            NLog.LogManager.GetCurrentClassLogger().Info("OneSignal setup completed.");

            // Control comes back here at SetupTwilio's first await, or sooner if it is already
            // running or the host is unreachable, so registration completes later.
            SetupTwilio();

            // This is logged as soon as SetupTwilio returns control, which can happen before
            // either Twilio registration event fires.
            NLog.LogManager.GetCurrentClassLogger().Info("Twilio setup completed.");

            // Builds a multi-line device summary for the log, with one "Label: value" pair per
            // line.
            string s = "Name: " + DeviceInfo.Name
                + "\nManufacturer: " + DeviceInfo.Manufacturer
                + "\nModel: " + DeviceInfo.Model
                + "\nVersion: " + DeviceInfo.VersionString
                + $"\nPlatform: {DeviceInfo.Platform}"
                + $"\nIdiom: {DeviceInfo.Idiom}"
                + $"\nDeviceType: {DeviceInfo.DeviceType}";
            NLog.LogManager.GetCurrentClassLogger().Info(s);
        }

        /// <summary>
        /// Prepare Twilio Setup.
        /// </summary>
        public static async void SetupTwilio()
        {
            // Guards against overlapping runs, since the flag stays set from the token request
            // until a registration event or the catch block clears it.
            if (twilioSetupInProgress)
            {
                return;
            }

            // Only the host part of the voice service URL is checked. If it is unreachable, the
            // method returns before setting the in-progress flag, so a later call can try again.
            if (!Mvx.IoCProvider.Resolve<IMvxReachability>().IsHostReachable(new Uri(AppConstants.ServicePaths.VoiceHost).Host))
            {
                return;
            }

            try
            {
                twilioSetupInProgress = true;
                // If the token fetch throws, the catch block clears the flag and no Twilio call is
                // made.
                var twilioToken = await Mvx.IoCProvider.Resolve<IRemoteDataService>().GetTwilioVoiceToken();
                Twilio.Voice.Xamarin.Voice.Initialize();
                Twilio.Voice.Xamarin.Voice.LogLevel = Twilio.Voice.Xamarin.LogLevel.Off;
                // Both handlers are attached before Register so its outcome is caught. This
                // handler closes over twilioToken, so TwilioAccessToken receives the same token
                // passed to Register.
                Twilio.Voice.Xamarin.Voice.RegisterSucceeded += (s, e) =>
                {
                    LogManager.GetCurrentClassLogger().Info("Twilio Voice Registration Succeeded");
                    IsTwilioRegistered = true;
                    TwilioAccessToken = twilioToken;
                    twilioSetupInProgress = false;
                };

                Twilio.Voice.Xamarin.Voice.RegisterFailed += (s, e) =>
                {
                    LogManager.GetCurrentClassLogger().Error(e.RegistrationException);
                    IsTwilioRegistered = false;
                    twilioSetupInProgress = false;
                };
                // The second Register argument is the Base64 form of a fixed UTF-8 string.
                var sip = Convert.ToBase64String(Encoding.UTF8.GetBytes("dalriria"));

                Twilio.Voice.Xamarin.Voice.RegistrationChannel = Twilio.Voice.Xamarin.RegistrationChannel.Fcm;
                Twilio.Voice.Xamarin.Voice.Register(twilioToken, sip);
            }
            catch (Exception ex)
            {
                // The message and the stack trace are logged as separate entries, and the flag is
                // cleared so a later call can retry.
                LogManager.GetCurrentClassLogger().Error(ex.Message);
                LogManager.GetCurrentClassLogger().Error(ex.StackTrace);
                twilioSetupInProgress = false;
            }
        }

        /// <summary>
        /// Runs only on iOS and Android. It sets the OneSignal external user id to the serial ids
        /// of all stored serial numbers joined by commas; for example, ids "A1" and "B2" give
        /// "A1,B2".
        /// </summary>
        private static async void SetupOneSignal()
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.Android)
            {
                OneSignal.Default.Initialize("YOUR_ONESIGNAL_APP_ID");

                // get all serial number
                var localData = Mvx.IoCProvider.Resolve<ILocalDataService>();
                var serialNumbers = await localData.GetAllSerialNumbers();
                // With no stored serial numbers, the external user id is left unset.
                if (serialNumbers == null || serialNumbers.Count == 0) return;

                // get all serial id in string
                var serialIds = new List<string>();
                foreach (var serialNumber in serialNumbers)
                {
                    // Ids are looked up one at a time, so the joined string keeps the order in
                    // which the serial numbers were returned.
                    var serialId = await localData.GetSerialIdBySerialNumber(serialNumber);
                    serialIds.Add(serialId);
                }

                await OneSignal.Default.SetExternalUserId(string.Join(",", serialIds));
            }
        }

        /// <summary>
        /// Registers eight inverter and controller types with the provider service resolved from
        /// the container.
        /// </summary>
        private static void InitializeInverterRegistry()
        {
            var inverterRegistry = Mvx.IoCProvider.Resolve<IInverterProviderService>();

            inverterRegistry.RegisterInverterType(typeof(Enc608AsyncInverter));
            inverterRegistry.RegisterInverterType(typeof(Enc608SyncInverter));
            inverterRegistry.RegisterInverterType(typeof(Enc608Inverter));
            inverterRegistry.RegisterInverterType(typeof(EncInverter));
            inverterRegistry.RegisterInverterType(typeof(PowtranInverter));
            inverterRegistry.RegisterInverterType(typeof(PowtranPmInverter));
            inverterRegistry.RegisterInverterType(typeof(ZonchInverter));
            inverterRegistry.RegisterInverterType(typeof(PlotMam860Controller));
        }

        private async void MigrateConfigs()
        {
            // The preference holds serial numbers as strings; each one is parsed to int, so a
            // non-numeric entry throws here.
            var savedSerialNumbers = Mvx.IoCProvider.Resolve<IAppPreferenceService>()
                .GetConfig<List<string>>("ConnectedSerials", new List<string>())
                .Select(s => int.Parse(s)).ToList();
            // Without any saved serials there is nothing to migrate.
            if (savedSerialNumbers.Count <= 0)
            {
                return;
            }
            ILocalDataService compressorDataService = Mvx.IoCProvider.Resolve<ILocalDataService>();
            List<int> tableSerialNumbers = new List<int>(await compressorDataService.GetAllSerialNumbers());
            foreach (int key in savedSerialNumbers)
            {
                if (!tableSerialNumbers.Contains(key))
                {
                    // Adds each saved serial that is missing from the table, with the value "D".
                    // For example, saved [5, 7] and table [5] add only 7.
                    compressorDataService.PutSerialNumber(key, "D");
                }
            }
        }
    }
}
