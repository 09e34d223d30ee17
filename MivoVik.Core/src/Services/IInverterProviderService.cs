/*
 * Holds registered inverter types and resolves an IInverter for a given IModbusIoDevice.
 */
using System;
using System.Threading.Tasks;
using MivoVik.Core.Data;
using MivoVik.Core.Hal.Modbus;

namespace MivoVik.Core.Services
{
    public interface IInverterProviderService
    {
        void RegisterInverterType(Type inverterType);
        Task<IInverter> ResolveInverterAsync(IModbusIoDevice modbusIoDevice);
    }
}
