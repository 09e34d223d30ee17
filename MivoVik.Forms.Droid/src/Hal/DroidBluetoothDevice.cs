/*
 * Connect looks up the paired device by RemoteIdentifier, connects a socket to TargetUuid, and
 * hands the socket's input to a LineReceiver thread that queues bytes for ReadByte; WriteBytes
 * goes straight to the output stream. Connect must run before any read or write, since receiver
 * and output stay null until it does. Disconnect stops the receiver before closing the socket, so
 * the read that then fails does not raise ConnectionAborted.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Bluetooth;
using Java.Util;
using MivoVik.Core.Hal.Modbus;

namespace MivoVik.Forms.Droid.Hal
{
    /// <summary>
    /// A classic Bluetooth device, reached over an RFCOMM socket to its serial port service.
    /// </summary>
    public class DroidBluetoothDevice : ModbusBluetoothDevice
    {
        private BluetoothSocket socket;
        private Stream output;
        private LineReceiver receiver;
        private string name;

        public override int AvaliableBytes => receiver?.Count ?? 0;

        /// <summary>
        /// This asks the socket, so it turns false once Disconnect clears the field.
        /// </summary>
        public override bool IsConnected => socket?.IsConnected == true;

        public override bool Avaliable => !string.IsNullOrEmpty(RemoteIdentifier);

        /// <summary>
        /// Until Connect reads the device's name, this falls back to RemoteIdentifier.
        /// </summary>
        public override string Name => name ?? RemoteIdentifier;

        public override void Connect()
        {
            if (IsConnected)
            {
                return;
            }
            var device = BluetoothAdapter.DefaultAdapter.GetRemoteDevice(RemoteIdentifier);
            name = device.Name;
            socket = device.CreateRfcommSocketToServiceRecord(UUID.FromString(TargetUuid));
            // This blocks until the link is up or throws, which is why ConnectAsync runs Connect
            // on a pool thread.
            socket.Connect();
            var input = socket.InputStream;
            output = socket.OutputStream;
            receiver = new LineReceiver(buffer => input.Read(buffer, 0, buffer.Length), () => ConnectionAborted?.Invoke(this, EventArgs.Empty));
        }

        public override Task ConnectAsync() => Task.Run(Connect);

        public override void Disconnect()
        {
            if (socket == null)
            {
                return;
            }
            receiver?.Close();
            socket.Close();
            // Clearing the socket makes IsConnected false and lets a later Connect open a fresh
            // socket.
            socket = null;
        }

        public override Task DisconnectAsync() => Task.Run(Disconnect);

        /// <summary>
        /// This waits up to a second, and a TimeoutException means no byte arrived in that time.
        /// </summary>
        public override byte ReadByte() => receiver.Take();

        public override Task<byte> ReadByteAsync() => Task.Run(ReadByte);

        public override void WriteByte(byte b) => WriteBytes(new[] { b });

        public override void WriteBytes(byte[] data) => output.Write(data, 0, data.Length);
    }
}
