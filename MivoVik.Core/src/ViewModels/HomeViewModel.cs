/*
 * Drives the home screen of a compressor monitoring app. It connects to an inverter through the
 * hardware service, polls its readings in a loop and exposes them as bindable properties converted
 * to the user's chosen pressure and temperature units. ConnectAsync resolves the IO device and the
 * inverter, then starts StartMonitorInverter. That loop runs queued register commands from the
 * sync service, reads each value, raises voltage alerts, writes any pending pressure set, stores a
 * runtime record and acts on a stop request. The Monitoring, MonitorPaused and MonitorStopped
 * flags are shared between that loop and the pause, resume and stop methods, and DisconnectAsync
 * waits for MonitorStopped before finalising the inverter. Separately, a reachability loop and an
 * update check start at construction, initialisation and view appearance, and the navigation
 * commands open help, order, diagnostic, call and browser pages.
 */
using System;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System.Threading.Tasks;
using System.Threading;
using System.ComponentModel;
using MivoVik.Core.DataModel;
using MivoVik.Core.Data;
using System.Dynamic;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using MivoVik.Core.Services;
using MivoVik.Core.Hal.Modbus;
using MivoVik.Core.Exceptions;
using System.Collections.ObjectModel;
using MivoVik.Core.Localizations;

namespace MivoVik.Core.ViewModels
{
    public class HomeViewModel : BaseViewModel
    {
        private float averageFrequency;
        private PressureUnit compressorPressureUnit;
        private bool compressorRunning;
        /// <summary>
        /// Set by StopCompressorCommand and cleared by the monitoring loop once it has sent the
        /// stop to the inverter, so the write happens on the loop's own sequence of register calls.
        /// </summary>
        private bool compressorStopRequested;
        private TemperatureUnit compressorTemperatureUnit;
        private string connectButtonText;
        private IMvxCommand connectCommand;
        private float currentLoad;
        private float currentPowerConsumption;
        private float dcVoltage;
        private PressureUnit devicePressureUnit;
        private TemperatureUnit deviceTemperatureUnit;
        private IMvxCommand editPsetCommand;
        private int errorCode;
        private IMvxCommand gotoDowmloadManualPageCommand;
        private IMvxCommand gotoErrorExplainPageCommand;
        private IMvxCommand gotoFeedbackPageCommand;
        private IMvxCommand gotoOrderPageCommand;
        private IMvxCommand gotoRoboServPageCommand;
        private IMvxCommand gotoSettingsPageCommand;
        private IMvxCommand gotoShipmentsPageCommand;
        private IMvxCommand gotoTroubleShootingPageCommand;
        private IMvxCommand gotoTutorialPageCommand;
        private int hoursLeftToService;
        private int lastErrorHappened;
        /// <summary>
        /// These three flags are the only coordination between the monitoring loop and its callers.
        /// Clearing Monitoring ends the loop after its current pass, MonitorPaused makes it idle in
        /// 3 second steps, and MonitorStopped is set only by the loop itself after it exits.
        /// </summary>
        private bool Monitoring;
        private bool MonitorPaused;
        private bool MonitorStopped;
        private int nonExecutedCount;
        private int executedCount;
        private float pressure;
        private float pressureMax;
        private float pressureMin;
        /// <summary>
        /// Pending pressure set to write, already in compressor units; -1 means nothing is pending.
        /// UpdatePresureSet fills it and the monitoring loop writes it and resets it to -1.
        /// </summary>
        private float pressureSetValue;
        /// <summary>
        /// Last pressure set read back from the inverter, in compressor units. The PressureSet
        /// getter converts it for display on each read.
        /// </summary>
        private float presureSet;
        private int serialNumber;
        private ObservableCollection<ServicePart> serviceParts;
        private decimal shipping;
        private IMvxCommand stopCompressorCommand;
        private decimal subTotalPrice;
        private IMvxCommand switchPressureUnitCommand;
        private IMvxCommand switchTemperatureUnitCommand;
        private float temperature;
        private float temperatureMax;
        private float temperatureMin;
        private decimal totalPrice;
        private int upTime;
        private float momentaryFrequency;
        private float amps;
        private AlertData alert;
        private CancellationTokenSource alertCancellationTokenSource;
        private IMvxCommand dismissAlertCommand;
        private IDisposable alertDialog;
        private string errorCodes;
        private string currentConnectorName;
        private string serviceOverDueDate;
        private IMvxCommand gotoCallPageCommand;
        private IMvxCommand openWebPageCommand;
        private bool isHoursToServiceHighlighted;
        private bool isDateToServiceHighlighted;

        /// <summary>
        /// Each access asks the IoC container again, so every call goes to whatever implementation
        /// is registered at that moment.
        /// </summary>
        private IUserService AccountService => Mvx.IoCProvider.Resolve<IUserService>();
        private ISyncDataService CompressorCommandService => Mvx.IoCProvider.Resolve<ISyncDataService>();
        private IRemoteDataService RemoteData => Mvx.IoCProvider.Resolve<IRemoteDataService>();
        private ILocalDataService LocalData => Mvx.IoCProvider.Resolve<ILocalDataService>();

        public IMvxCommand ConnectCommand { get => connectCommand; set => SetProperty(ref connectCommand, value); }
        public IMvxCommand DismissAlertCommand { get => dismissAlertCommand; set => SetProperty(ref dismissAlertCommand, value); }
        public IMvxCommand EditPsetCommand { get => editPsetCommand; private set => SetProperty(ref editPsetCommand, value); }
        public IMvxCommand GotoDowmloadManualPageCommand { get => gotoDowmloadManualPageCommand; set => SetProperty(ref gotoDowmloadManualPageCommand, value); }
        public IMvxCommand GotoErrorExplainPageCommand { get => gotoErrorExplainPageCommand; set => SetProperty(ref gotoErrorExplainPageCommand, value); }
        public IMvxCommand GotoFeedbackPageCommand { get => gotoFeedbackPageCommand; set => SetProperty(ref gotoFeedbackPageCommand, value); }
        public IMvxCommand GotoOrderPageCommand { get => gotoOrderPageCommand; set => SetProperty(ref gotoOrderPageCommand, value); }
        public IMvxCommand GotoRoboServPageCommand { get => gotoRoboServPageCommand; set => SetProperty(ref gotoRoboServPageCommand, value); }
        public IMvxCommand GotoSettingsPageCommand { get => gotoSettingsPageCommand; set => SetProperty(ref gotoSettingsPageCommand, value); }
        public IMvxCommand GotoShipmentsPageCommand { get => gotoShipmentsPageCommand; set => SetProperty(ref gotoShipmentsPageCommand, value); }
        public IMvxCommand GotoTroubleShootingPageCommand { get => gotoTroubleShootingPageCommand; set => SetProperty(ref gotoTroubleShootingPageCommand, value); }
        public IMvxCommand GotoTutorialPageCommand { get => gotoTutorialPageCommand; set => SetProperty(ref gotoTutorialPageCommand, value); }
        public IMvxCommand GotoCallPageCommand { get => gotoCallPageCommand; set => SetProperty(ref gotoCallPageCommand, value); }
        public IMvxCommand OpenWebPageCommand { get => openWebPageCommand; set => SetProperty(ref openWebPageCommand, value); }

        public bool IsConnected { get; private set; }

