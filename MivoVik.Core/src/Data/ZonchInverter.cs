/*
 * Talks to an inverter at Modbus slave 0x14. Most readings come from a cache keyed by name, which
 * RefreshRegisters fills from three register reads, and each cached value is handed out once.
 * GetValue returns a buffered value and clears it, so the next request for that key triggers a new
 * refresh of every key. The pressure set point, serial number and check-point hours are read
 * directly from their own registers. Rated values are fixed at 0, InitialseMonitor does nothing,
 * and stopping is a single write.
 */
using System;
using System.Collections.Generic;
using MivoVik.Core.Hal.Modbus;
using System.Threading.Tasks;
using NLog;

namespace MivoVik.Core.Data
{
    public class ZonchInverter : Inverter
    {
        public ZonchInverter(IModbusIoDevice iODevice) : base(iODevice)
        {
            // Must exist before any read, because GetValue and RefreshRegisters index it directly.
            registerBuffer = new Dictionary<string, ushort?>();
        }

        const string KeyAverageFrequency = "AverageFrequency";
        const string KeyCompressorStatus = "CompressorStatus";
        const string KeyCurrentLoad = "CurrentLoad";
        const string KeyCurrentPowerConsumption = "CurrentPowerConsumption";
        const string KeyDcVoltage = "DcVoltage";
        const string KeyErrorCode = "ErrorCode";
        const string KeyLastErrorHappened = "LastErrorHappened";
        const string KeyPressure = "Pressure";
        const string KeyTemperature = "Temperature";
        const string KeyUpTime = "UpTime";

        /// <summary>
        /// A null or missing entry means the value has been consumed or never loaded; either one
        /// makes GetValue refresh.
        /// </summary>
        Dictionary<string, ushort?> registerBuffer;

        #region Properties

        public override string BrandName => "Zonch";
        public override byte ModbusSlaveAddress => 0x14;
        public override float PressureMax => 16;
        public override float PressureMin => 0;
        /// <summary>
        /// Fixed at 0; ReadRatedPower and ReadRatedVoltage return these constants without touching
        /// the device.
        /// </summary>
        public override float RatedPower => 0;
        public override int RatedVoltage => 0;
        public override float TemperatureMax => 150;
        public override float TemperatureMin => 40;
        public override int VoltageRange => 0;

        /// <summary>
        /// The pressure methods in this class scale by a literal 100 rather than by this value.
        /// </summary>
        protected override int PressureDivisor => 1;

        #endregion


        #region Methods

        #region Public

        public override async Task<bool> Setup()
        {
            // Setup only checks that register 0x0000 can be read; it writes nothing.
            var response = await ReadHoldingRegistersAsync(0x0000, 1);
            return response.Error == ModbusResponse.ErrorCode.NoError;
        }

        public override async Task<bool> Finalize()
        {
            return true;
        }

        public override async Task InitialseMonitor()
        {
        }

        public override async Task<float> ReadAverageFrequency()
        {
            // Hundredths: a raw 5000 gives 50.0.
            return await GetValue(KeyAverageFrequency, value => Convert.ToSingle(value) / 100);
        }

        public override async Task<float> ReadCurrentLoad()
        {
            // Returned unscaled. The same key feeds ReadAmps, so calling both triggers a second
            // refresh.
            return await GetValue(KeyCurrentLoad, s => Convert.ToSingle(s));
        }

        public override async Task<bool> ReadCompressorRunningState()
        {
            // Only states 1 and 2 count as running.
            return await GetValue(KeyCompressorStatus, v => v == 1 || v == 2);

        }

        public override async Task<float> ReadCurrentPowerConsumption()
        {
            return await GetValue(KeyCurrentPowerConsumption, value => Convert.ToSingle(value)/10);
        }

        public override async Task<float> ReadDcVoltage()
        {
            // Already divided by 10 in RefreshRegisters, so no further scaling here.
            return await GetValue(KeyDcVoltage, value => Convert.ToSingle(value));
        }

