/*
 * Talks to an inverter at Modbus slave 0x0A by reading and writing single holding registers. Each
 * read scales the raw register into a number and returns 0 (−1 for the serial number) when the
 * reply reports an error. InitialseMonitor caches rated power, voltage and frequency in fields,
 * and ReadCurrentLoad divides by that cached frequency, so InitialseMonitor should run first.
 * ReadUptime counts response timeouts across calls in two fields and turns a quick run of them
 * into CompressorPowerOffException. Stopping is a three-step write sequence, and Setup and
 * Finalize each write one value to the same register.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivoVik.Core.Exceptions;
using MivoVik.Core.Hal.Modbus;

namespace MivoVik.Core.Data
{
    public class PowtranInverter : Inverter
    {
        /// <summary>
        /// Filled by InitialseMonitor and exposed through RatedPower and RatedVoltage; both stay 0
        /// until then.
        /// </summary>
        private float ratedPower;
        private int ratedVoltage;
        /// <summary>
        /// Raw, unscaled value of register 0xF015, used as the divisor in ReadCurrentLoad; a failed
        /// read in InitialseMonitor leaves the previous value in place.
        /// </summary>
        private float ratedFreq;

        public PowtranInverter(IModbusIoDevice iODevice) : base(iODevice)
        {
        }

        public override byte ModbusSlaveAddress => 0x0A;

        /// <summary>
        /// Each access builds a new dictionary, so changes made to the returned map are lost. Keys
        /// must be spelled exactly as here, including "PresureSet". WriteCheckPointHours and
        /// WritePressureSet use literal addresses equal to the CheckPoint and PresureSet entries,
        /// so moving a register means changing both places.
        /// </summary>
        public override Dictionary<string, ushort> AddressMap => new Dictionary<string, ushort>()
        {
            ["SerialNumber"] = 0xFC00,
            ["AverageFrequency"] = 0x7021,
            ["CurrentPowerConsumption"] = 0x7005,
            ["LastErrorHappened"] = 0xC10A,
            ["ErrorCode"] = 0x8000,
            ["PresureSet"] = 0xFC10,
            ["CheckPoint"] = 0xFC0C,
        };

        public override float PressureMax => 16;
        public override float PressureMin => 0;
        public override float TemperatureMax => 150;
        public override float TemperatureMin => 40;
        public override float RatedPower => ratedPower;
        public override int RatedVoltage => ratedVoltage;
        public override string BrandName => "Powtran";
        /// <summary>
        /// ReadPressureSet divides by this, while ReadPressure and WritePressureSet use a literal
        /// 10, so they agree only while this stays 10.
        /// </summary>
        protected override int PressureDivisor => 10;

        public override async Task InitialseMonitor()
        {
            // Goes through the virtual read methods, so a subclass override changes what is
            // cached; those methods return 0 on a failed read.
            ratedPower = await ReadRatedPower();
            ratedVoltage = await ReadRatedVoltage();

            var freqResp = await ReadHoldingRegistersAsync(0xF015, 1);
            if(freqResp.Error == ModbusResponse.ErrorCode.NoError)
            {
                ratedFreq = freqResp.ValueAt<float>(0);
            }
        }

        public override async Task<bool> Setup()
        {
            // Success means only that the write got an error-free reply. Finalize writes 4 to the
            // same register 0x8100.
            var response = await WriteRegisterAsync(0x8100, 8);
            return response.Error == ModbusResponse.ErrorCode.NoError;
        }

        public override async Task<bool> Finalize()
        {
            var response = await WriteRegisterAsync(0x8100, 4);
            return response.Error == ModbusResponse.ErrorCode.NoError;
        }

        public override async Task<float> ReadAverageFrequency()
        {
            var freq = 0f;
            var response = await ReadHoldingRegistersAsync(AddressMap["AverageFrequency"], 1);
            if(response.Error == ModbusResponse.ErrorCode.NoError)
            {
                freq = response.ValueAt<float>(0);
                // The raw value is in hundredths: a reading of 5000 gives 50.0.
                freq /= 100;
            }
            return freq;
        }

        public override async Task<int> ReadCheckPointHours()
        {
            int checkPoint = 0;
            var response = await ReadHoldingRegistersAsync(AddressMap["CheckPoint"], 1);
            if (response.Error == ModbusResponse.ErrorCode.NoError)
            {
                checkPoint = response.ValueAt<int>(0);
            }
            return checkPoint;
        }

        public override async Task WriteCheckPointHours(int hours)
        {
            // Same register as AddressMap["CheckPoint"]. Convert.ToUInt16 throws OverflowException
            // for negative hours or hours above 65535, and the reply is not checked.
            await WriteRegisterAsync(0xFC0C, Convert.ToUInt16(hours));
        }

        public override async Task<int> ReadCompressorInitState()
        {
            int initState = 0;
            var response = await ReadHoldingRegistersAsync(0xF011, 1);
            if(response.Error == ModbusResponse.ErrorCode.NoError)
            {
                // Builds the value big-endian from bytes 3 and 4 of the raw reply instead of using
                // ValueAt; bytes 0x01 and 0x2C give 300.
                initState = ((response.Data[3] & 0xFF) << 8) | (response.Data[4] & 0xFF);
            }
            return initState;
        }

        public override async Task<bool> ReadCompressorRunningState()
        {
            bool running = false;
            var response = await ReadHoldingRegistersAsync(0x3000, 1);
            if(response.Error == ModbusResponse.ErrorCode.NoError)
            {
                var state = response.ValueAt<ushort>(0);
                // Only states 1 and 2 count as running; any other state, or a failed read, gives
                // false.
                running = state == 1 || state == 2;
            }
            return running;
        }

        public override async Task<float> ReadCurrentLoad()
        {
            float load = 0;
            var response = await ReadHoldingRegistersAsync(0x1001, 1);
            if(response.Error == ModbusResponse.ErrorCode.NoError)
            {
                load = response.ValueAt<float>(0);
                // Reads the same register as ReadMomentaryFrequency but divides by the cached raw
                // rated frequency instead of 100. A reading of 2500 with a rated value of 5000
                // gives 0.5. ratedFreq is 0 until InitialseMonitor has filled it.
                load /= ratedFreq;
            }
            return load;
        }

        public override async Task<float> ReadCurrentPowerConsumption()
        {
            var outPower = 0f;
            var response = await ReadHoldingRegistersAsync(AddressMap["CurrentPowerConsumption"], 1);
            if(response.Error == ModbusResponse.ErrorCode.NoError)
            {
                outPower = response.ValueAt<float>(0);
                // Tenths: a raw 75 gives 7.5.
                outPower /= 10;
            }
            return outPower;
        }

        public override async Task<float> ReadDcVoltage()
        {
            float dcVol = 0;
            var response = await ReadHoldingRegistersAsync(0x1002, 1);
            if(response.Error == ModbusResponse.ErrorCode.NoError)
            {
                dcVol = response.ValueAt<float>(0);
                // Tenths: a raw 5400 gives 540.0.
                dcVol /= 10;
            }
            return dcVol;
        }

        public override async Task<int> ReadErrorCode()
        {
            int errorCode = 0;
            var response = await ReadHoldingRegistersAsync(AddressMap["ErrorCode"], 1);
            if(response.Error == ModbusResponse.ErrorCode.NoError)
            {
                errorCode = response.ValueAt<int>(0);
            }
            return errorCode;
        }

        public override async Task<int> ReadLastErrorHappenedHours()
        {
            int lastError = 0;
            var response = await ReadHoldingRegistersAsync(AddressMap["LastErrorHappened"], 1);
            if(response.Error == ModbusResponse.ErrorCode.NoError)
            {
                lastError = response.ValueAt<int>(0);
            }
            return lastError;
        }

        public override async Task<float> ReadMomentaryFrequency()
        {
            var freq = 0f;
            var response = await ReadHoldingRegistersAsync(0x1001, 1);
            if (response.Error == ModbusResponse.ErrorCode.NoError)
            {
                freq = response.ValueAt<float>(0);
                freq /= 100;
            }
            return freq;
        }

        public override async Task<float> ReadPressure()
        {
            var pressure = 0f;
            var response = await ReadHoldingRegistersAsync(0x7028, 1);
            if(response.Error == ModbusResponse.ErrorCode.NoError)
            {
                pressure = response.ValueAt<float>(0);
                // Tenths, e.g. 75 gives 7.5.
                pressure /= 10;
            }
            return pressure;
        }

        public override async Task<float> ReadPressureSet()
        {
            var pset = 0f;
            var response = await ReadHoldingRegistersAsync(AddressMap["PresureSet"], 1);
            if(response.Error == ModbusResponse.ErrorCode.NoError)
            {
                pset = response.ValueAt<float>(0);
                pset /= PressureDivisor;
            }
            return pset;
        }

        public override async Task WritePressureSet(float pset)
        {
            // Inverse of ReadPressureSet: 7.5 is written as 75. Convert.ToUInt16 rounds to the
            // nearest value (ties to even) and throws OverflowException below 0 or above 65535.
            await WriteRegisterAsync(0xFC10, Convert.ToUInt16(pset * 10));
        }

        public override async Task<float> ReadRatedPower()
        {
            float ratedPower = 0;
            var response = await ReadHoldingRegistersAsync(0xB001, 1);
            if (response.Error == ModbusResponse.ErrorCode.NoError)
            {
                ratedPower = response.ValueAt<float>(0);
                // Tenths, like the other power value.
                ratedPower /= 10;
            }
            return ratedPower;
        }

        public override async Task<int> ReadRatedVoltage()
        {
            var ratedVoltage = 0;
            var response = await ReadHoldingRegistersAsync(0xB002, 1);
            if (response.Error == ModbusResponse.ErrorCode.NoError)
            {
                ratedVoltage = response.ValueAt<int>(0);
            }
            return ratedVoltage;
        }

        public override async Task<int> ReadSerialNumber()
        {
            // Stays −1 when the read fails, unlike the other reads, which fall back to 0.
            int serialNumber = -1;
            var response = await ReadHoldingRegistersAsync(AddressMap["SerialNumber"], 2);
            if(response.Error == ModbusResponse.ErrorCode.NoError)
            {
                // Combines the two registers as first × 1000 + second: 12 and 345 give 12345. The
                // two parts stay apart only while the second register is below 1000.
                serialNumber = (response.ValueAt<int>(0) * 1000) + response.ValueAt<int>(1);
            }
            return serialNumber;
        }

        public override async Task<int> ReadTemperature()
        {
            var temp = 0;
            var response = await ReadHoldingRegistersAsync(0x7029, 1);
            if(response.Error == ModbusResponse.ErrorCode.NoError)
            {
                // Used as read, with no scaling.
                temp = response.ValueAt<int>(0);
            }
            return temp;
        }

        public override async Task<int> ReadUptime()
        {
            int hours = 0;
            var response = await ReadHoldingRegistersAsync(0xF607, 1);
            if(response.Error == ModbusResponse.ErrorCode.NoError)
            {
                hours = response.ValueAt<int>(0);
            }

            else if (response.Error == ModbusResponse.ErrorCode.ResponseTimeout)
            {
                // A timeout within 15 seconds of the previous one counts toward the limit. A
                // timeout after a longer gap only restarts the window with the count at 0; this
                // includes the very first one, because the timestamp starts at DateTime.MinValue.
                // So the 11th timeout in a row, each less than 15 seconds after the one before,
                // throws.
                if ((DateTime.Now - lastResponseTimeoutOnReadHours).TotalSeconds < 15)
                {
                    ++responseTimeoutOnReadHoursCount;
                    lastResponseTimeoutOnReadHours = DateTime.Now;

                    if (responseTimeoutOnReadHoursCount >= 10)
                    {
                        // Reset before throwing so that the next run of timeouts counts from zero.
                        responseTimeoutOnReadHoursCount = 0;
                        throw new CompressorPowerOffException();
                    }
                }
                else
                {
                    responseTimeoutOnReadHoursCount = 0;
                    lastResponseTimeoutOnReadHours = DateTime.Now;
                }
            }

            // Failed reads that don't throw return 0.
            return hours;
        }

        /// <summary>
        /// Instance state kept across calls and used only by ReadUptime's timeout counting.
        /// </summary>
        DateTime lastResponseTimeoutOnReadHours;
        int responseTimeoutOnReadHoursCount;

        public override async Task SetCompressorRunningState(bool state = false)
        {
            // Only a false argument acts; passing true does nothing.
            if (!state)
            {
                await StopCompressorImpl();
            }
        }

        private async Task StopCompressorImpl()
        {
            short result = -1; // Set significant value here
            int timeout = 20;
            // Writes 4 to 0xF00B up to 20 times until the 16-bit value taken big-endian from reply
            // bytes 4 and 5 is 0. A failed write keeps the previous result, so errors just use up
            // attempts.
            while (result != 0 && timeout-- > 0)
            {
                var resp = await WriteRegisterAsync(0xF00B, 4);
                result = (resp.Error == ModbusResponse.ErrorCode.NoError) ? (short)(resp.Data[4] << 8 | resp.Data[5]) : result;
            }

            // timeout reaches −1 only when all 20 attempts pass without a 0 result. The sequence
            // then stops and StopTriggered keeps its value.
            if (result != 0 && timeout < 0)
            {
                return;
            }

            var response = await WriteRegisterAsync(0x2000, 5);
            // If writing 5 to 0x2000 fails, the method returns here and StopTriggered again keeps
            // its value.
            if (response.Error != ModbusResponse.ErrorCode.NoError)
                return;

            result = -1; // Set significant value here
            timeout = 20;
            // Same retry pattern with the value 0. Its outcome is not checked before StopTriggered
            // is cleared.
            while (result != 0 && timeout-- > 0)
            {
                var resp = await WriteRegisterAsync(0xF00B, 0);
                result = (resp.Error == ModbusResponse.ErrorCode.NoError) ? (short)(resp.Data[4] << 8 | resp.Data[5]) : result;
            }

            // Reached whenever the 0x2000 write succeeded, whatever the second loop ended with.
            StopTriggered = false;
        }

        public override async Task<float> ReadAmps()
        {
            float amps = 0;
            var response = await ReadHoldingRegistersAsync(0x1004, 1);
            if(response.Error == ModbusResponse.ErrorCode.NoError)
            {
                // Raw register value with no scaling.
                amps = response.ValueAt<float>(0);
            }
            return amps;
        }
    }
}