        /// <summary>
        /// Only raises a flag; the compressor is stopped on the next pass of the monitoring loop,
        /// and nothing happens while no loop is running.
        /// </summary>
        public IMvxCommand StopCompressorCommand => stopCompressorCommand ?? (stopCompressorCommand = new MvxCommand(() => RequestStopCompressor()));
        public IMvxCommand SwitchPressureUnitCommand => switchPressureUnitCommand ?? (switchPressureUnitCommand = new MvxCommand(() =>
        {
            // Toggles between bar and psi only; any other unit value is left as it is.
            if (DevicePressureUnit == PressureUnit.Bar)
                DevicePressureUnit = PressureUnit.PoundsPerSquareInch;
            else if (DevicePressureUnit == PressureUnit.PoundsPerSquareInch)
                DevicePressureUnit = PressureUnit.Bar;

            // The pressure getters convert on every read, so these notifications make bound views
            // read the values again in the new unit.
            RaisePropertyChanged("PressureDecimalFormat");
            RaisePropertyChanged("PressureMin");
            RaisePropertyChanged("PressureMax");
            RaisePropertyChanged("Pressure");
            RaisePropertyChanged("PressureSet");
        }));

        public IMvxCommand SwitchTemperatureCommand => switchTemperatureUnitCommand ?? (switchTemperatureUnitCommand = new MvxCommand(() =>
        {
            // Toggles between Centigrade and Fahrenheit only; any other unit is left unchanged.
            if (DeviceTemperatureUnit == TemperatureUnit.Centigrade)
                DeviceTemperatureUnit = TemperatureUnit.Fahrenheit;
            else if (DeviceTemperatureUnit == TemperatureUnit.Fahrenheit)
                DeviceTemperatureUnit = TemperatureUnit.Centigrade;

            // Temperature getters convert on read, so the views must be told to read them again.
            RaisePropertyChanged("TemperatureMin");
            RaisePropertyChanged("TemperatureMax");
            RaisePropertyChanged("Temperature");
        }));

        public string AppVersion => AppPreference.AppVersion;
        public AlertData AlertData
        {
            get { return alert; }
            set
            {
                SetProperty(ref alert, value);
            }
        }
        /// <summary>
        /// Both values are derived from the DC bus reading; for example DcVoltage 565 gives 565 /
        /// 1.41 ≈ 400.7 for AcVoltageRms and 565 / 1.38 ≈ 409.4 for AcVoltageMax.
        /// </summary>
        public float AcVoltageRms => (float)(DcVoltage / 1.41);
        public float AcVoltageMax => (float)(DcVoltage / 1.38);
        public float AverageFrequency { get => averageFrequency; set => SetProperty(ref averageFrequency, value); }
        public float MomentaryFrequency { get => momentaryFrequency; set => SetProperty(ref momentaryFrequency, value); }
        public int CheckPoint { get; set; }
        public PressureUnit CompressorPressureUnit { get => compressorPressureUnit; set => SetProperty(ref compressorPressureUnit, value); }

        public bool CompressorRunning
        {
            get => compressorRunning;
            private set
            {
                SetProperty(ref compressorRunning, value);
                // ShowStopButton depends on this value, so it is notified as well.
                RaisePropertyChanged("ShowStopButton");
            }
        }

        public TemperatureUnit CompressorTemperatureUnit { get => compressorTemperatureUnit; set => SetProperty(ref compressorTemperatureUnit, value); }
        public string ConnectButtonText { get => connectButtonText; set => SetProperty(ref connectButtonText, value); }
        public float CurrentLoad { get => currentLoad; set => SetProperty(ref currentLoad, value); }
        public float CurrentPowerConsumption { get => currentPowerConsumption; set => SetProperty(ref currentPowerConsumption, value); }

        public float DcVoltage
        {
            get => dcVoltage;
            set
            {
                SetProperty(ref dcVoltage, value);
                // The AC values and the voltage status are computed from DcVoltage, so each change
                // notifies all three.
                RaisePropertyChanged("AcVoltageRms");
                RaisePropertyChanged("AcVoltageMax");
                RaisePropertyChanged("DcVoltageStatus");
            }
        }

        public DcVoltageStatus DcVoltageStatus
        {
            get
            {
                // Stays Normal when no inverter is connected or its VoltageRange is not one of the
                // four listed, so the monitoring loop then raises no voltage alert.
                var status = DcVoltageStatus.Normal;

                if (Inverter != null && IsConnected)
                {
                    // Each range has its own window for the DC voltage. For example, with
                    // VoltageRange 300 a reading of 510 is below 520 and gives Low, 560 is Normal
                    // and 610 is above 600 and gives High.
                    switch (Inverter.VoltageRange)
                    {
                        case 200:
                            if (DcVoltage < 275)
                                status = DcVoltageStatus.Low;
                            else if (DcVoltage > 400)
                                status = DcVoltageStatus.High;
                            break;
                        case 300:
                            if (DcVoltage < 520)
                                status = DcVoltageStatus.Low;
                            else if (DcVoltage > 600)
                                status = DcVoltageStatus.High;
                            break;
                        case 400:
                            if (DcVoltage < 640)
                                status = DcVoltageStatus.Low;
                            else if (DcVoltage > 720)
                                status = DcVoltageStatus.High;
                            break;
                        case 500:
                            if (DcVoltage < 800)
                                status = DcVoltageStatus.Low;
                            else if (DcVoltage > 900)
                                status = DcVoltageStatus.High;
                            break;
                        default:
                            break;
                    }
                }

                return status;
            }
        }

        public PressureUnit DevicePressureUnit
        {
            get => devicePressureUnit;
            set
            {
                // Writes to preferences only on a real change, so the constructor loading the
                // saved unit does not write the same value back.
                if (devicePressureUnit != value)
                {
                    SetProperty(ref devicePressureUnit, value);
                    // Stored as an int through a ushort cast; the constructor reads it back with
                    // the reverse casts.
                    AppPreference.SetConfig<int>("PressureUnit", (ushort)value);
                }
            }
        }

        public TemperatureUnit DeviceTemperatureUnit
        {
            get => deviceTemperatureUnit;
            set
            {
                if (deviceTemperatureUnit != value)
                {
                    SetProperty(ref deviceTemperatureUnit, value);
                    AppPreference.SetConfig<int>("TempretureUnit", (ushort)value);
                }
            }
        }

        [Obsolete]
        public int ErrorCode { get => errorCode; set => SetProperty(ref errorCode, value); }
        public string ErrorCodes { get => errorCodes; set => SetProperty(ref errorCodes, value); }
        public int ExecutedCount { get => executedCount; private set => SetProperty(ref executedCount, value); }
        public int HoursLeftToService { get => hoursLeftToService; set => SetProperty(ref hoursLeftToService, value); }
        public string ServiceOverDueDate { get => serviceOverDueDate; set => SetProperty(ref serviceOverDueDate, value); }
        public int LastErrorHappened { get => lastErrorHappened; set => SetProperty(ref lastErrorHappened, value); }
        public int NonExecutedCount { get => nonExecutedCount; private set => SetProperty(ref nonExecutedCount, value); }
        public float Amps { get => amps; set => SetProperty(ref amps, value); }

        public float Pressure
        {
            // The field holds the raw inverter value; the getter passes the compressor unit and
            // the display unit, so bindings always see the user's unit.
            get => pressure.ConvertPressureValue(CompressorPressureUnit, DevicePressureUnit);
            set => SetProperty(ref pressure, value);
        }

        /// <summary>
        /// Bar values are shown with decimals and psi values without, following the current display
        /// unit.
        /// </summary>
        public bool PressureDecimalFormat => DevicePressureUnit == PressureUnit.Bar;

        public float PressureMax
        {
            get => pressureMax.ConvertPressureValue(CompressorPressureUnit, DevicePressureUnit);
            set => SetProperty(ref pressureMax, value);
        }

