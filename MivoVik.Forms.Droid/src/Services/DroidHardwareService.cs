using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Bluetooth;
using Com.Dorvifen.Sdk;
using MivoVik.Core.Services;

namespace MivoVik.Forms.Droid.Services
{
    /// <summary>
    /// The devices to choose from: the board's serial ports, bonded Bluetooth devices and BLE devices in range.
    /// </summary>
    public class DroidHardwareService : HardwareService
    {
        /// <summary>
        /// The board's SDK, or null on a device that is not the board (its Java class is missing).
        /// </summary>
        private static CyviRix Board
        {
            get
            {
                try
                {
                    return new CyviRix();
                }
                catch (Java.Lang.Throwable)
                {
                    return null;
                }
            }
        }

        public override bool SerialPortAvaliable => Board != null;

        public override async Task<DeviceInfo[]> GetAvaliableDevicesAsync()
        {
            var devices = new List<DeviceInfo>();
            var board = Board;
            if (board != null)
            {
                devices.AddRange(new[] { board.TtySAC0, board.TtySAC1, board.TtySAC2, board.TtySAC3, board.TtySAC4 }
                    .Select(path => new DeviceInfo { DeviceType = DeviceType.SerialPort, Name = path, Identifier = path }));
            }

            var adapter = BluetoothAdapter.DefaultAdapter;
            if (adapter != null && adapter.IsEnabled)
            {
                devices.AddRange(adapter.BondedDevices
                    .Select(d => new DeviceInfo { DeviceType = DeviceType.Bluetooth, Name = $"{d.Name} ({d.Address})", Identifier = d.Address }));
            }

            devices.AddRange(await GetBleDevicesAsync() ?? new DeviceInfo[0]);
            return devices.ToArray();
        }
    }
}
