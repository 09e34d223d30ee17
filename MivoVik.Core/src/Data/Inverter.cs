/*
 * Abstract base for a Modbus compressor drive: it builds a ModbusSlave from the given device and
 * the subclass's slave address, derives a voltage band and input-voltage limits from RatedVoltage,
 * and leaves the drive-specific reads and writes to subclasses. Register operations either run at
 * once through the async and sync helpers or are queued as InverterCommandRequest objects by
 * InsertCommandRequest or UpdateSpecial. ExecuteCommandRequest, called by subclasses, later drains
 * that queue in insertion order and runs each request's callback with its response. The shared
 * queue is guarded by locking on the list itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivoVik.Core.Hal.Modbus;
using NLog;

namespace MivoVik.Core.Data
{
    public abstract class Inverter : IInverter
    {
        /// <summary>
        /// Cached band from VoltageRange; 0 means not yet computed, so a RatedVoltage outside every
        /// band is re-checked on each call and never cached.
        /// </summary>
        private int compressorVoltRange;

        /// <summary>
        /// Pending requests in insertion order. InverterCommandRequest has no Equals override, so
        /// the duplicate check in InsertCommandRequest only skips the same instance, not an equal
        /// one.
        /// </summary>
        private List<InverterCommandRequest> CommandRequests = new List<InverterCommandRequest>();

        public Inverter(IModbusIoDevice iODevice)
        {
            // ModbusSlaveAddress is abstract and read here, before the subclass constructor body
            // runs, so an override must not depend on fields that constructor sets.
            ModbusSlave = new ModbusSlave(iODevice, ModbusSlaveAddress, 1000);
        }

        public EventHandler Disconnected { get; set; }

        public abstract Dictionary<string, ushort> AddressMap { get; }
        public abstract string BrandName { get; }
        /// <summary>
        /// Upper input limit for the band, e.g. RatedVoltage 400 gives band 300 and so 420; a
        /// voltage in no band gives 0.
        /// </summary>
        public virtual int HighestInputVoltage
        {
            get
            {
                switch (VoltageRange)
                {
                    case 200:
                        return 230;
                    case 300:
                        return 420;
                    case 400:
                        return 510;
                    case 500:
                        return 615;
                    default:
                        // Shouldn't reach here, but must account for every possible path
                        return 0;
                }
            }
        }

        /// <summary>
        /// Lower input limit for the band, e.g. RatedVoltage 400 gives band 300 and so 370.
        /// </summary>
        public virtual int LowestInputVoltage
        {
            get
            {
                switch (VoltageRange)
                {
                    case 200:
                        return 208;
                    case 300:
                        return 370;
                    case 400:
                        return 460;
                    case 500:
                        return 555;
                    default:
                        // Shouldn't reach here, but must account for every possible path
                        return 0;
                }
            }
        }

        public abstract byte ModbusSlaveAddress { get; }

        public abstract float PressureMax { get; }

        public abstract float PressureMin { get; }

        public abstract float RatedPower { get; }

        public abstract int RatedVoltage { get; }

        public abstract float TemperatureMax { get; }

        public abstract float TemperatureMin { get; }

        public virtual int VoltageRange
        {
            get
            {
                // Values in the gaps, such as 251–299 or 416–419, match no branch, so the result
                // stays 0 and both input-voltage limits return 0.
                if (compressorVoltRange == 0)
                {
                    if (RatedVoltage >= 200 && RatedVoltage <= 250)
                    {
                        compressorVoltRange = 200;
                    }

                    else if (RatedVoltage >= 300 && RatedVoltage <= 415)
                    {
                        compressorVoltRange = 300;
                    }

                    else if (RatedVoltage >= 420 && RatedVoltage <= 500)
                    {
                        compressorVoltRange = 400;
                    }
                    else if (RatedVoltage >= 501 && RatedVoltage <= 600)
                    {
                        compressorVoltRange = 500;
                    }
                }

                return compressorVoltRange;
            }
        }


        /// <summary>
        /// Only the synchronous ReadHoldingRegisters and WriteRegister set this, and only on
        /// failure, so it keeps the most recent error even after later successes.
        /// </summary>
        public ModbusResponse.ErrorCode LastErrorCode
        {
            get;
            private set;
        }

        protected bool IsAlive { get; set; }

        protected bool IsAllowToMonitor { get; set; }

        protected bool IsMonitorStopped { get; set; }

        protected ModbusSlave ModbusSlave
        {
            get;
            private set;
        }

        protected bool StopTriggered { get; set; }

        protected abstract int PressureDivisor { get; }

        public void InsertCommandRequest(InverterCommandRequest request)
        {
            lock (CommandRequests)
            {
                // Reference check: inserting the same instance while it is still queued or
                // executing does nothing.
                if (!CommandRequests.Contains(request))
                {
                    CommandRequests.Add(request);
                }
            }
        }

        public virtual async Task<ModbusResponse> ReadFanHoldingRegistersAsync(ushort address, ushort count)
        {
            return await ModbusSlave.SendFixedSizeCommandAsync(ModbusFunctionCode.ReadHoldingRegisters, address, count, isFanInverter: true);
        }

        public async Task<ModbusResponse> ReadHoldingRegistersAsync(ushort address, ushort count)
        {
            return await ModbusSlave.SendFixedSizeCommandAsync(ModbusFunctionCode.ReadHoldingRegisters, address, count);
        }

        /// <summary>
        /// Only raises the flag; nothing in this class reads StopTriggered.
        /// </summary>
        public void StopCompressor()
        {
            StopTriggered = true;
        }

        /// <summary>
        /// Converts value to a single-register write and queues it; the write happens on the next
        /// ExecuteCommandRequest pass. Only "PresureSet" with a float is scaled, e.g. 7.5 with
        /// PressureDivisor 10 gives 75. Other values are converted unscaled, and one that does not
        /// convert throws, as does an unknown registerName from AddressMap, before anything is
        /// queued.
        /// </summary>
        public void UpdateSpecial<T>(string registerName, T value, Action<ModbusResponse> updated)
        {
            UInt16 val = 0;
            // The name must match exactly as spelled; a float sent under any other name falls to
            // the last branch and is not scaled.
            if (registerName == "PresureSet" && typeof(T) == typeof(float))
            {
                // Convert rounds half to even, e.g. 6.25 with divisor 10 gives 62.5 and then 62; a
                // negative result or one above 65535 throws OverflowException.
                val = Convert.ToUInt16((value as float?).Value * PressureDivisor);
            }
            else if (typeof(T) == typeof(Int32))
            {
                // Negative values or values above 65535 throw OverflowException here, before
                // anything is queued.
                val = Convert.ToUInt16(value as Int32?);
            }
            else if (typeof(T) == typeof(UInt16))
            {
                val = Convert.ToUInt16(value as UInt16?);
            }
            else
            {
                // Goes through IConvertible, so a string such as "12" parses and a null reference
                // converts to 0.
                val = Convert.ToUInt16(value);
            }

            // IsFanInverter stays false, and the callback forwards only the response, not the
            // sender.
            InverterCommandRequest request = new InverterCommandRequest
            {
                Address = AddressMap[registerName],
                Value = val,
                FunctionCode = ModbusFunctionCode.WriteSingleRegister,
                OnExecuted = (s, e) =>
                {
                    updated?.Invoke(e);
                }
            };
            InsertCommandRequest(request);
        }

        public virtual async Task<ModbusResponse> WriteFanRegisterAsync(ushort address, ushort value)
        {
            return await ModbusSlave.SendFixedSizeCommandAsync(ModbusFunctionCode.WriteSingleRegister, address, value, isFanInverter: true);
        }

        public async Task<ModbusResponse> WriteRegisterAsync(ushort address, ushort value)
        {
            return await ModbusSlave.SendFixedSizeCommandAsync(ModbusFunctionCode.WriteSingleRegister, address, value);
        }

        public abstract Task InitialseMonitor();
        public abstract Task<float> ReadAmps();

        public abstract Task<float> ReadAverageFrequency();

        public abstract Task<int> ReadCheckPointHours();

        public abstract Task<int> ReadCompressorInitState();

        public abstract Task<bool> ReadCompressorRunningState();

        public abstract Task<float> ReadCurrentLoad();

        public abstract Task<float> ReadCurrentPowerConsumption();

        public abstract Task<float> ReadDcVoltage();

        public abstract Task<int> ReadErrorCode();

        /// <summary>
        /// The drive's current error as a list, empty when it reports none.
        /// </summary>
        public virtual async Task<List<int>> ReadErrorCodes()
        {
            var errorCode = await ReadErrorCode();
            return errorCode == 0 ? new List<int>() : new List<int> { errorCode };
        }

        public abstract Task<int> ReadLastErrorHappenedHours();

        public abstract Task<float> ReadMomentaryFrequency();

        public abstract Task<float> ReadPressure();

        public abstract Task<float> ReadPressureSet();

        public abstract Task<float> ReadRatedPower();

        public abstract Task<int> ReadRatedVoltage();

        public abstract Task<int> ReadSerialNumber();

        public abstract Task<int> ReadTemperature();

        public abstract Task<int> ReadUptime();

        public abstract Task SetCompressorRunningState(bool state = false);

        public abstract Task WriteCheckPointHours(int hours);

        public abstract Task WritePressureSet(float pset);

        public abstract Task<bool> Setup();

        public abstract Task<bool> Finalize();

        /// <summary>
        /// Requests inserted while this runs are handled in the same pass, because Count is checked
        /// again after each removal.
        /// </summary>
        protected async Task ExecuteCommandRequest()
        {
            // These are used only for the debug timing logs.
            DateTime start = DateTime.Now;
            DateTime end = DateTime.Now;
            while (CommandRequests.Count > 0)
            {
                // Reads and removes under the same lock as InsertCommandRequest.
                InverterCommandRequest request;
                // The request stays in the list until it has finished, so InsertCommandRequest
                // rejects the same instance while it is running.
                lock (CommandRequests) request = CommandRequests[0];
                try
                {
                    switch (request.FunctionCode)
                    {
                        case ModbusFunctionCode.ReadHoldingRegisters:
                            start = DateTime.Now;
                            // For reads, Value is the register count.
                            ModbusResponse read = await ReadHoldingRegistersAsync(request.Address, request.Value);
                            request.OnExecuted?.Invoke(this, read);
                            end = DateTime.Now;
                            LogManager.GetCurrentClassLogger().Debug($"[Read] Time cost: {(end - start).TotalMilliseconds}");
                            break;
                        case ModbusFunctionCode.WriteSingleRegister:
                            start = DateTime.Now;
                            ModbusResponse write = await WriteRegisterAsync(request.Address, request.Value);
                            request.OnExecuted?.Invoke(this, write);
                            end = DateTime.Now;
                            LogManager.GetCurrentClassLogger().Debug($"[Write] Time cost: {(end - start).TotalMilliseconds}");
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // I/O or callback failures are logged and the request is still removed below,
                    // so a failed request is not retried.
                    LogManager.GetCurrentClassLogger().Error<Exception>(ex);
                }

                // Removes by reference. Because the same instance is never queued twice, only the
                // request just run is removed.
                lock (CommandRequests) CommandRequests.Remove(request);
            }
        }

        /// <summary>
        /// Blocking counterpart of ReadHoldingRegistersAsync that also records a failing error code
        /// in LastErrorCode.
        /// </summary>
        protected ModbusResponse ReadHoldingRegisters(ushort address, ushort count)
        {
            ModbusResponse response = ModbusSlave.SendFixedSizeCommand(ModbusFunctionCode.ReadHoldingRegisters, address, count);
            if (response.Error != ModbusResponse.ErrorCode.NoError)
            {
                LastErrorCode = response.Error;
            }

            return response;
        }

        /// <summary>
        /// Blocking counterpart of WriteRegisterAsync that also records a failing error code in
        /// LastErrorCode.
        /// </summary>
        protected ModbusResponse WriteRegister(ushort address, ushort value)
        {
            ModbusResponse response = ModbusSlave.SendFixedSizeCommand(ModbusFunctionCode.WriteSingleRegister, address, value);
            if (response.Error != ModbusResponse.ErrorCode.NoError)
            {
                LastErrorCode = response.Error;
            }

            return response;
        }
    }
}