        public float PressureMin
        {
            get => pressureMin.ConvertPressureValue(CompressorPressureUnit, DevicePressureUnit);
            set => SetProperty(ref pressureMin, value);
        }

        public float PressureSet
        {
            get => presureSet.ConvertPressureValue(CompressorPressureUnit, DevicePressureUnit);
            set => SetProperty(ref presureSet, value);
        }

        public int SerialNumber { get => serialNumber; set => SetProperty(ref serialNumber, value); }

        public ObservableCollection<ServicePart> ServiceParts
        {
            get => serviceParts;
            set
            {
                SetProperty(ref serviceParts, value);
                // ServicePartsVisible is derived from this collection, so replacing it notifies
                // both.
                RaisePropertyChanged("ServicePartsVisible");
            }
        }

        public bool ServicePartsVisible => ServiceParts != null && ServiceParts.Count > 0;
        public decimal Shipping { get => shipping; private set => SetProperty(ref shipping, value); }
        /// <summary>
        /// Needs both a running compressor and the ShowStopButton preference, which defaults to
        /// false.
        /// </summary>
        public bool ShowStopButton => CompressorRunning && AppPreference.GetConfig<bool>("ShowStopButton", false);
        public decimal SubTotalPrice
        {
            get => subTotalPrice;
            private set
            {
                SetProperty(ref subTotalPrice, value);
                // For example, a subtotal of 100 gives Shipping 8.5.
                Shipping = value * 0.085m;  // Tax = Shipping fee = 8.5%
                // With that example TotalPrice becomes 108.5. Shipping is set first because the
                // total reads it.
                TotalPrice = Shipping + SubTotalPrice;
            }
        }

        public float Temperature
        {
            get => temperature.ConvertTemperatureValue(CompressorTemperatureUnit, DeviceTemperatureUnit);
            set => SetProperty(ref temperature, value);
        }

        public float TemperatureMax
        {
            get => temperatureMax.ConvertTemperatureValue(CompressorTemperatureUnit, DeviceTemperatureUnit);
            set => SetProperty(ref temperatureMax, value);
        }

        public float TemperatureMin
        {
            get => temperatureMin.ConvertTemperatureValue(CompressorTemperatureUnit, DeviceTemperatureUnit);
            set => SetProperty(ref temperatureMin, value);
        }

        public decimal TotalPrice { get => totalPrice; private set => SetProperty(ref totalPrice, value); }
        public int UpTime
        {
            get => upTime;
            set
            {
                SetProperty(ref upTime, value);
                // Recomputes hours left to service from the new run time; that method does nothing
                // while disconnected or while the serial number is 0.
                RefreshServiceHours();
            }
        }

        public bool IsHoursToServiceHighlighted { get => isHoursToServiceHighlighted; set => SetProperty(ref isHoursToServiceHighlighted, value); }
        public bool IsDateToServiceHighlighted { get => isDateToServiceHighlighted; set => SetProperty(ref isDateToServiceHighlighted, value); }

        private IHardwareService HardwareService => Mvx.IoCProvider.Resolve<IHardwareService>();

        public string StrAverageFrequency => GetUiText("StrAverageFrequency");
        public string StrCheckingMilestone => GetUiText("StrCheckingMilestone");
        public string StrCurrentLoad => GetUiText("StrCurrentLoad");
        public string StrCurrentPower => GetUiText("StrCurrentPower");
        public string StrDownloadManual => GetGlobalUiText("DownloadManualViewModel.StrPageTitle");
        public string StrErrorCode => GetUiText("StrErrorCode");
        public string StrErrorExplain => GetGlobalUiText("ErrorExplainViewModel.StrPageTitle");
        public string StrFeedback => GetGlobalUiText("FeedbackViewModel.StrPageTitle");
        public string StrHours => GetUiText("StrHours");
        public string StrHoursLeftToService => GetUiText("StrHoursLeftToService");
        public string StrLastErrorHappened => GetUiText("StrLastErrorHappened");
        public string StrOrder => GetUiText("StrOrder");
        public string StrPerformingInit => GetUiText("StrPerformingInit");
        public string StrPleaseConnectToCompressor => GetUiText("StrPleaseConnectToCompressor");
        public string StrPleaseInputPset => GetUiText("StrPleaseInputPset");
        public string StrPrice => GetGlobalUiText("StrPrice");
        public string StrProductName => GetGlobalUiText("StrProductName");
        public string StrPsetRangBar => GetUiText("StrPsetRangBar");
        public string StrPsetRangPsi => GetUiText("StrPsetRangPsi");
        public string StrQuantity => GetGlobalUiText("StrQuantity");
        public string StrReadyToCompressor => GetUiText("StrReadyToCompressor");
        public string StrReadyToUpload => GetUiText("StrReadyToUpload");
        public string StrRealTotalPrice => GetGlobalUiText("StrRealTotalPrice");
        public string StrResetCheckPoint => GetUiText("StrResetCheckPoint");
        public string StrRoboServ => GetUiText("StrRoboServ");
        public string StrSelfDiagnostic => GetGlobalUiText("SelfDiagnosticViewModel.StrPageTitle");
        public string StrSerial => GetUiText("StrSerial");
        public string StrServicePart => GetUiText("StrServicePart");
        public string StrSettings => GetGlobalUiText("SettingsViewModel.StrPageTitle");
        public string StrShipments => GetGlobalUiText("ShipmentsViewModel.StrPageTitle");
        public string StrShippingPrice => GetGlobalUiText("StrShippingPrice");
        public string StrStopCmpsr => GetUiText("StrStopCmpsr");
        public string StrStopCmpsrToUpdate => GetUiText("StrStopCmpsrToUpdate");
        public string StrSubTotalPrice => GetGlobalUiText("StrSubTotalPrice");
        public string StrTotalPrice => GetGlobalUiText("StrTotalPrice");
        public string StrTroubleShooting => GetGlobalUiText("TroubleShootingViewModel.StrPageTitle");
        public string StrTutorial => GetGlobalUiText("TutorialViewModel.StrPageTitle");
        public string StrUpdateAvailable => GetUiText("StrUpdateAvailable");
        public string StrUpdates => GetUiText("StrUpdates");
        public string StrVoltage => GetUiText("StrVoltage");
        public string StrServiceOverDueDate => GetUiText("StrServiceOverDueDate");

        /// <summary>
        /// Order matters here: the PropertyChanged handler is attached before any property is set,
        /// so later changes to UpTime and SerialNumber reach it. The saved units are loaded before
        /// ResetValues fills the readings.
        /// </summary>
        public HomeViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
            Logger.Debug("Creating HomeViewModel");

            PropertyChanged += HomeViewModel_PropertyChanged;

            // The sync service reports counts for any compressor, so only events for the serial
            // number now shown update the counters.
            CompressorCommandService.CommandsRegistered += (sender, e) =>
            {
                if (e.SerialNumber == SerialNumber)
                {
                    NonExecutedCount = e.NonExecutedCount;
                    ExecutedCount = e.ExecutedCount;
                }
            };
            ConnectButtonText = TextManager.GetText("Connect");
            // The connect button starts as a connect command; ConnectAsync and DisconnectAsync
            // later swap it for other commands.
            ConnectCommand = new MvxAsyncCommand(ConnectAsync);
            ServiceParts = null;
            // Falls back to bar and Centigrade when no preference has been saved yet.
            DevicePressureUnit = (PressureUnit)(ushort)AppPreference.GetConfig<int>("PressureUnit", (ushort)PressureUnit.Bar);
            DeviceTemperatureUnit = (TemperatureUnit)(ushort)AppPreference.GetConfig<int>("TempretureUnit", (ushort)TemperatureUnit.Centigrade);

