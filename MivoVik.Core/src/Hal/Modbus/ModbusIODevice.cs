/*
 * Defines the byte-stream transport used for Modbus. Subclasses supply the connection handling and
 * single-byte reads and writes. The virtual helpers build multi-byte reads and writes by looping
 * over those, and the async versions by running the sync ones on the thread pool. ModbusBleDevice
 * overrides several of the async helpers.
 */
using System;
using System.Threading.Tasks;
using NLog;

namespace MivoVik.Core.Hal.Modbus
{
    public abstract class ModbusIODevice : IModbusIoDevice
    {
        public abstract int AvaliableBytes { get; }

        public abstract bool IsConnected { get; }

        public abstract bool Avaliable { get; }

        public abstract string Name { get; }

/// <summary>
/// A settable delegate property rather than an event, so assigning replaces any handler already
/// set.
/// </summary>
public EventHandler ConnectionAborted { get; set; }

        public abstract void Connect();

        public abstract Task ConnectAsync();
        public abstract void Disconnect();

        public abstract Task DisconnectAsync();

        /// <summary>
        /// Calls ReadByte count times in order; a count of 0 returns an empty array.
        /// </summary>
        public virtual byte[]? ReadBytes(int count)
        {
            byte[] result = new byte[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = ReadByte();
            }

            return result;
        }

        /// <summary>
        /// Reads as many bytes as AvaliableBytes reports at the moment of the call.
        /// </summary>
        public virtual byte[]? ReadBytes()
        {
            return ReadBytes(AvaliableBytes);
        }

        public abstract byte ReadByte();

        public abstract Task<byte> ReadByteAsync();

        /// <summary>
        /// Runs the blocking loop on a thread pool thread; subclasses may override with native
        /// async reads.
        /// </summary>
        public virtual async Task<byte[]?> ReadBytesAsync(int count)
        {
            return await Task.Run(() => ReadBytes(count));
        }
        public async Task<byte[]?> ReadBytesAsync()
        {
            return await ReadBytesAsync(AvaliableBytes);
        }

        public virtual async Task WriteByteAsync(byte b)
        {
            await Task.Run(() => WriteByte(b));
        }

        public virtual void WriteBytes(byte[] data)
        {
            foreach (var b in data)
            {
                WriteByte(b);
            }
        }

        public virtual async Task WriteBytesAsync(byte[] data)
        {
            await Task.Run(() => WriteBytes(data));
        }

        public abstract void WriteByte(byte b);
    }
}
