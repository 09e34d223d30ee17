/*
 * Declares the contract for one drive: its fixed limits and ratings as properties, and async calls
 * that all return tasks, from typed readings and settings down to raw Modbus register access that
 * returns a ModbusResponse.
 */
using System.Threading.Tasks;
using MivoVik.Core.Hal.Modbus;

namespace MivoVik.Core.Data
{
    /// <summary>
    /// One drive behind one slave address, as the view models and the provider service use it.
    /// </summary>
    public interface IInverter
    {
        string BrandName { get; }
        byte ModbusSlaveAddress { get; }
        float PressureMax { get; }
        float PressureMin { get; }
        float TemperatureMax { get; }
        float TemperatureMin { get; }
        float RatedPower { get; }
        int VoltageRange { get; }
        int LowestInputVoltage { get; }
        int HighestInputVoltage { get; }

        Task<bool> Setup();
        Task<bool> Finalize();
        Task InitialseMonitor();
        Task<int> ReadSerialNumber();
        Task<float> ReadAmps();
        Task<float> ReadPressure();
        Task<float> ReadPressureSet();
        Task<int> ReadTemperature();
        Task<int> ReadUptime();
        Task<float> ReadDcVoltage();
        Task<float> ReadAverageFrequency();
        Task<float> ReadMomentaryFrequency();
        Task<float> ReadCurrentPowerConsumption();
        Task<int> ReadLastErrorHappenedHours();
        Task<int> ReadErrorCode();
        Task<bool> ReadCompressorRunningState();
        Task<int> ReadCheckPointHours();
        Task WriteCheckPointHours(int hours);
        Task WritePressureSet(float pset);
        /// <summary>
        /// Called with no argument, the state passed is false.
        /// </summary>
        Task SetCompressorRunningState(bool state = false);
        /// <summary>
        /// The raw calls take 16-bit register addresses and values, as Modbus holding registers do:
        /// WriteRegisterAsync matches a single-register write and ReadHoldingRegistersAsync a
        /// holding-register read of quantity registers, and the fan variants take the same
        /// arguments.
        /// </summary>
        Task<ModbusResponse> WriteRegisterAsync(ushort address, ushort value);
        Task<ModbusResponse> WriteFanRegisterAsync(ushort address, ushort value);
        Task<ModbusResponse> ReadHoldingRegistersAsync(ushort address, ushort quantity);
        Task<ModbusResponse> ReadFanHoldingRegistersAsync(ushort address, ushort quantity);
    }
}