            // The returned task is dropped, so the reachability loop keeps running beside the
            // constructor.
            CheckInternet();
            ResetValues();

            Logger.Debug("HomeViewModel created");
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            Logger.Debug("Initializing HomeViewModel");
            // Not awaited: the update information is fetched in the background and cached in
            // preferences, where PerformUpdate picks it up.
            CheckAppUpdate();
            Logger.Debug("Checked app update");

            Logger.Debug("Initialized HomeViewModel");
        }

        /// <summary>
        /// Never ends: checks every 3 seconds whether the service host can be reached and shows or
        /// clears its own alert; other alerts stay. The constructor starts it without awaiting.
        /// </summary>
        private async Task CheckInternet()
        {
            while (true)
            {
                try
                {
                    var reachability = Mvx.IoCProvider.Resolve<MvvmCross.Plugin.Network.Reachability.IMvxReachability>();
                    if (!reachability.IsHostReachable(new Uri(AppConstants.ServicePaths.WebHost).Host))
                        ShowAlert("E1000: Service Unreachable", "Failed to communicate with SmartCom server. Please check your Internet connection and try again later.");
                    else if (AlertData?.Title == "E1000: Service Unreachable")
                        HideAlert();
                }
                catch (Exception exc)
                {
                    Logger.Error(exc);
                }

                await Task.Delay(3000);
            }
        }

        public void ShowAlert(string title, string message)
        {
            if (AlertData != null)
            {
                // An identical alert that is already shown is left alone, so the monitoring and
                // reachability loops can call this on every pass without resetting the view.
                if (title == AlertData.Title && message == AlertData.Message)
                    return;
            }

            // Clears first, so views see a null alert before the new one and treat it as a new
            // alert.
            HideAlert();
            AlertData = new AlertData(title, message);
        }
        public void HideAlert()
        {
            AlertData = null;
        }

        public int InitState
        {
            set
            {
                // Only the value 2 starts factory initialisation, and other values are ignored.
                // The setter needs Inverter to be non-null, because PerformInitialization reads it
                // at once.
                if (value == 2)
                    PerformInitialization();
            }
        }

        public IInverter Inverter { get; private set; }

        public void UpdatePresureSet(string valueString)
        {
            if (!string.IsNullOrEmpty(valueString))
            {
                try
                {
                    // The user types the value in the display unit, so it is converted to
                    // compressor units before the monitoring loop writes it. For example, with psi
                    // shown and the compressor in bar, the typed psi figure becomes bar.
                    pressureSetValue = Convert.ToSingle(valueString).ConvertPressureValue(DevicePressureUnit, CompressorPressureUnit);
                }
                catch (Exception)
                {
                    // A value that cannot be parsed becomes -1, which the loop treats as no
                    // pending write. Empty input leaves any earlier pending value in place.
                    pressureSetValue = -1;
                }
            }
        }

        public override void ViewAppeared()
        {
            Logger.Debug("ViewAppeared");
            base.ViewAppeared();

            // Lifts a pause so the monitoring loop polls again whenever the screen comes back.
            ResumeMonitorInverter();
            SetCommands();
            // Not awaited, and it runs on every appearance, so an optional update can be offered
            // again each time the view is shown.
            PerformUpdate();
        }

        private async Task PerformUpdate()
        {
            var md5 = AppPreference.GetConfig<string>("AppLatestVersionMd5", "");
            var retryTimes = 10;
            // Waits for CheckAppUpdate to cache the checksum, at most 10 tries of 5 seconds each,
            // about 50 seconds. After that it goes on with whatever is stored.
            while (string.IsNullOrEmpty(md5) && retryTimes-- > 0)
            {
                await Task.Delay(5000);
                md5 = AppPreference.GetConfig<string>("AppLatestVersionMd5", "");
            }

            var cv = Version.Parse(AppPreference.AppVersion);
            // With no cached latest version the current version is used, so lv equals cv and no
            // update is offered.
            var lv = Version.Parse(AppPreference.GetConfig("AppLatestVersion", AppPreference.AppVersion));

            var mandatory = AppPreference.GetConfig<bool>("AppLatestVersionMandatory", false);
            var url = AppPreference.GetConfig<string>("AppLatestVersionUrl", "");
            var platform = AppPreference.GetConfig<string>("AppLatestVersionPlatform", "");
            var extParams = AppPreference.GetConfig<string>("AppLatestVersionExtP", "");
            var updateInfo = new UpdateInfo
            {
                DownloadUrl = url,
                Mandatory = mandatory,
                Version = AppPreference.GetConfig<string>("AppLatestVersion", AppPreference.AppVersion),
                Platform = platform,
                Md5 = md5,
                ExtraParameters = extParams
            };

            // Mandatory updates start without asking; optional ones ask first and start only on
            // OK.
            if (lv > cv)
            {
                if (mandatory)
                {
                    SoftwareUpdate.UpdateProduct(updateInfo);
                }
                else
                {
                    var yes = await UserDialogs.ConfirmAsync(new ConfirmConfig { OkText = StrOk, CancelText = StrCancel, Message = StrUpdateAvailable });
                    if (yes)
                    {
                        SoftwareUpdate.UpdateProduct(updateInfo);
                    }
                }
            }
        }

        public override void ViewDisappearing()
        {
            base.ViewDisappearing();
        }

        private void SetCommands()
        {
            // Rebuilt on every appearance, so each appearance replaces the earlier command
            // objects.
            DismissAlertCommand = new MvxCommand(() => HideAlert());

            GotoDowmloadManualPageCommand = new MvxAsyncCommand(() =>
            {
                // Manuals and tutorials are listed for all compressor types without a language
                // filter, unlike the error and troubleshooting pages.
                var param = new BaseFileDownloadViewModel.FileFilterParameters
                {
                    CompressorType = "All",
                    Language = ""
                };
                return NavigationService.Navigate<DownloadManualViewModel, BaseFileDownloadViewModel.FileFilterParameters>(param);
            });
            GotoErrorExplainPageCommand = new MvxAsyncCommand(async () =>
            {
                // Error explanations need the connected inverter's brand. Without a connection the
                // user is asked to connect, and the alert task is not awaited.
                if (Inverter != null)
                {
                    var param = new BaseFileDownloadViewModel.FileFilterParameters
                    {
                        CompressorType = Inverter == null ? "" : Inverter.BrandName,
                        Language = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName
                    };

                    await NavigationService.Navigate<ErrorExplainViewModel, BaseFileDownloadViewModel.FileFilterParameters>(param);
                }
                else
                {
                    UserDialogs.AlertAsync(StrPleaseConnectToCompressor);
                }
            });
            GotoFeedbackPageCommand = new MvxAsyncCommand(() => NavigationService.Navigate<FeedbackViewModel>());
            GotoOrderPageCommand = new MvxAsyncCommand(GotoOrderPage);
            GotoRoboServPageCommand = new MvxAsyncCommand(GotoRoboServPage);
            GotoSettingsPageCommand = new MvxAsyncCommand(() => NavigationService.Navigate<SettingsViewModel>());
            GotoShipmentsPageCommand = new MvxAsyncCommand(() =>
            {
                // When disconnected this sends 0.
                return NavigationService.Navigate<ShipmentsViewModel, int>(SerialNumber);  // Pass current serial
            });
            GotoTroubleShootingPageCommand = new MvxAsyncCommand(() =>
            {
                var param = new BaseFileDownloadViewModel.FileFilterParameters
                {
                    CompressorType = Inverter == null ? "" : Inverter.BrandName,
                    Language = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName
                };
                return NavigationService.Navigate<TroubleShootingViewModel, BaseFileDownloadViewModel.FileFilterParameters>(param);
            });
            GotoTutorialPageCommand = new MvxAsyncCommand(() =>
            {
                var param = new BaseFileDownloadViewModel.FileFilterParameters
                {
                    CompressorType = "All",
                    Language = ""
                };
                return NavigationService.Navigate<TutorialViewModel, BaseFileDownloadViewModel.FileFilterParameters>(param);
            });
            GotoCallPageCommand = new MvxAsyncCommand(async () => await InitiateCall());
            // The URL comes from the view as the command parameter and is opened in the in-app
            // browser.
            OpenWebPageCommand = new MvxCommand<string>((url) => NavigationService.Navigate<WebBrowserViewModel, string>(url));
        }

