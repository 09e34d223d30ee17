/*
 * Base for Bluetooth Modbus transports, adding a settable remote identifier that subclasses
 * connect by.
 */
using System;

namespace MivoVik.Core.Hal.Modbus
{
    public abstract class ModbusBluetoothDevice : ModbusIODevice
    {
        public string RemoteIdentifier { get; set; }
        protected ModbusBluetoothDevice()
        {
        }

        protected static readonly String TargetUuid =
            "00001101-0000-1000-8000-00805F9B34FB";
    }
}
