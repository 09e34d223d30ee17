/*
 * Turns a saved or user-picked device selection into a connected Modbus IO device. ResolveIoDevice
 * starts from the selection that CurrentDevice rebuilds from preferences. It asks the user through
 * PickDeviceAsync when nothing is saved or a connection fails, builds a device for the chosen
 * transport, and loops until one connects or the user gives up. The last result is kept so
 * DisposeActiveConnection can disconnect it. Subclasses supply serial port availability and the
 * device list, and may use GetBleDevicesAsync, which gathers BLE devices through the adapter's
 * discovery event.
 */
using System;
using System.BluetoothLe;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Localization;
using NLog;
using MivoVik.Core.Hal.Modbus;

namespace MivoVik.Core.Services
{
    public abstract class HardwareService:IHardwareService
    {
        public abstract bool SerialPortAvaliable { get; }

     

        public abstract Task<DeviceInfo[]> GetAvaliableDevicesAsync();

        /// <summary>
        /// Rebuilt from three preference keys on every read; before any selection is saved it
        /// reports DeviceType.Unknown with an empty name and identifier.
        /// </summary>
        public DeviceInfo CurrentDevice
        {
            get
            {
                var appPreference = Mvx.IoCProvider.Resolve<IAppPreferenceService>();
                return new DeviceInfo {
                    DeviceType= (DeviceType)appPreference.GetConfig<int>("SelectedDeviceType", (int)DeviceType.Unknown),
                    Identifier = appPreference.GetConfig<string>("SelectedDeviceAddress", ""),
                    Name = appPreference.GetConfig<string>("SelectedDeviceName", ""),

                };
            }
        }
        /// <summary>
        /// Shows an action sheet of device names and saves the choice under the same keys
        /// CurrentDevice reads. It returns null and saves nothing when no device is listed or the
        /// user cancels.
        /// </summary>
        private async Task<DeviceInfo> PickDeviceAsync()
        {
            var appPreference = Mvx.IoCProvider.Resolve<IAppPreferenceService>();
            var userDialogs = Mvx.IoCProvider.Resolve<IUserDialogs>();
            IMvxLanguageBinder globalTextManager = new MvxLanguageBinder(null, null);

            var deviceInfo = new DeviceInfo { DeviceType = DeviceType.Unknown, Identifier = "", Name = "" };
            var devices = await GetAvaliableDevicesAsync();
            var strCancel = globalTextManager.GetText("StrCancel");

            if (devices == null || devices.Length==0)
            {
                await userDialogs.AlertAsync("No available device found.");
                return null;
            }

            // The sheet returns the chosen label, so an empty answer or one equal to the cancel
            // text counts as a cancel.
            var selected = await userDialogs.ActionSheetAsync(globalTextManager.GetText("PleaseSelectDevice"), strCancel, null, default(CancellationToken), devices.Select(d => d.Name).ToArray());
            if (!string.IsNullOrEmpty(selected) && strCancel!=selected)
            {
                // The pick is matched back by name, so among devices sharing a name the first
                // listed wins.
                deviceInfo = devices.First(d => d.Name == selected);
                appPreference.SetConfig("SelectedDeviceName", deviceInfo.Name);
                appPreference.SetConfig("SelectedDeviceAddress", deviceInfo.Identifier);
                appPreference.SetConfig("SelectedDeviceType", (int)deviceInfo.DeviceType);
            }
            else
            {
                return null;
            }
            return deviceInfo;
        }

