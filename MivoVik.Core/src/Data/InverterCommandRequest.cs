/*
 * One queued Modbus operation: function code, register address, a value or read count, and the
 * callback that receives the response.
 */
using System;
using MivoVik.Core.Hal.Modbus;

namespace MivoVik.Core.Data
{
    public class InverterCommandRequest
    {
        public ModbusFunctionCode FunctionCode { get; set; }

        public UInt16 Address { get; set; }

        public UInt16 Value { get; set; }

        public bool IsFanInverter { get; set; }

        public EventHandler<ModbusResponse> OnExecuted { get; set; }
    }
}
