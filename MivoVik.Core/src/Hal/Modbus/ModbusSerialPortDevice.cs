/*
 * Base for serial-port Modbus transports; adds only a settable port name.
 */
using NLog;

namespace MivoVik.Core.Hal.Modbus
{
    public abstract class ModbusSerialPortDevice : ModbusIODevice
    {
        public string SerialPortName { get; set; }

        protected ModbusSerialPortDevice()
        {
        }

    }
}