        public override async Task<int> ReadErrorCode()
        {
            // A code mapped from the status registers in RefreshRegisters, not a raw register
            // value.
            return await GetValue(KeyErrorCode, s => Convert.ToInt32(s));
        }

        public override async Task<int> ReadLastErrorHappenedHours()
        {
            return await GetValue(KeyLastErrorHappened, s => Convert.ToInt32(s));
        }

        public override async Task<float> ReadMomentaryFrequency()
        {
            // Reads the same buffered register as ReadAverageFrequency. Because each read clears
            // the entry, calling both triggers a second refresh.
            return await GetValue(KeyAverageFrequency, value => Convert.ToSingle(value) / 100);
        }

        public override async Task<float> ReadPressure()
        {
            // Hundredths: 750 gives 7.5.
            return await GetValue(KeyPressure, value => Convert.ToSingle(value) / 100);
        }

        public override async Task<float> ReadPressureSet()
        {
            float pset = 0;
            var response = await ReadHoldingRegistersAsync(0x01F4, 1);
            if (response.Error == ModbusResponse.ErrorCode.NoError)
            {
                pset = response.ValueAt<float>(0);
                // Hundredths, matching WritePressureSet: 750 gives 7.5.
                pset /= 100;
            }
            return pset;
        }

        public override async Task<int> ReadSerialNumber()
        {
            int serialNumber = -1;
            var response = await ReadHoldingRegistersAsync(0x0197, 2);
            if (response.Error == ModbusResponse.ErrorCode.NoError)
            {
                // The two values are combined only when the reply holds at least 7 bytes;
                // otherwise the result stays −1.
                if(response.Data.Length >= 7)
                {
                    serialNumber = (response.ValueAt<int>(0) * 1000) + response.ValueAt<int>(1);
                }
            }
            return serialNumber;
        }

        public override async Task<int> ReadTemperature()
        {
            // Integer division drops the fraction: a raw 253 gives 25.
            return await GetValue(KeyTemperature, value => Convert.ToInt32(value) / 10);
        }

        public override async Task<int> ReadUptime()
        {
            return await GetValue(KeyUpTime, s => Convert.ToInt32(s));
        }

        public override async Task SetCompressorRunningState(bool state = false)
        {
            if (!state)
            {
                await StopCompressorImplAsync();
            }
        }

        public override async Task WriteCheckPointHours(int hours)
        {
            await WriteRegisterAsync(0x0207, Convert.ToUInt16(hours));
        }

        public override async Task WritePressureSet(float pset)
        {
            // 7.5 is written as 750. Convert.ToUInt16 throws OverflowException for a negative
            // value or one above 65535.
            var response = await WriteRegisterAsync(0x01F4, Convert.ToUInt16(pset * 100));
            if(response.Error != ModbusResponse.ErrorCode.NoError)
            {
                // A failed write is only logged; the caller gets no signal.
                LogManager.GetCurrentClassLogger().Error(response.Error);
            }
        }

        #region inverter implementation
        #region V4.0
        public override async Task<int> ReadCheckPointHours()
        {
            int checkPoint = 0;
            var response = await ReadHoldingRegistersAsync(0x0207, 1);
            if (response.Error == ModbusResponse.ErrorCode.NoError)
            {
                checkPoint = response.ValueAt<int>(0);
            }
            return checkPoint;
        }
        public override async Task<float> ReadAmps()
        {
            // Same buffered entry as ReadCurrentLoad, returned unscaled.
            return await GetValue(KeyCurrentLoad, value => Convert.ToSingle(value));
        }

        /// <summary>
        /// Empty: this class addresses registers directly and never uses the map.
        /// </summary>
        public override Dictionary<string, ushort> AddressMap => new Dictionary<string, ushort>();

        public override async Task<float> ReadRatedPower()
        {
            return RatedPower;
        }

        public override async Task<int> ReadRatedVoltage()
        {
            return RatedVoltage;
        }