        private async Task InitiateCall()
        {
            // When the helper returns null nothing opens. Navigation is started without waiting
            // for it to finish.
            var voiceCallParameters = await Mvx.IoCProvider.Resolve<IVoiceCallHelperService>().GetVoiceCallParameters();
            if (voiceCallParameters != null)
                _ = NavigationService.Navigate<CallViewModel, VoiceCallParameters>(voiceCallParameters);
        }

        private async Task CheckAppUpdate()
        {
            var info = await SoftwareUpdate.GetUpdateInfoAsync();

            // Caches every field the update needs; PerformUpdate reads them back under the same
            // keys. A null result leaves any earlier cached values in place.
            if (info != null)
            {
                AppPreference.SetConfig("AppLatestVersion", info.Version);
                AppPreference.SetConfig("AppLatestVersionUrl", info.DownloadUrl);
                AppPreference.SetConfig("AppLatestVersionMandatory", info.Mandatory);
                AppPreference.SetConfig("AppLatestVersionMd5", info.Md5);
                AppPreference.SetConfig("AppLatestVersionExtP", info.ExtraParameters);
                AppPreference.SetConfig("AppLatestVersionPlatform", info.Platform);
            }
        }

        private async Task ConnectAsync()
        {
            // A no-op command takes the button's place while connecting, so repeated taps cannot
            // start a second attempt. Each exit path puts a real command back.
            ConnectCommand = new MvxCommand(() => { });
            NLog.LogManager.GetCurrentClassLogger().Info("ConnectAsync");
            ConnectButtonText = TextManager.GetText("Connecting");
            await RaisePropertyChanged("ConnectButtonText");

            var ioDevice = await HardwareService.ResolveIoDevice();
            NLog.LogManager.GetCurrentClassLogger().Info("IO Device Resolved: " + ioDevice?.Name);
            // A missing or unavailable device skips the connection and goes straight to the retry
            // state.
            if (ioDevice != null && ioDevice.Avaliable)
            {
                NLog.LogManager.GetCurrentClassLogger().Info("IO Device Avaliable");
                try
                {
                    NLog.LogManager.GetCurrentClassLogger().Info("Connecting to IO Device");
                    // The handler calls DisconnectAsync without awaiting it, so any fault from the
                    // disconnect is not seen here. Before the connection is up there is nothing to
                    // disconnect: the connect itself fails.
                    ioDevice.ConnectionAborted += (sender, e) =>
                    {
                        NLog.LogManager.GetCurrentClassLogger().Info("Connection Aborted");
                        if (IsConnected)
                            DisconnectAsync();
                    };
                    NLog.LogManager.GetCurrentClassLogger().Info("Resolving Inverter");
                    // A null result is turned into an exception below, so every failure goes
                    // through the same catch and reset.
                    Inverter = await Mvx.IoCProvider.Resolve<IInverterProviderService>().ResolveInverterAsync(ioDevice);

                    if (Inverter != null)
                    {
                        Logger.Debug("Inverter type detected: " + Inverter.BrandName);

                        // Limits come from the inverter model and are stored raw; the getters
                        // convert them for display.
                        PressureMax = Inverter.PressureMax;
                        PressureMin = Inverter.PressureMin;
                        TemperatureMax = Inverter.TemperatureMax;
                        TemperatureMin = Inverter.TemperatureMin;

                        NLog.LogManager.GetCurrentClassLogger().Info($"Inverter max pressure: {PressureMax}, min pressure: {PressureMin}, max temperature: {TemperatureMax}, min temperature: {TemperatureMin}");

                        NLog.LogManager.GetCurrentClassLogger().Info("Inverter Connected");

                        // IsConnected is set before monitoring starts, because DcVoltageStatus and
                        // RefreshServiceHours only act while it is true.
                        IsConnected = true;
                        ConnectButtonText = TextManager.GetText("Disconnect");
                        ConnectCommand = new MvxAsyncCommand(DisconnectAsync);
                        EditPsetCommand = new MvxAsyncCommand(EditPset);

                        NLog.LogManager.GetCurrentClassLogger().Info("Start monitoring inverter");
                        currentConnectorName = ioDevice.Name;
                        // Not awaited: the monitoring loop runs on after ConnectAsync returns.
                        // DisconnectAsync later waits for it through MonitorStopped.
                        StartMonitorInverter(Inverter);
                    }
                    else
                    {
                        throw new Exception("Connect failed");
                    }
                }
                catch (Exception exception)
                {
                    Logger.Debug(exception);
                    ConnectButtonText = TextManager.GetText("Retry");
                    // ResetValues clears IsConnected and restores a working connect command after
                    // the no-op placeholder.
                    ResetValues();
                }
            }
            else
            {
                ConnectButtonText = TextManager.GetText("Retry");
                ResetValues();
            }
        }

        private async Task DisconnectAsync()
        {
            // Blocks the button while disconnecting; ResetValues puts the connect command back at
            // the end.
            ConnectCommand = new MvxCommand(() => { });

            ConnectButtonText = TextManager.GetText("Disconnecting");
            // The loop must finish before Finalize runs, so no register read or write overlaps the
            // inverter's shutdown.
            await StopMonitorInverter();
            await Inverter.Finalize();
            ConnectButtonText = TextManager.GetText("Connect");
            ResetValues();

            // The connection is released last, after the inverter has been finalised.
            await HardwareService.DisposeActiveConnection();
        }

        private async Task EditPset()
        {
            // The hint shows the valid range for the current display unit. The text is applied
            // only when the user presses OK.
            var result = await UserDialogs.PromptAsync(StrPleaseInputPset, null, StrOk, StrCancel, DevicePressureUnit == PressureUnit.Bar ? StrPsetRangBar : StrPsetRangPsi, InputType.DecimalNumber);
            if (result.Ok)
            {
                UpdatePresureSet(result.Text);
            }
        }

