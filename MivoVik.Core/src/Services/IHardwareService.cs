/*
 * Declares device discovery, the current device, and the IModbusIoDevice resolved for the active
 * connection, which DisposeActiveConnection releases.
 */
using System.Threading.Tasks;
using MivoVik.Core.Hal.Modbus;

namespace MivoVik.Core.Services
{
    public interface IHardwareService
    {
        bool SerialPortAvaliable { get; }
        Task<DeviceInfo[]> GetAvaliableDevicesAsync();
        DeviceInfo CurrentDevice { get; }
        Task<IModbusIoDevice> ResolveIoDevice();
        Task DisposeActiveConnection();
    }
}
