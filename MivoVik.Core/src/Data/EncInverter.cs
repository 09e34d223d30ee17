/*
 * Drives an ENC inverter over Modbus. Nearly every Read method reads holding registers at a fixed
 * address and returns a scaled value when the response has no error, or a default (0, or -1 for
 * serial numbers) when it does. Setup identifies the drive with an echo write and then a version
 * read. InitialseMonitor caches the rated power and voltage and picks the pressure divisor, so it
 * must run before pressure values are meaningful. Stopping drives the command register 0x10F
 * through a write-and-poll sequence, and ReadUptime counts timeouts that come close together to
 * detect a powered-off compressor.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using NLog;
using MivoVik.Core.Hal.Modbus;

namespace MivoVik.Core.Data
{
    /// <summary>
    /// State shared across calls: the rated values and pressure scaling set by InitialseMonitor,
    /// and the timeout counter used by ReadUptime.
    /// </summary>
    public class Enc608Inverter : Inverter
    {
        private int compressorVoltRange;
        /// <summary>
        /// Starts at 1, so until InitialseMonitor reads the gauge range, pressure reads and writes
        /// use raw register values.
        /// </summary>
        private int pressureDivisor = 1;
        private int pressureGageRange;
        private PressureUnit pressureUnit;
        private float ratedPower;
        private int ratedVoltage;
        private TemperatureUnit temperatureUnit;
        /// <summary>
        /// Holds DateTime.MinValue until the first timeout, so that first timeout always lands in
        /// ReadUptime's reset branch.
        /// </summary>
        private DateTime lastResponseTimeoutOnReadHours;
        private int responseTimeoutOnReadHoursCount;

        public Enc608Inverter(IModbusIoDevice iODevice) : base(iODevice)
        {
        }

        /// <summary>
        /// Builds a new dictionary on every get, so a caller that changes it does not affect later
        /// gets. The read and write methods in this class use literal addresses, not this map.
        /// </summary>
        public override Dictionary<string, ushort> AddressMap
        {
            get
            {
                return new Dictionary<string, ushort>
                {
                    {"SerialNumber", 0x1211},
                    {"AverageFrequency", 0x1107},
                    {"CurrentPowerConsumption", 0x1100},
                    {"LastErrorHappened", 0x1322},
                    {"ErrorCode", 0x1E03},
                    {"PresureSet", 0xC01},
                    {"CheckPoint", 0xC0D},
                };
            }
        }

        public override string BrandName => "ENC";

        /// <summary>
        /// Enc608SyncInverter overrides this with 0x23.
        /// </summary>
        public override byte ModbusSlaveAddress => 0x28;
        public override float PressureMax => 16.0f;

        public override float PressureMin => 0.0f;

        /// <summary>
        /// Returns the value cached by InitialseMonitor, which is 0 until that has run.
        /// </summary>
        public override float RatedPower => ratedPower;

        public override int RatedVoltage => ratedVoltage;

        public override float TemperatureMax => 150.0f;

        public override float TemperatureMin => 40.0f;

        protected override int PressureDivisor => pressureDivisor;

        public override async Task<bool> Setup()
        {
            int productModel = 0x00;
            int productModelSub = 0x00;
            // Writes 0x08BB to 0x1B00 and expects the device to echo it. The echoed value is
            // rebuilt from Data[4] as the high byte and Data[5] as the low byte. Only a readable
            // echo that differs returns false here. An error or short response falls through, but
            // the final test still requires NoError.
            var response = await WriteRegisterAsync(0x1B00, 0x08BB);
            if (response != null && response.Error == ModbusResponse.ErrorCode.NoError)
            {
                if (response.Data?.Length >= 6)
                {
                    var val = ((response.Data[4] & 0xFF) << 8) |
                              (response.Data[5] & 0xFF);
                    if (val != 0x08BB)
                    {
                        return false;
                    }
                }
            }
            // Reads two registers. If this read fails, model and sub stay 0 and cannot match any
            // accepted prefix.
            var versionResponse = await ReadHoldingRegistersAsync(0x1B02, 0x02);
            if (versionResponse.Error == ModbusResponse.ErrorCode.NoError)
            {
                productModel = versionResponse.ValueAt<int>(0);
                productModelSub = versionResponse.ValueAt<int>(1);
            }
            LogManager.GetCurrentClassLogger().Debug($"Version: {productModel:D5}, {productModelSub:D5}");
            // Finalize does nothing here and returns true, so awaiting it does not affect the
            // result.
            await Finalize();
            // Passes only when the model register, zero-padded to five digits, starts with "652"
            // and the sub register with "002" or "004", or the model starts with "655" and the sub
            // with "004". Example: 65204 gives "652". A failed version read leaves both at 0, so
            // "000" never matches. Each of the three needs the echo write to have succeeded.
            if (response.Error == ModbusResponse.ErrorCode.NoError &&
                ((productModel.ToString("D5").Substring(0, 3).Equals("652")
                 && productModelSub.ToString("D5").Substring(0, 3).Equals("002"))
                    || (productModel.ToString("D5").Substring(0, 3).Equals("652")
                        && productModelSub.ToString("D5").Substring(0, 3).Equals("004"))
                    || (productModel.ToString("D5").Substring(0, 3).Equals("655") &&
                        productModelSub.ToString("D5").Substring(0, 3).Equals("004"))))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public override async Task<bool> Finalize()
        {
            return true;
        }

        public override async Task InitialseMonitor()
        {
            //Fetch rated P and V
            ratedPower = await ReadRatedPower();
            ratedVoltage = await ReadRatedVoltage();
            // Register 0x41A holds the pressure gauge range, read as one register.
            var response = await ReadHoldingRegistersAsync(0x41A, 0x01);
            if (response.Error == ModbusResponse.ErrorCode.NoError)
            {
                pressureGageRange = response.ValueAt<int>(0);
                // Example: a range of 600 gives divisor 10, so a raw pressure of 75 reads as 7.5,
                // while a range of 1000 gives divisor 100. If the read fails, the divisor keeps
                // its previous value.
                pressureDivisor = pressureGageRange < 700 ? 10 : 100;
            }
        }

        /// <summary>
        /// Returns 0 without touching the device.
        /// </summary>
        public override async Task<float> ReadAmps()
        {
            return 0.0f;
        }

        public override async Task<float> ReadAverageFrequency()
        {
            float frequency = 0.0f;
            // Raw value is in hundredths, so 5000 becomes 50.00. This reads the same register as
            // ReadMomentaryFrequency.
            var response = await ReadHoldingRegistersAsync(0xC08, 0x01);
            if (response.Error == ModbusResponse.ErrorCode.NoError)
            {
                frequency = response.ValueAt<float>(0);
                frequency /= 100.0f;
            }
            return frequency;
        }

        public override async Task<int> ReadCheckPointHours()
        {
            int checkPoint = 0;
            // Same register that WriteCheckPointHours writes.
            var response = await ReadHoldingRegistersAsync(0x420, 0x01);
            if (response.Error == ModbusResponse.ErrorCode.NoError)
            {
                checkPoint = response.ValueAt<int>(0);
            }
            return checkPoint;
        }

        public override async Task<int> ReadCompressorInitState()
        {
            int initState = 0;
            // Writes 0 to the command register and then reads it back. The write's result is
            // ignored, so the return value is whatever the register holds after the write.
            // StopCompressorImpl also writes to this register.
            await WriteRegisterAsync(0x10F, 0);
            var response = await ReadHoldingRegistersAsync(0x10F, 0x01);
            if (response.Error == ModbusResponse.ErrorCode.NoError)
            {
                initState = response.ValueAt<int>(0);
            }
            return initState;
        }

        public override async Task<bool> ReadCompressorRunningState()
        {
            bool result = false;
            var response = await ReadHoldingRegistersAsync(0x3000, 0x01);
            if (response.Error == ModbusResponse.ErrorCode.NoError)
            {
                // Tests mask 0x08 in Data[4]. For example, Data[4] = 0x0C gives true and 0x04
                // gives false.
                result = ((response.Data[4] & 0x08) != 0);
            }
            return result;
        }

        public override async Task<float> ReadCurrentLoad()
        {
            float load = 0.0f;
            var response = await ReadHoldingRegistersAsync(0x7004, 0x01);
            if (response.Error == ModbusResponse.ErrorCode.NoError)
            {
                load = response.ValueAt<float>(0);
                // Raw value is in thousandths, so 750 becomes 0.75.
                load /= 1000.0f;
            }
            return load;
        }

        public override async Task<float> ReadCurrentPowerConsumption()
        {
            float outPower = 0.0f;
            var response = await ReadHoldingRegistersAsync(0xC0A, 0x01);
            if (response.Error == ModbusResponse.ErrorCode.NoError)
            {
                outPower = response.ValueAt<float>(0);
                // Raw value is in tenths, so 152 becomes 15.2.
                outPower /= 10.0f;
            }
            return outPower;
        }

        public override async Task<float> ReadDcVoltage()
        {
            float dcVol = 0.0f;
            var response = await ReadHoldingRegistersAsync(0x7002, 0x01);
            if (response.Error == ModbusResponse.ErrorCode.NoError)
            {
                // Raw value is in tenths, so 5400 becomes 540.0.
                dcVol = response.ValueAt<float>(0) / 10.0f;
            }
            return dcVol;
        }

        public override async Task<int> ReadErrorCode()
        {
            int errorCode = 0;
            // Returns the raw register, so a failed read and a register holding 0 both give 0.
            var response = await ReadHoldingRegistersAsync(0x8000, 0x01);
            if (response.Error == ModbusResponse.ErrorCode.NoError)
            {
                errorCode = response.ValueAt<int>(0);
            }
            return errorCode;
        }

        public override async Task<int> ReadLastErrorHappenedHours()
        {
            int lastError = 0;
            var response = await ReadHoldingRegistersAsync(0x429, 1);
            if (response.Error == ModbusResponse.ErrorCode.NoError)
            {
                lastError = response.ValueAt<int>(0);
            }
            return lastError;
        }

        public override async Task<float> ReadMomentaryFrequency()
        {
            float frequency = 0.0f;
            var response = await ReadHoldingRegistersAsync(0xC08, 0x01);
            if (response.Error == ModbusResponse.ErrorCode.NoError)
            {
                frequency = response.ValueAt<float>(0);
                frequency /= 100.0f;
            }
            return frequency;
        }

        public override async Task<float> ReadPressure()
        {
            float pressure = 0.0f;
            var response = await ReadHoldingRegistersAsync(0x702E, 0x01);
            if (response.Error == ModbusResponse.ErrorCode.NoError)
            {
                // Example: raw 85 with divisor 10 gives 8.5. Before InitialseMonitor has run, the
                // divisor is 1 and this returns 85.
                pressure = response.ValueAt<float>(0) / pressureDivisor;
            }
            return pressure;
        }

        public override async Task<float> ReadPressureSet()
        {
            float pset = 0.0f;
            var response = await ReadHoldingRegistersAsync(0x41D, 0x01);
            if (response.Error == ModbusResponse.ErrorCode.NoError)
            {
                pset = response.ValueAt<float>(0);
                // Uses the same divisor as WritePressureSet, so a value read and written back
                // round-trips, apart from rounding.
                pset /= pressureDivisor;
            }
            return pset;
        }

        public override async Task<float> ReadRatedPower()
        {
            // This local shadows the field. InitialseMonitor is what stores the result in the
            // field.
            float ratedPower = 0.0f;
            var response = await ReadHoldingRegistersAsync(0xF01, 0x01);
            if (response.Error == ModbusResponse.ErrorCode.NoError)
            {
                ratedPower = response.ValueAt<float>(0);
                // Raw value is in tenths, so 75 becomes 7.5.
                ratedPower /= 10.0f;
                LogManager.GetCurrentClassLogger().Debug($"RatedPower: {ratedPower}");
            }
            return ratedPower;
        }

        public override async Task<int> ReadRatedVoltage()
        {
            int ratedVoltage = 0;
            var response = await ReadHoldingRegistersAsync(0xF02, 0x01);
            if (response.Error == ModbusResponse.ErrorCode.NoError)
            {
                ratedVoltage = response.ValueAt<int>(0);
                LogManager.GetCurrentClassLogger().Debug($"RatedVoltage: {ratedVoltage}");
            }
            return ratedVoltage;
        }

        public override async Task<int> ReadSerialNumber()
        {
            int serialNumber = -1;
            // Reads three registers but combines only the first two. For example, 12 and 345 give
            // 12 * 1000 + 345 = 12345. A failed read returns -1.
            var response = await ReadHoldingRegistersAsync(0x426, 0x03);
            if (response.Error == ModbusResponse.ErrorCode.NoError)
            {
                serialNumber = response.ValueAt<int>(0) * 1000 + response.ValueAt<int>(1);
            }
            return serialNumber;
        }

        public override async Task<int> ReadTemperature()
        {
            int temp = 0;
            var response = await ReadHoldingRegistersAsync(0x702F, 0x01);
            if (response.Error == ModbusResponse.ErrorCode.NoError)
            {
                // Raw integer with no scaling applied.
                temp = response.ValueAt<int>(0);
            }
            return temp;
        }

        public override async Task<int> ReadUptime()
        {
            int hours = 0;
            var response = await ReadHoldingRegistersAsync(0x7030, 0x01);
            if (response.Error == ModbusResponse.ErrorCode.NoError)
            {
                hours = response.ValueAt<int>(0);
            }
            else
            {
                // Only timeouts affect the counter, and a successful read leaves both the counter
                // and the timestamp unchanged.
                if (response.Error == ModbusResponse.ErrorCode.ResponseTimeout)
                {
                    // A timeout within 15 s of the previous one adds to the count, while a longer
                    // gap restarts it at 0. The first timeout starts a run at 0. Ten more, each
                    // within 15 s of the one before, raise the count to 10, and the count is
                    // cleared just before the throw.
                    if ((DateTime.Now - lastResponseTimeoutOnReadHours).TotalSeconds < 15)
                    {
                        responseTimeoutOnReadHoursCount++;
                        lastResponseTimeoutOnReadHours = DateTime.Now;
                        if (responseTimeoutOnReadHoursCount >= 10)
                        {
                            responseTimeoutOnReadHoursCount = 0;
                            throw new Exceptions.CompressorPowerOffException();
                        }
                    }
                    else
                    {
                        responseTimeoutOnReadHoursCount = 0;
                        lastResponseTimeoutOnReadHours = DateTime.Now;
                    }
                }
            }
            return hours;
        }

        public override async Task SetCompressorRunningState(bool state = false)
        {
            // Only false acts, and true is accepted but ignored. The default parameter makes a
            // bare call a stop.
            if (!state)
            {
                await StopCompressorImpl();
            }
        }

        public override async Task WriteCheckPointHours(int hours)
        {
            // Convert.ToUInt16(int) throws OverflowException for hours below 0 or above 65535.
            await WriteRegisterAsync(0x420, System.Convert.ToUInt16(hours));
        }

        public override async Task WritePressureSet(float pset)
        {
            // Scaled by the same divisor as ReadPressureSet. Convert.ToUInt16 rounds to the nearest
            // integer, with halves going to even. It throws OverflowException for values below 0 or
            // above 65535 after scaling.
            await WriteRegisterAsync(0x41D, System.Convert.ToUInt16(pset * pressureDivisor));
        }

        /// <summary>
        /// Runs in two phases. First it writes 2 to 0x10F and reads it back until the register
        /// reads 0, up to 20 times. Then it writes 6 to 0x1E00, and finally writes 0 to 0x10F until
        /// the echo is 0.
        /// </summary>
        private async Task StopCompressorImpl()
        {
            short result = -1;
            int timeout = 20;

            LogManager.GetCurrentClassLogger().Debug($"Performing {BrandName} stop...");
            // The post-decrement leaves timeout at -1 only when all 20 tries run out. A success on
            // the last try leaves it at 0 because the short-circuit skips the decrement.
            while (result != 0 && timeout-- > 0)
            {
                await WriteRegisterAsync(0x10F, 2);
                var response = await ReadHoldingRegistersAsync(0x10F, 0x01);
                if (response.Error == ModbusResponse.ErrorCode.NoError)
                {
                    result = response.ValueAt<short>(0);
                }
            }
            // Returns early when phase one ran out without reading 0, and also when the 0x1E00
            // write fails just below. Either early return leaves StopTriggered unchanged.
            if (result != 0 && timeout < 0) { return; }
            var response2 = await WriteRegisterAsync(0x1E00, 0x06);
            if (response2.Error != ModbusResponse.ErrorCode.NoError) { return; }
            result = -1;
            timeout = 20;
            // Repeats writing 0 to 0x10F, up to 20 times, until the echoed value (bytes 4 and 5 of
            // the echo, as in Setup) is 0.
            while (result != 0 && timeout-- > 0)
            {
                var response = await WriteRegisterAsync(0x10F, 0);
                if (response.Error == ModbusResponse.ErrorCode.NoError)
                {
                    // Casting to short makes an echo with the high bit set negative. Any nonzero
                    // value keeps the loop going.
                    result = (short)(response.Data[4] << 8 | response.Data[5]);
                }
            }
            // Reached even if the second loop ran out without a 0 echo.
            StopTriggered = false;
        }
    }

    /// <summary>
    /// The ENC drive as the Sync and Async variants build on it.
    /// </summary>
    public class EncInverter : Enc608Inverter
    {
        /// <summary>
        /// Passes the device to Enc608Inverter and adds no behaviour of its own.
        /// </summary>
        public EncInverter(IModbusIoDevice iODevice) : base(iODevice)
        {
        }
    }

    /// <summary>
    /// Keeps every Enc608Inverter read and stop path, but changes the slave address, the
    /// identification handshake and the serial number registers.
    /// </summary>
    public class Enc608SyncInverter : EncInverter
    {
        public override byte ModbusSlaveAddress => 0x23;

        public Enc608SyncInverter(IModbusIoDevice iODevice) : base(iODevice)
        {
        }

        public override async Task<bool> Setup()
        {
            // Uses a different echo value, 0x0D12, and returns the echo result directly without
            // reading the version registers. A null response, an error response or data shorter
            // than 6 bytes all return false.
            var response = await WriteRegisterAsync(0x1B00, 0x0D12);
            if (response != null && response.Error == ModbusResponse.ErrorCode.NoError)
            {
                if (response.Data?.Length >= 6)
                {
                    var val = ((response.Data[4] & 0xFF) << 8) |
                              (response.Data[5] & 0xFF);
                    return (val == 0x0d12);
                }
            }
            return false;
        }

        public override async Task<int> ReadSerialNumber()
        {
            int serialNumber = -1;
            // Reads two registers at 0x1211 instead of three at 0x426, and combines them the same
            // way as the base class: for example, 7 and 21 give 7021.
            var response = await ReadHoldingRegistersAsync(0x1211, 0x02);
            if (response.Error == ModbusResponse.ErrorCode.NoError)
            {
                serialNumber = response.ValueAt<int>(0) * 1000 + response.ValueAt<int>(1);
            }
            return serialNumber;
        }
    }
}
