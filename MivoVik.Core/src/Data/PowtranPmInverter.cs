/*
 * Variant of PowtranInverter at slave 0x0F that keeps all of the parent's behavior except the
 * registers for check-point hours (0xA125) and the pressure set point (0xA118). These overrides
 * use literal addresses, while the inherited AddressMap still lists the parent's addresses for
 * those keys.
 */
using System;
using System.Threading.Tasks;
using MivoVik.Core.Hal.Modbus;

namespace MivoVik.Core.Data
{
    public class PowtranPmInverter : PowtranInverter
    {
        public override byte ModbusSlaveAddress => 0x0F;

        public PowtranPmInverter(IModbusIoDevice iODevice) : base(iODevice)
        {

        }

        public override async Task<int> ReadCheckPointHours()
        {
            int checkPoint = 0;
            // The read and the write use the same register, so a written value reads back
            // unchanged.
            var response = await ReadHoldingRegistersAsync(0xA125, 1);
            if (response.Error == ModbusResponse.ErrorCode.NoError)
            {
                checkPoint = response.ValueAt<int>(0);
            }
            return checkPoint;
        }

        public override async Task WriteCheckPointHours(int hours)
        {
            await WriteRegisterAsync(0xA125, Convert.ToUInt16(hours));
        }

        public override async Task<float> ReadPressureSet()
        {
            var pset = 0f;
            var response = await ReadHoldingRegistersAsync(0xA118, 1);
            if(response.Error == ModbusResponse.ErrorCode.NoError)
            {
                pset = response.ValueAt<float>(0);
                // The inherited PressureDivisor of 10 turns a raw 75 into 7.5.
                pset /= PressureDivisor;
            }
            return pset;
        }

        public override async Task WritePressureSet(float pset)
        {
            // Scaled by 10 to match PressureDivisor, so 7.5 is written as 75.
            await WriteRegisterAsync(0xA118, Convert.ToUInt16(pset * 10));
        }
    }
}
