/*
 * Implements every abstract member of Inverter with fixed constants or draws from one seeded
 * Random, so the monitoring code can run without a drive. Setup, Finalize, InitialseMonitor and
 * the write methods complete at once and change no state, so reads never reflect earlier writes.
 * Only ReadCompressorRunningState waits before returning.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivoVik.Core.Hal.Modbus;

namespace MivoVik.Core.Data
{
    /// <summary>
    /// Simulated drive that returns random or fixed readings without touching the IO device beyond
    /// base construction.
    /// </summary>
    public class MockInverter : Inverter
    {
        private Random random;

        /// <summary>
        /// The base constructor reads ModbusSlaveAddress before this body runs; that works because
        /// the override returns the constant 99 and needs no field.
        /// </summary>
        public MockInverter(IModbusIoDevice iODevice) : base(iODevice)
        {
            // The seed is the millisecond part of the clock (0-999), so two instances created
            // within the same millisecond produce identical reading sequences.
            random = new Random(DateTime.Now.Millisecond);
        }

        /// <summary>
        /// A new empty map is returned on each access, so UpdateSpecial on this class always throws
        /// KeyNotFoundException.
        /// </summary>
        public override Dictionary<string, ushort> AddressMap => new Dictionary<string, ushort>();

        public override string BrandName => "Mock";

        public override byte ModbusSlaveAddress => 99;

        public override float PressureMax => 16.0f;

        public override float PressureMin => 0.0f;

        public override float RatedPower => 90;

        /// <summary>
        /// RatedVoltage 0 fits no band, so VoltageRange and both input voltage limits are 0 here.
        /// </summary>
        public override int RatedVoltage => 0;

        public override float TemperatureMax => 150f;

        public override float TemperatureMin => 40.0f;

        /// <summary>
        /// With divisor 1, a pressure passed to UpdateSpecial would only be rounded, not scaled,
        /// but the empty AddressMap makes that call throw before anything is queued.
        /// </summary>
        protected override int PressureDivisor => 1;

        /// <summary>
        /// Finalize, like Setup, always reports success.
        /// </summary>
        public override Task<bool> Finalize()
        {
            return Task.FromResult(true);
        }

        public override Task InitialseMonitor()
        {
            return Task.CompletedTask;
        }

        public override Task<float> ReadAmps()
        {
            // random.Next upper bound is exclusive, giving 0.0 to 9.9 in steps of 0.1.
            return Task.FromResult((float)random.Next(0, 100) / 10);
        }

        public override Task<float> ReadAverageFrequency()
        {
            return Task.FromResult((float)random.Next(0, 100) / 10);
        }

        public override Task<int> ReadCheckPointHours()
        {
            return Task.FromResult(500);
        }

        public override Task<int> ReadCompressorInitState()
        {
            return Task.FromResult(1);
        }

        public override async Task<bool> ReadCompressorRunningState()
        {
            // Simulates the delay of a round trip before reporting stopped.
            await Task.Delay(1000);
            return false;
        }

        /// <summary>
        /// Same 0.0 to 9.9 range as ReadAmps; all random readers draw from the one Random, so call
        /// order decides which value each receives.
        /// </summary>
        public override Task<float> ReadCurrentLoad()
        {
            return Task.FromResult((float)random.Next(0, 100) / 10);
        }

        public override Task<float> ReadCurrentPowerConsumption()
        {
            return Task.FromResult((float)random.Next(0, 100) / 10);
        }

        public override Task<float> ReadDcVoltage()
        {
            return Task.FromResult(200f);
        }

        public override Task<int> ReadErrorCode()
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Returns the empty list directly instead of awaiting the base version, which would give
        /// the same result because ReadErrorCode is always 0.
        /// </summary>
        public override Task<List<int>> ReadErrorCodes()
        {
            return Task.FromResult(new List<int>());
        }

        public override Task<int> ReadLastErrorHappenedHours()
        {
            return Task.FromResult(0);
        }

        public override Task<float> ReadMomentaryFrequency()
        {
            return Task.FromResult((float)random.Next(0, 100) / 10);
        }

        public override Task<float> ReadPressure()
        {
            // Whole values from 0 to 15, just under PressureMax 16.
            return Task.FromResult((float)random.Next(0, 16) / 1);
        }

        public override Task<float> ReadPressureSet()
        {
            return Task.FromResult(0f);
        }

        public override Task<float> ReadRatedPower()
        {
            return Task.FromResult(0f);
        }

        /// <summary>
        /// Agrees with RatedVoltage 0.
        /// </summary>
        public override Task<int> ReadRatedVoltage()
        {
            return Task.FromResult(0);
        }

        public override Task<int> ReadSerialNumber()
        {
            return Task.FromResult(190047);
        }

        public override Task<int> ReadTemperature()
        {
            // Values from 40 to 99, inside TemperatureMin to TemperatureMax.
            return Task.FromResult(random.Next(40, 100));
        }

        public override Task<int> ReadUptime()
        {
            return Task.FromResult(20);
        }

        /// <summary>
        /// The requested state is ignored; ReadCompressorRunningState keeps reporting false.
        /// </summary>
        public override Task SetCompressorRunningState(bool state = false)
        {
            return Task.CompletedTask;
        }

        public override Task<bool> Setup()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Discarded, so ReadCheckPointHours keeps returning 500.
        /// </summary>
        public override Task WriteCheckPointHours(int hours)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Discarded, so ReadPressureSet keeps returning 0.
        /// </summary>
        public override Task WritePressureSet(float pset)
        {
            return Task.CompletedTask;
        }
    }
}