        /// <summary>
        /// Returns null when no usable selection is made; otherwise it keeps trying picked devices
        /// until ConnectAsync leaves one connected.
        /// </summary>
        public async Task<IModbusIoDevice> ResolveIoDevice()
        {
            var deviceInfo = CurrentDevice;
            if (deviceInfo.DeviceType == DeviceType.Unknown)
            {
                deviceInfo = await PickDeviceAsync();
            }
            // An Unknown type, a cancelled pick or an empty name or identifier gives null here,
            // and then the loop below is skipped.
            var device = InitializeIoDeviceByDeviceInfo(deviceInfo);

            while(device != null)
            {
                try
                {
                    await device.ConnectAsync();
                    // A connect that finishes without connecting asks for another device. A null
                    // from that pick falls through to break, so null is returned.
                    if (!device.IsConnected)
                    {
                        deviceInfo = await PickDeviceAsync();
                        device = InitializeIoDeviceByDeviceInfo(deviceInfo);
                        if (device != null)
                        {
                            continue;
                        }
                    }
                    break;
                }
                catch(Exception ex)
                {
                    // After a throw the device is disconnected before a new one is picked. The
                    // loop then repeats with the new device, or ends with null when the pick is
                    // cancelled.
                    LogManager.GetCurrentClassLogger().Error(ex);
                    if (device != null)
                    {
                        await device.DisconnectAsync();
                    }
                    deviceInfo = await PickDeviceAsync();
                    device = InitializeIoDeviceByDeviceInfo(deviceInfo);
                    if (device == null)
                    {
                        break;
                    }
                }
            }
            // Overwritten on every call, with null too, so DisposeActiveConnection acts only on
            // the latest result.
            this.activeConnection = device;
            return device;


        }
        /// <summary>
        /// Maps a selection to a new, unconnected device; it returns null for a null selection, an
        /// Unknown type or a missing name or identifier.
        /// </summary>
        private static IModbusIoDevice InitializeIoDeviceByDeviceInfo(DeviceInfo currDev)
        {
            IModbusIoDevice modbusIODevice = null;
            if (currDev == null)
            {
                return modbusIODevice;
            }

            var appPreference = Mvx.IoCProvider.Resolve<IAppPreferenceService>();

            if (currDev.DeviceType == DeviceType.SerialPort && !string.IsNullOrEmpty(currDev.Name))
            {
                // The port comes from preferences, with the saved address preferred over the saved
                // name; the argument's name serves only as a non-empty check.
                var name = appPreference.GetConfig<string>("SelectedDeviceName", "");
                var address = appPreference.GetConfig<string>("SelectedDeviceAddress", "");
                if (!string.IsNullOrEmpty(name))
                {
                    modbusIODevice = Mvx.IoCProvider.Create<ModbusSerialPortDevice>();
                    (modbusIODevice as ModbusSerialPortDevice).SerialPortName = string.IsNullOrEmpty(address) ? name : address;
                }
            }
            else if (currDev.DeviceType == DeviceType.Bluetooth && !string.IsNullOrEmpty(currDev.Identifier))
            {
                modbusIODevice = Mvx.IoCProvider.Create<ModbusBluetoothDevice>();
                (modbusIODevice as ModbusBluetoothDevice).RemoteIdentifier = currDev.Identifier;

            }
            else if (currDev.DeviceType == DeviceType.BluetoothLE && !string.IsNullOrEmpty(currDev.Identifier))
            {
                // Resolved rather than created, so the container's registration decides whether
                // BLE device instances are shared, unlike the other two transports.
                modbusIODevice = Mvx.IoCProvider.Resolve<ModbusBleDevice>();
                (modbusIODevice as ModbusBleDevice).RemoteIdentifier = currDev.Identifier;
            }
            return modbusIODevice;
        }

        List<Device> discoveredBleDevices;
        /// <summary>
        /// Scans for up to five seconds for devices advertising either of the two BLE services.
        /// Each device is labelled with its name and the last twelve characters of its id in
        /// colon-separated pairs: an id ending "0a1b2c3d4e5f" gives "Name (0A:1B:2C:3D:4E:5F)".
        /// </summary>
        protected async Task<DeviceInfo[]> GetBleDevicesAsync()
        {
            var cancelToken = new CancellationTokenSource(TimeSpan.FromSeconds(5));
            var adapter = BluetoothLE.Current.Adapter;

            // The handler is attached only while the scan runs, even one that throws; results add
            // to earlier scans, because the list is never cleared.
            adapter.DeviceDiscovered += Adapter_DeviceDiscovered;
            try
            {
                await adapter.StartScanningForDevicesAsync(new[] { ModbusBleDevice.UconnectGuidService, ModbusBleDevice.OemblueGuidService }, cancelToken.Token);
            }
            finally
            {
                adapter.DeviceDiscovered -= Adapter_DeviceDiscovered;
            }
            // Null when no scan has ever discovered a device, since the list is created only by
            // the discovery handler.
            return discoveredBleDevices?.Select(d => {
                var deviceString = d.Id.ToString();
                LogManager.GetCurrentClassLogger().Debug(deviceString);
                var hex = deviceString.Substring(deviceString.Length - 12).ToUpper();
                return new DeviceInfo
                {
                    DeviceType = DeviceType.BluetoothLE,
                    Identifier = deviceString,
                    Name = d.Name + " (" + hex.Substring(0, 2) + ":"
                            + hex.Substring(2, 2) + ":"
                            + hex.Substring(4, 2) + ":"
                            + hex.Substring(6, 2) + ":"
                            + hex.Substring(8, 2) + ":"
                            + hex.Substring(10, 2) + ")"
                };
            }
            ).ToArray();
            
        }

        /// <summary>
        /// Creates the list on first use and adds each id only once, so repeated advertisements
        /// from one device do not duplicate it.
        /// </summary>
        private void Adapter_DeviceDiscovered(object sender, System.BluetoothLe.EventArgs.DeviceEventArgs e)
        {
            if (discoveredBleDevices==null)
            {
                discoveredBleDevices = new List<Device>();
            }
            if (!discoveredBleDevices.Any(d => d.Id.Equals(e.Device.Id)))
            {
                discoveredBleDevices.Add(e.Device);
            }
        }

        private IModbusIoDevice activeConnection;
        /// <summary>
        /// Disconnects the device from the last ResolveIoDevice call, or completes at once when
        /// there is none; the field is not cleared afterwards.
        /// </summary>
        public Task DisposeActiveConnection()
        {
            return activeConnection!=null?
                activeConnection.DisconnectAsync()
                :Task.CompletedTask;
        }
    }

    /// <summary>
    /// A device selection; Identifier holds the address or id used to reach the device, read
    /// according to DeviceType.
    /// </summary>
    public class DeviceInfo
    {
        public string Name { get; set; }
        public string Identifier { get; set; }
        public DeviceType DeviceType { get; set; }
    }
}
