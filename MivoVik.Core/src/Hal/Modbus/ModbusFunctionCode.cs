/*
 * The Modbus function code bytes for register reads and writes.
 */
namespace MivoVik.Core.Hal.Modbus
{
    public enum ModbusFunctionCode : byte
    {
        ReadHoldingRegisters = 0x03,
        WriteSingleRegister = 0x06
    }
}