        private async Task FetchAndExecuteCommands(IInverter inverter)
        {
            Logger.Debug("Fetch and execute commands...");
            // Commands are fetched per serial number. Since the monitoring loop calls this on
            // every pass, it relies on the sync service for what is still pending.
            var commands = await CompressorCommandService.FetchCommands(SerialNumber);
            if (commands == null)
                return;
            Logger.Debug($"Command count: {commands.Count}");

            // Always works on the head of the list. A command leaves the list only when it
            // succeeds or when its retries run out, and a failed command is tried again at once.
            while (commands.Count > 0)
            {
                var command = commands.First();

                try
                {
                    // Register addresses are hex text; for example "1A" becomes register 26.
                    var address = ushort.Parse(command.RegisterAddress, System.Globalization.NumberStyles.HexNumber);
                    // Commands marked "Fan" go to the fan registers, and their record shows the
                    // inverter's slave address plus one.
                    var isFanInverter = command.ExtendedValue2.Equals("Fan", StringComparison.OrdinalIgnoreCase);
                    Logger.Debug($"Register: {address:X} Is Fan: {isFanInverter} Type: {command.CommandType}");

                    ModbusResponse response = null;
                    if (command.CommandType == "WRITE")
                    {
                        var valueToSet = ushort.Parse(command.Value);
                        Logger.Debug($"Writing value: {valueToSet}");

                        if (isFanInverter)
                            response = await inverter.WriteFanRegisterAsync(address, valueToSet);
                        else
                            response = await inverter.WriteRegisterAsync(address, valueToSet);
                    }
                    else if (command.CommandType == "READ")
                    {
                        Logger.Debug("Reading value...");

                        if (isFanInverter)
                            response = await inverter.ReadFanHoldingRegistersAsync(address, quantity: 1);
                        else
                            response = await inverter.ReadHoldingRegistersAsync(address, quantity: 1);
                    }

                    Logger.Debug("Storing result...");
                    // The slave address and time are recorded before the result is checked, so
                    // failed attempts carry them too.
                    command.ModbusSlaveAddress = isFanInverter ? (inverter.ModbusSlaveAddress + 1).ToString() : inverter.ModbusSlaveAddress.ToString();
                    command.ReceivedDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                    if (response != null && response.Error == ModbusResponse.ErrorCode.NoError)
                    {
                        // Under Modbus framing, a single register write reply is 8 bytes: slave,
                        // function, two address bytes, two value bytes and a two-byte CRC. A
                        // one-register read reply is 7 bytes: slave, function, byte count, two
                        // data bytes and the CRC.
                        if (response.Data.Length == 8)
                        // This means success on write and byte length is 8 (5th, 6th byte value is returned)
                        {
                            // The & binds tighter than |, so this is (Data[4] << 8) | Data[5]. For
                            // example, bytes 0x01 and 0x2C give 300.
                            command.ErrorReturned1 = (response.Data[4] << 8 | response.Data[5] & 0xff).ToString();
                        }
                        else if (response.Data.Length == 7)
                        // This means success on read and byte length is 7 (Data Length is at fourth byte, value is returned from fifth byte)
                        {
                            // Takes the two data bytes after the byte count; for example 0x00 and
                            // 0x64 give 100.
                            command.ErrorReturned1 = (response.Data[3] << 8 | response.Data[4] & 0xff).ToString();
                        }
                        else
                        // Otherwise, some error happened
                        {
                            command.ErrorReturned1 = response.ValueAt<ushort>(0).ToString();
                        }

                        // Removed from the local list first, then registered back to the sync
                        // service, and the counters are refreshed from its stored totals.
                        commands.Remove(command);
                        await CompressorCommandService.RegisterCommand(SerialNumber, command);
                        NonExecutedCount = await CompressorCommandService.GetNonExecutedCount(SerialNumber);
                        ExecutedCount = await CompressorCommandService.GetExecutedCount(SerialNumber);
                    }
                    else
                    {
                        Logger.Error(response.Error);
                        Logger.Error("Command ID: " + command.ID);
                        Logger.Error($"Register: {address:X} Is Fan: {isFanInverter} Type: {command.CommandType}");

                        // Postfix increment: the check sees the old count. If a command starts at
                        // 0, the sixth failure, which sees 5, marks it ERROR and drops it.
                        if (command.RetriedCount++ >= 5)
                        {
                            command.Complete = "ERROR";
                            command.ErrorLog = response.Error.ToString();

                            commands.Remove(command);
                            await CompressorCommandService.RegisterCommand(SerialNumber, command);
                            NonExecutedCount = await CompressorCommandService.GetNonExecutedCount(SerialNumber);
                            ExecutedCount = await CompressorCommandService.GetExecutedCount(SerialNumber);
                        }
                    }
                }
                catch (Exception exc)
                {
                    Logger.Error(exc);
                    Logger.Error("Command ID: " + command.ID);
                    Logger.Error("Register: " + command.RegisterAddress + " Is Fan: " + command.ExtendedValue2 + " Type: " + command.CommandType);

                    // Exceptions share the same retry limit as error responses, and the exception
                    // message becomes the error log.
                    if (command.RetriedCount++ >= 5)
                    {
                        command.Complete = "ERROR";
                        command.ErrorLog = exc.Message;

                        commands.Remove(command);
                        await CompressorCommandService.RegisterCommand(SerialNumber, command);
                        NonExecutedCount = await CompressorCommandService.GetNonExecutedCount(SerialNumber);
                        ExecutedCount = await CompressorCommandService.GetExecutedCount(SerialNumber);
                    }
                }
            }
        }

        private async Task FetchAndExecuteCommands_BeforeRefreshMonitor(object sender, EventArgs e)
        {
            // A sender that is not an IInverter arrives as null.
            var inverter = sender as IInverter;
            await FetchAndExecuteCommands(inverter);
        }

        private async Task GotoOrderPage()
        {
            var serialToOrder = SerialNumber;
            // Serial 0 means no compressor is connected. The user then picks one of the stored
            // serial numbers, and cancelling, a non-number or 0 ends without navigating.
            if (serialToOrder == 0)
            {
                var serialList = (await LocalData.GetAllSerialNumbers()).Select(sn => sn.ToString()).ToList();

                if (serialList.Count == 0)
                {
                    await UserDialogs.AlertAsync(StrNoCompressor);
                    return;
                }

                var option = await UserDialogs.ActionSheetAsync(StrSelectSerial, StrCancel, null, null, serialList.ToArray());
                if (option == StrCancel || !int.TryParse(option, out serialToOrder) || serialToOrder == 0)
                {
                    return;
                }
            }

            // Get serialId from SQLite
            var serialId = await LocalData.GetSerialIdBySerialNumber(serialToOrder);
            // Looks up the stored serial id first; if none is found, it takes it from the cached
            // milestone and saves it, so the next lookup finds it directly.
            if (string.IsNullOrEmpty(serialId))
            {
                var milestone = await LocalData.GetCompressorMilestone(serialToOrder);
                if (milestone != null)
                {
                    serialId = milestone.SerialId;
                    await LocalData.PutSerialId(serialToOrder, serialId);
                }
            }

            if (string.IsNullOrEmpty(serialId))
            {
                UserDialogs.Toast(StrInvalidSerialNumber, TimeSpan.FromSeconds(3));
                return;
            }

            // Builds a JSON object by hand and URL-encodes it. For example, serial id abc gives
            // {"id":"abc","sender":"SMARTCOM"} before encoding.
            var paramString = "{\"id\":\"" + serialId + "\",\"sender\":\"SMARTCOM\"}";
            paramString = System.Web.HttpUtility.UrlEncode(paramString);

            var url = AppConstants.ServicePaths.WebHost + "/io/modules/?route=product&action=service-parts&params=" + paramString;

            await NavigationService.Navigate<WebBrowserViewModel, string>(url);
        }