        /// <summary>
        /// This brand has no init state register.
        /// </summary>
        public override async Task<int> ReadCompressorInitState()
        {
            return 0;
        }
        #endregion
        #endregion

        #endregion

        #region Private

        Func<ushort, float> UshortToFloat = new Func<ushort, float>(s => Convert.ToSingle(s));
        Func<ushort, int> UshortToInt = new Func<ushort, int>(s => Convert.ToInt32(s));

        /// <summary>
        /// Refreshes only when this key has no buffered value. A refresh overwrites every key it
        /// reads, including values that have not been consumed yet.
        /// </summary>
        private async Task<T> GetValue<T>(string key, Func<ushort, T> calculator)
        {
            ushort val;
            if (registerBuffer.ContainsKey(key) == false || registerBuffer[key] == null)
            {
                await RefreshRegisters();
            }
            // If the refresh did not load this key, the indexer throws KeyNotFoundException for a
            // missing key, and .Value throws InvalidOperationException for a null one.
            val = registerBuffer[key].Value;
            // Clearing the entry makes the next request for this key fetch fresh data.
            registerBuffer[key] = null;

            return calculator(val);
        }

        private async Task RefreshRegisters()
        {
            // Reads 20 registers from address 0. Each block below fills its keys only when its own
            // read succeeds, so one failed block leaves its keys as they were.
            var response = await ReadHoldingRegistersAsync(0x0000, 20);
            if (response.Error == ModbusResponse.ErrorCode.NoError)
            {
                registerBuffer[KeyAverageFrequency] = response.ValueAt<ushort>(2);
                registerBuffer[KeyCurrentLoad] = response.ValueAt<ushort>(3);
                // Stored already divided by 10 with integer division: 3105 is stored as 310.
                registerBuffer[KeyDcVoltage] = (ushort)(response.ValueAt<ushort>(5) / 10);
                registerBuffer[KeyPressure] = response.ValueAt<ushort>(7);
                registerBuffer[KeyTemperature] = response.ValueAt<ushort>(13);
            }

            response = await ReadHoldingRegistersAsync(0x0014, 9);
            if (response.Error == ModbusResponse.ErrorCode.NoError)
            {
                registerBuffer[KeyCurrentPowerConsumption] = response.ValueAt<ushort>(0);
                registerBuffer[KeyUpTime] = response.ValueAt<ushort>(2);
                registerBuffer[KeyLastErrorHappened] = response.ValueAt<ushort>(4);
                registerBuffer[KeyCompressorStatus] = response.ValueAt<ushort>(8);
                var additionalStatus = response.ValueAt<ushort>(7);

                // Status value 80 maps to error code 49, 81 maps to 27, and anything else clears
                // the code to 0.
                if(additionalStatus == 80)
                {
                    registerBuffer[KeyErrorCode] = 49;
                }
                else if(additionalStatus == 81)
                {
                    registerBuffer[KeyErrorCode] = 27;
                }
                else
                {
                    registerBuffer[KeyErrorCode] = 0;
                }
            }

            response = await ReadHoldingRegistersAsync(0x000E, 1);
            if(response.Error == ModbusResponse.ErrorCode.NoError)
            {
                var status = response.ValueAt<ushort>(0);
                // These bits override the code set above and are tested in order, so 0x02 wins
                // over 0x04 and 0x04 wins over 0x08. If none is set, the earlier code stays.
                if((status & 0x02) > 0)
                {
                    registerBuffer[KeyErrorCode] = 28;
                }
                else if((status & 0x04) > 0)
                {
                    registerBuffer[KeyErrorCode] = 29;
                }
                else if ((status & 0x08) > 0)
                {
                    registerBuffer[KeyErrorCode] = 18;
                }
            }
        }

        private async Task StopCompressorImplAsync()
        {
            // Writes 1 to 0x2000 once; the reply is ignored and StopTriggered is not touched.
            await WriteRegisterAsync(0x2000, 1);
        }

        #endregion
        #endregion

    }
}
