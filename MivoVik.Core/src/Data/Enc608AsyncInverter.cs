/*
 * Uses the base class's register helpers to talk to an inverter at Modbus address 30. Setup writes
 * one register and checks the echo, and ReadSerialNumber builds a number from two register values.
 */
namespace MivoVik.Core.Data
{
    using System;
    using System.Threading.Tasks;
    using MivoVik.Core.Hal.Modbus;

    public class Enc608AsyncInverter : EncInverter
    {
        public override byte ModbusSlaveAddress => 30;
        public Enc608AsyncInverter(IModbusIoDevice iODevice) : base(iODevice)
        {

        }
        public override async Task<bool> Setup()
        {
            var response = await WriteRegisterAsync(0x1B00, 0xD12);
            if (response != null && response.Error == ModbusResponse.ErrorCode.NoError)
            {
                if (response.Data?.Length >= 6)
                {
                    // Bytes 4 and 5 of the reply are read big-endian as the echoed value, so 0x0D
                    // and 0x12 give 0xD12; only an exact echo of the written value counts as
                    // success.
                    return ((response.Data[4] & 0xFF) << 8 | (response.Data[5] & 0xFF)) == 0xD12;
                }
            }
            return false;
        }
        public override async Task<int> ReadSerialNumber()
        {
            int serialNumber = -1;
            var response = await ReadHoldingRegistersAsync(0x1211, 3);
            if (response.Error == ModbusResponse.ErrorCode.NoError)
            {
                // Values 12 and 345 give 12345; any error code leaves the -1 default.
                serialNumber = response.ValueAt<int>(0) * 1000 + response.ValueAt<int>(1);
            }
            return serialNumber;
        }
    }
}
