/*
 * Keeps an ordered list of types implementing IInverter and picks one for a Modbus device. Each
 * type is created in registration order with the device as its constructor argument, and the first
 * whose Setup succeeds is returned; if none succeeds the result is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MivoVik.Core.Data;
using MivoVik.Core.Hal.Modbus;

namespace MivoVik.Core.Services
{
    public class InverterProviderService : IInverterProviderService
    {
        List<Type> InverterTypes;

        public void RegisterInverterType(Type inverterType)
        {
            // Types not implementing IInverter are dropped without notice; a type registered twice
            // is tried twice.
            if (!inverterType.GetInterfaces().Contains(typeof(IInverter)))
            {
                return;
            }
            if (InverterTypes == null)
            {
                InverterTypes = new List<Type>();
            }
            InverterTypes.Add(inverterType);
        }

        /// <summary>
        /// Needs at least one registration first, since only RegisterInverterType creates the list.
        /// </summary>
        public async Task<IInverter> ResolveInverterAsync(IModbusIoDevice modbusIoDevice)
        {
            foreach (var inverterType in InverterTypes)
            {
                var inverter = (IInverter)Activator.CreateInstance(inverterType, modbusIoDevice);
                if(await inverter.Setup())
                {
                    return inverter;
                }
            }
            return null;
        }
    }
}
