/*
 * Settings screen for the connected device, the stop-button flag and the command sync interval.
 * ViewAppeared loads the saved values and the available devices, and preselects the device
 * matching the hardware service's current one. Save writes every value to AppPreference, passes
 * the interval to the running sync service and closes the screen. Cancel closes without writing
 * anything, so edits on screen are simply dropped.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Acr.UserDialogs;

using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;

using MivoVik.Core.Services;

namespace MivoVik.Core.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {
        public SettingsViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
        }

        public override async void ViewAppeared()
        {
            UserDialogs.ShowLoading(StrLoading);
            // When nothing has been saved yet, the stop button defaults to hidden and the interval
            // to 30.
            StopButtonVisible = AppPreference.GetConfig(AppConstants.ConfigKeys.KeyShowStopButton, false); 
            SyncInterval = AppPreference.GetConfig(AppConstants.ConfigKeys.KeyCommandSyncInterval, 30); 
            var devices = await HardwareService.GetAvaliableDevicesAsync();
            if (devices != null)
            {
                DeviceInfos = new ObservableCollection<DeviceInfo>(devices);
                var current = HardwareService.CurrentDevice;
                // Bluetooth LE devices are matched by Identifier and all others by Name. If
                // nothing matches, SelectedDevice becomes null.
                SelectedDevice = DeviceInfos.FirstOrDefault(di =>
                    di.DeviceType == DeviceType.BluetoothLE ? di.Identifier == current.Identifier : di.Name == current.Name);
            }
            
            UserDialogs.HideLoading();
        }

        private async Task ChooseDevice()
        {
            var devices = await HardwareService.GetAvaliableDevicesAsync();
            var selcted = await UserDialogs.ActionSheetAsync(StrPleaseSelectDevice,StrCancel, null, null,
                devices.Select(d => d.Name).ToArray());
            // An empty result or the sheet's Cancel label means nothing was chosen.
            if (!string.IsNullOrEmpty(selcted) && StrCancel != selcted)
            {
                // Matching is by name, so when two devices share a name, the first in the list is
                // chosen.
                SelectedDevice = devices.First(d => d.Name == selcted);
            }
        }

        private void DoSave()
        {
            // With no selected device, the three device keys keep their earlier values; only the
            // flag and the interval are saved.
            if (SelectedDevice != null)
            {
                AppPreference.SetConfig(AppConstants.ConfigKeys.KeySelectedDeviceName, SelectedDevice.Name);
                AppPreference.SetConfig(AppConstants.ConfigKeys.KeySelectedDeviceAddress,
                    SelectedDevice.Identifier);
                // The device type is stored as its integer value, so reading it back needs a cast
                // to DeviceType.
                AppPreference.SetConfig(AppConstants.ConfigKeys.KeySelectedDeviceType, (int)SelectedDevice.DeviceType);
            }

            AppPreference.SetConfig(AppConstants.ConfigKeys.KeyShowStopButton, StopButtonVisible); 
            AppPreference.SetConfig(AppConstants.ConfigKeys.KeyCommandSyncInterval, SyncInterval);
            // Setting the interval on the sync service means the new value is used by the running
            // service, not only saved for later reads.
            Mvx.IoCProvider.Resolve<ISyncDataService>().SyncInterval = SyncInterval;
            NavigationService.Close(this);
        }

        private void DoCancel()
        {
            NavigationService.Close(this);
        }
        
        private IMvxCommand chooseDeviceCommand;
        /// <summary>
        /// Each command is created on first access and reused afterwards, so bindings always see
        /// the same instance.
        /// </summary>
        public IMvxCommand ChooseDeviceCommand => chooseDeviceCommand ??= new MvxAsyncCommand(ChooseDevice);
        private IMvxCommand saveCommand;
        public IMvxCommand SaveCommand => saveCommand ??= new MvxCommand(DoSave);
        private IMvxCommand cancelCommand;
        public IMvxCommand CancelCommand => cancelCommand ??= new MvxCommand(DoCancel);
        /// <summary>
        /// Resolved from the IoC container on every access rather than cached.
        /// </summary>
        private IHardwareService HardwareService => Mvx.IoCProvider.Resolve<IHardwareService>();

#region Properties

        private DeviceInfo selectedDevice;
        public DeviceInfo SelectedDevice
        {
            get => selectedDevice;
            set => SetProperty(ref selectedDevice, value);
        }

        private bool stopButtonVisible;
        public bool StopButtonVisible
        {
            get => stopButtonVisible;
            set => SetProperty(ref stopButtonVisible, value);
        }

        private ObservableCollection<DeviceInfo> deviceInfos;
        public ObservableCollection<DeviceInfo> DeviceInfos
        {
            get => deviceInfos;
            set => SetProperty(ref deviceInfos, value);
        }

        private int syncInterval;
        public int SyncInterval
        {
            get => syncInterval;
            set => SetProperty(ref syncInterval, value);
        }

   #endregion

#region UI Labels

        public string StrBtDeviceTip => GetUiText(nameof(StrBtDeviceTip));
        public string StrShowStopButton => GetUiText(nameof(StrShowStopButton));
        public string StrOpenSystemSettings => GetUiText(nameof(StrOpenSystemSettings));
        public string StrSave => GetGlobalUiText(nameof(StrSave));
        public string StrCancel => GetGlobalUiText(nameof(StrCancel));
        public string StrDevice => GetUiText(nameof(StrDevice));
        public string StrSyncInterval => GetUiText(nameof(StrSyncInterval));

#endregion
        /// <summary>
        /// Looked up by the fixed key "PleaseSelectDevice" instead of by the property name, unlike
        /// the labels above.
        /// </summary>
        public string StrPleaseSelectDevice => GetGlobalUiText("PleaseSelectDevice");

    }
}