        private async Task GotoRoboServPage()
        {
            var serialToDiag = SerialNumber;
            if (serialToDiag == 0)
            {
                var serialList = (await LocalData.GetAllSerialNumbers()).Select(sn => sn.ToString()).ToList();

                // With no stored serials this only shows an alert; serialToDiag stays 0 and the
                // invalid-serial toast below ends the method.
                if (serialList.Count == 0)
                {
                    await UserDialogs.AlertAsync(StrConnectAtLeastOnce);
                }
                else
                {
                    var option = await UserDialogs.ActionSheetAsync(StrSelectSerial, StrCancel, null, null, serialList.ToArray());
                    if (option == StrCancel)
                    {
                        return;
                    }

                    serialToDiag = Convert.ToInt32(option);
                }
            }

            // Zero or negative serials never reach the diagnostic request.
            if (serialToDiag <= 0)
            {
                UserDialogs.Toast(StrInvalidSerialNumber, TimeSpan.FromSeconds(3));
                return;
            }

            UserDialogs.ShowLoading();
            var selfDiagnosticParameters = new SelfDiagnosticParameters
            {
                AppVersion = AppVersion,
                CompressorHour = IsConnected ? UpTime : -1,
                SerialNumber = serialToDiag,
                DcVoltage = IsConnected ? DcVoltage : -1,
                Amps = IsConnected ? Amps : -1,
                Pressure = IsConnected ? Pressure : -1,
                PressureSet = IsConnected ? PressureSet : -1,
                Temperature = IsConnected ? Temperature : -1,
                Frequency = IsConnected ? AverageFrequency : -1,
                IsCompressorOn = CompressorRunning,
                IsAppConnected = IsConnected,
                ServiceCheckPoint = CheckPoint
            };

            var response = await RemoteData.GetSelfDiagnosticRedirectUrl(selfDiagnosticParameters);
            if (response != null && !string.IsNullOrEmpty(response.TicketUrl))
            {
                await NavigationService.Navigate<WebBrowserViewModel, string>(response.TicketUrl);
            }

            // The loading indicator is hidden after navigation, or at once when no ticket URL
            // comes back.
            UserDialogs.HideLoading();
        }

