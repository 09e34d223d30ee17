/*
 * Opens the board's port named SerialPortName through CyviRix, wraps the returned file descriptor
 * in Java input and output streams, and hands the input to a LineReceiver that queues arriving
 * bytes for ReadByte. IsConnected rests on the descriptor alone, so Disconnect clearing it is what
 * lets Connect open the port again. Disconnect stops the receiver first, so its read ending as the
 * port closes does not raise ConnectionAborted.
 */
using System;
using System.Threading.Tasks;
using Com.Dorvifen.Sdk;
using Java.IO;
using MivoVik.Core.Hal.Modbus;

namespace MivoVik.Forms.Droid.Hal
{
    /// <summary>
    /// A serial port of the board, opened through its SDK at 9600 baud, 8 data bits, no parity, 1 stop bit.
    /// </summary>
    public class DroidSerialPortDevice : ModbusSerialPortDevice
    {
        private CyviRix board;
        private FileDescriptor descriptor;
        private FileOutputStream output;
        private LineReceiver receiver;

        public override int AvaliableBytes => receiver?.Count ?? 0;

        public override bool IsConnected => descriptor != null;

        public override bool Avaliable => !string.IsNullOrEmpty(SerialPortName);

        public override string Name => SerialPortName;

        public override void Connect()
        {
            if (IsConnected)
            {
                return;
            }
            board = new CyviRix();
            // A null descriptor means the port did not open; the throw leaves descriptor null, so
            // IsConnected stays false.
            descriptor = board.OpenCom(SerialPortName, 9600, 8, 0, 1) ?? throw new IOException("Cannot open " + SerialPortName);
            var input = new FileInputStream(descriptor);
            output = new FileOutputStream(descriptor);
            // input.Read fills the buffer and returns the count, or -1 at the end of the stream,
            // which LineReceiver takes as the end of the line.
            receiver = new LineReceiver(input.Read, () => ConnectionAborted?.Invoke(this, EventArgs.Empty));
        }

        public override Task ConnectAsync() => Task.Run(Connect);

        public override void Disconnect()
        {
            if (!IsConnected)
            {
                return;
            }
            receiver.Close();
            board.CloseCom(descriptor);
            descriptor.Dispose();
            // With the descriptor gone, IsConnected is false and Connect may open a new board and
            // descriptor.
            descriptor = null;
        }

        public override Task DisconnectAsync() => Task.Run(Disconnect);

        public override byte ReadByte() => receiver.Take();

        public override Task<byte> ReadByteAsync() => Task.Run(ReadByte);

        public override void WriteByte(byte b) => WriteBytes(new[] { b });

        public override void WriteBytes(byte[] data) => output.Write(data);
    }
}
