using System;
using System.Threading.Tasks;

namespace MivoVik.Core.Hal.Modbus
{
    public class ModbusMockDevice : ModbusIODevice
    {
        private bool _isConnected;

        /// <summary>
        /// Fixed at 100 whatever the state; ReadBytes() would call ReadByte 100 times and throw on
        /// the first call.
        /// </summary>
        public override int AvaliableBytes => 100;

        public override bool IsConnected => _isConnected;

        public override bool Avaliable => true;

        public override string Name => "Mock Modbus Device";

        public override void Connect()
        {
            _isConnected = true;
        }

        public override Task ConnectAsync()
        {
            _isConnected = true;
            return Task.CompletedTask;
        }

        public override void Disconnect()
        {
            _isConnected = false;
        }

        public override Task DisconnectAsync()
        {
            _isConnected = false;
            return Task.CompletedTask;
        }

        public override byte ReadByte()
        {
            throw new NotImplementedException();
        }

        public override Task<byte> ReadByteAsync()
        {
            throw new NotImplementedException();
        }

        public override void WriteByte(byte b)
        {
            throw new NotImplementedException();
        }
    }
}
