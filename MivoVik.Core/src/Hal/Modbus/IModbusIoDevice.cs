/*
 * Declares the byte line the Modbus layer talks over: connect, disconnect, count and read incoming
 * bytes, and write outgoing ones, each offered in a blocking form and a Task form.
 */
using System;
using System.Threading.Tasks;

namespace MivoVik.Core.Hal.Modbus
{
    /// <summary>
    /// A byte stream to the drive: a serial port, classic Bluetooth or BLE.
    /// </summary>
    public interface IModbusIoDevice
    {
        int AvaliableBytes { get; }
        bool IsConnected { get; }
        bool Avaliable { get; }
        string Name { get; }
        /// <summary>
        /// A settable delegate property rather than an event, so assigning it replaces any handler
        /// already set.
        /// </summary>
        EventHandler ConnectionAborted { get; set; }

        void Connect();
        Task ConnectAsync();
        void Disconnect();
        Task DisconnectAsync();
        byte ReadByte();
        Task<byte> ReadByteAsync();
        byte[] ReadBytes(int count);
        byte[] ReadBytes();
        Task<byte[]> ReadBytesAsync(int count);
        Task<byte[]> ReadBytesAsync();
        void WriteByte(byte b);
        void WriteBytes(byte[] data);
        Task WriteByteAsync(byte b);
        Task WriteBytesAsync(byte[] data);
    }
}