        private async void HomeViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "UpTime")
            {
                RefreshServiceHours();
            }
            else if (e.PropertyName == "SerialNumber")
            {
                // Each new serial number read from an inverter is saved locally with the "D"
                // marker, including the reset to 0 when that value changes.
                LocalData.PutSerialNumber(SerialNumber, "D");
            }
        }

        private async void RefreshServiceHours()
        {
            // Needs a live connection and a known serial. This also keeps ResetValues, which
            // clears IsConnected before setting UpTime to int.MaxValue, from starting a lookup.
            if (IsConnected && SerialNumber != 0)
            {
                var milestoneData = await LocalData.GetCompressorMilestone(SerialNumber);
                if (milestoneData != null)
                {
                    // For example, MaxHours 4000 and UpTime 3650 give 350 hours left; an UpTime
                    // past MaxHours gives a negative number.
                    HoursLeftToService = milestoneData.MaxHours - UpTime;
                    ServiceOverDueDate = $"{milestoneData.ServiceMonth}/{milestoneData.ServiceYear}";
                    
                    if (!string.IsNullOrEmpty(milestoneData.ServiceRequiredBy))
                    {
                        // "both" highlights both the date and the hours, "month" only the date and
                        // "hour" only the hours. An empty value clears both highlights.
                        IsDateToServiceHighlighted = milestoneData.ServiceRequiredBy == "month" || milestoneData.ServiceRequiredBy == "both";
                        IsHoursToServiceHighlighted = milestoneData.ServiceRequiredBy == "hour" || milestoneData.ServiceRequiredBy == "both";
                    }
                    else
                    {
                        IsDateToServiceHighlighted = false;
                        IsHoursToServiceHighlighted = false;
                    }
                }
            }
        }

        private void PauseMonitorInverter()
        {
            MonitorPaused = true;
        }

        /// <summary>
        /// Writes each factory register value once; a failed write is dropped and not counted, so
        /// the loop ends and the dialog closes.
        /// </summary>
        private async void PerformInitialization()
        {
            var initData = await RemoteData.GetInverterFactoryData(Inverter.ModbusSlaveAddress, Inverter.VoltageRange, Inverter.RatedPower);

            if (initData != null && initData.Values != null)
            {
                var executed = 0;
                var total = initData.Values.Count;
                // The dialog is built hidden and shown explicitly, starting at 0/total.
                var dialog = UserDialogs.Progress(new ProgressDialogConfig().SetAutoShow(false).SetIsDeterministic(true)
                    .SetTitle($"{StrPerformingInit}\n{executed}/{total}"));
                dialog.Show();

                while (initData.Values.Count > 0)
                {
                    var factory = initData.Values.First();

                    var command = new InverterCommandRequest
                    {
                        Address = ushort.Parse(factory.RegisterAddress, System.Globalization.NumberStyles.HexNumber),
                        Value = ushort.Parse(factory.Value),
                        FunctionCode = ModbusFunctionCode.WriteSingleRegister
                    };
                    var response = await Inverter.WriteRegisterAsync(command.Address, command.Value);
                    initData.Values.Remove(factory);

                    if (response.Error == ModbusResponse.ErrorCode.NoError)
                    {
                        executed++;
                        dialog.Title = $"{StrPerformingInit}\n{executed}/{total}";
                        // For example, 3 of 8 writes done gives 37 percent after the int cast.
                        dialog.PercentComplete = (int)((float)executed / total * 100);
                    }
                }

                dialog.Hide();
                dialog.Dispose();
            }
        }

        private void RequestStopCompressor()
        {
            compressorStopRequested = true;
        }

        private void ResetValues()
        {
            // IsConnected is cleared first, so the UpTime and DcVoltage setters below see a
            // disconnected state.
            IsConnected = false;
            SerialNumber = 0;
            // Readings are set to extreme placeholder values until the next connection's first
            // poll overwrites them.
            Pressure = int.MinValue;
            Temperature = int.MinValue;
            UpTime = int.MaxValue;
            HoursLeftToService = int.MaxValue;
            ServiceOverDueDate = "?";
            CurrentLoad = float.MinValue;
            AverageFrequency = float.MinValue;
            MomentaryFrequency = int.MinValue;
            CurrentPowerConsumption = float.MinValue;
            LastErrorHappened = int.MaxValue;
            ErrorCode = int.MaxValue;
            ExecutedCount = 0;
            NonExecutedCount = 0;
            CompressorRunning = false;
            PressureSet = 0;
            DcVoltage = int.MinValue;
            // This restores a working connect command after ConnectAsync or DisconnectAsync set
            // the no-op placeholder.
            ConnectCommand = new MvxAsyncCommand(ConnectAsync);
        }

        private void ResumeMonitorInverter()
        {
            MonitorPaused = false;
        }

        private async Task StartMonitorInverter(IInverter inverter)
        {
            // A null inverter returns before any flag changes, so MonitorStopped is not set on
            // this path.
            if (inverter == null)
            {
                return;
            }

            Monitoring = true;
            MonitorPaused = false;
            MonitorStopped = false;

            // No pending pressure set value to write.
            pressureSetValue = -1;
            await inverter.InitialseMonitor();
            // With no valid serial number the loop below never runs, but data sync still starts
            // and is cancelled, and MonitorStopped is still set.
            SerialNumber = await inverter.ReadSerialNumber();

            // Serial number is required.
            if (SerialNumber > 0)
                LocalData.PutInverterId(SerialNumber, inverter.ModbusSlaveAddress);
            else
                Monitoring = false;

            var cancelSyncDataQueue = new CancellationTokenSource();
            var syncDataService = Mvx.IoCProvider.Resolve<ISyncDataService>();
            syncDataService.SyncInterval = AppPreference.GetConfig(AppConstants.ConfigKeys.KeyCommandSyncInterval, 30);
            // Sync polling runs under this token for as long as the loop lasts; the interval comes
            // from preferences, with 30 as the default.
            syncDataService.PollSyncDatabase(cancelSyncDataQueue.Token);

            // The loop has no delay of its own; its pace comes from the awaited inverter calls.
            while (Monitoring)
            {
                // A paused loop keeps Monitoring true and checks again every 3 seconds without
                // touching the inverter.
                if (MonitorPaused)
                {
                    await Task.Delay(TimeSpan.FromSeconds(3));
                    continue;
                }

                try
                {
                    // Queued remote commands run before the readings are taken, so the values
                    // stored on this pass reflect their effect.
                    await FetchAndExecuteCommands(inverter);
                    Amps = await inverter.ReadAmps();
                    Pressure = await inverter.ReadPressure();
                    PressureSet = await inverter.ReadPressureSet();
                    Temperature = await inverter.ReadTemperature();
                    UpTime = await inverter.ReadUptime();
                    DcVoltage = await inverter.ReadDcVoltage();
                    AverageFrequency = await inverter.ReadAverageFrequency();
                    MomentaryFrequency = await inverter.ReadMomentaryFrequency();
                    CurrentPowerConsumption = await inverter.ReadCurrentPowerConsumption();
                    LastErrorHappened = await inverter.ReadLastErrorHappenedHours();
                    ErrorCode = await inverter.ReadErrorCode();
                    CompressorRunning = await inverter.ReadCompressorRunningState();
                    // Awaits any alert UpdateCheckpoint shows, so polling waits until the user
                    // dismisses it.
                    CheckPoint = await UpdateCheckpoint(inverter);

                    // ShowAlert skips a repeat of the same alert. A Normal status changes nothing
                    // here, so an earlier voltage alert stays until it is dismissed or replaced.
                    switch (DcVoltageStatus)
                    {
                        case DcVoltageStatus.Low:
                            ShowAlert(this["StrInputVoltageLowTitle"], string.Format(this["StrInputVoltageLow"], inverter.LowestInputVoltage));
                            break;
                        case DcVoltageStatus.High:
                            ShowAlert(this["StrInputVoltageHighTitle"], string.Format(this["StrInputVoltageHigh"], inverter.HighestInputVoltage));
                            break;
                    }

                    if (pressureSetValue != -1)
                    {
                        // The pending value is already in compressor units; clearing it afterwards
                        // makes each edit write once.
                        await Inverter.WritePressureSet(pressureSetValue);
                        pressureSetValue = -1;
                    }

                    await StoreCompressorRunTimeData();

                    // The stop is sent after the record is stored, so that record still shows the
                    // state read on this pass.
                    if (compressorStopRequested)
                    {
                        await inverter.SetCompressorRunningState(false);
                        compressorStopRequested = false;
                    }
                }
                catch (CompressorPowerOffException)
                {
                    // Ending the loop by clearing Monitoring lets execution reach MonitorStopped
                    // below, which DisconnectAsync waits for.
                    await StopMonitorInverterAccidently();
                }
                catch (Exception exception)
                {
                    // Any other failure ends monitoring the same way, so the loop still reaches
                    // MonitorStopped below.
                    Logger.Error(exception);
                    await StopMonitorInverterAccidently();
                }
            }

            MonitorStopped = true;

            // Stops the sync polling that this loop started.
            cancelSyncDataQueue.Cancel();
        }
        /// <summary>
        /// Stops the loop without waiting for it, then briefly sets the sync interval to 5 and asks
        /// up to five times whether all data has synced, pausing 5 ms between checks. The old
        /// interval is restored afterwards.
        /// </summary>
        private async Task StopMonitorInverterAccidently()
        {
            MonitorPaused = false;
            Monitoring = false;

            var sds = Mvx.IoCProvider.Resolve<ISyncDataService>();
            var interval = sds.SyncInterval;
            sds.SyncInterval = 5;

            var retryTimes = 5;
            while (retryTimes-- > 0)
            {
                if (await sds.IsAllDataSynced())
                    break;

                await Task.Delay(5);
            }

            sds.SyncInterval = interval;
        }

        private async Task StopMonitorInverter()
        {
            // Lifts a pause so a paused loop can see Monitoring is false and exit.
            MonitorPaused = false;
            Monitoring = false;

            // Only the monitoring loop sets MonitorStopped, so this waits, checking every 100 ms,
            // for a loop that has already started.
            while (!MonitorStopped)
            {
                await Task.Delay(100);
            }
        }

        private async Task StoreCompressorRunTimeData()
        {
            // Pressure and temperature are read through the display getters and converted back to
            // bar and Centigrade, so stored records do not depend on the user's unit choice.
            var parameter = new CompressorRuntimeData
            {
                SerialNumber = SerialNumber,
                SerialID = await LocalData.GetSerialIdBySerialNumber(SerialNumber),
                RecordTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                CheckPoint = CheckPoint,
                CompressorHour = UpTime,
                Frequency = AverageFrequency,
                FrequencyMomentary = MomentaryFrequency,
                Amps = Amps,
                Pressure = Pressure.ConvertPressureValue(DevicePressureUnit, PressureUnit.Bar),
                Temperature = Temperature.ConvertTemperatureValue(DeviceTemperatureUnit, TemperatureUnit.Centigrade),
                DcVoltage = DcVoltage,
                Start = CompressorRunning ? 1 : 0,
                ErrorStatus = ErrorCode != 0 ? 1 : 0,
                ErrorCode = ErrorCode,
                CompressorStatus = CompressorRunning ? 1 : 0,
                PressureSet = PressureSet.ConvertPressureValue(DevicePressureUnit, PressureUnit.Bar),
                ConnectorName = currentConnectorName
            };

            // Each monitoring pass adds one record, taken from the property values as they stand
            // after that pass's reads.
            LocalData.AddRuntimeData(parameter);
        }

        private async Task StoreCompressorRunTimeData_AfterRefreshMonitor(object sender, EventArgs e)
        {
            // Has the same effect as the direct call in the monitoring loop.
            await StoreCompressorRunTimeData();
        }

        private async Task<int> UpdateCheckpoint(IInverter inverter)
        {
            var milestoneData = await Mvx.IoCProvider.Resolve<ILocalDataService>().GetCompressorMilestone(SerialNumber);
            // Without milestone data for the serial, or without an inverter, the checkpoint is
            // reported as 0.
            if (milestoneData == null || inverter == null)
                return 0;

            var checkPoint = await inverter.ReadCheckPointHours();

            Logger.Debug($"Checking checkpoint...Rated power: {inverter.RatedPower}");
            // The reset applies when the inverter's checkpoint is below the milestone maximum and
            // less than 100 hours ahead of run time, after more than 10 hours of run time. For
            // example, MaxHours 4000, checkpoint 3000 and UpTime 2950 qualify.
            if (checkPoint < milestoneData.MaxHours && checkPoint < UpTime + 100 && UpTime > 10)
            {
                // A running compressor only gets a message to stop it, and the old checkpoint is
                // returned unchanged.
                if (CompressorRunning)
                {
                    var cfg = new AlertConfig().SetMessage(StrStopCmpsrToUpdate);
                    await UserDialogs.AlertAsync(cfg);
                }
                else
                {
                    // The checkpoint moves 200 hours past the milestone maximum; in the example
                    // above it is written as 4200 and returned.
                    var setHour = milestoneData.MaxHours + 200;
                    Logger.Debug($"Set checkpoint hours to {setHour}");
                    await inverter.WriteCheckPointHours(setHour);
                    var cfg = new AlertConfig().SetMessage(StrResetCheckPoint).SetTitle(StrAlert);
                    await UserDialogs.AlertAsync(cfg);

                    return setHour;
                }
            }

            return checkPoint;
        }
    }
}
