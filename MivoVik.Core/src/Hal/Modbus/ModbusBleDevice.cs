/*
 * Talks Modbus over Bluetooth LE to a peripheral whose identifier is held in RemoteIdentifier.
 * ConnectAsync connects and checks which of two known GATT services the device offers, which picks
 * the service, read and write characteristic ids. It then subscribes to notifications on the read
 * characteristic. Incoming bytes are appended to readBuffer, a FIFO that ReadByte and
 * ReadBytesAsync consume from the front under readBufferLock. Writes fetch the write
 * characteristic through GetServiceAsync, which calls ConnectAsync first. DisconnectAsync clears
 * the device, the characteristics and the buffer, so the next ConnectAsync repeats the full
 * discovery.
 */
using System;
using System.BluetoothLe;
using System.BluetoothLe.EventArgs;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NLog;

namespace MivoVik.Core.Hal.Modbus
{

    public class ModbusBleDevice : ModbusBluetoothDevice
    {
        /// <summary>
        /// Service, notify and write ids of the first device model; DetectBleModel copies this set
        /// into the protected guid fields when the service is present.
        /// </summary>
        public static readonly Guid UconnectGuidService =
            Guid.Parse("0003ABCD-0000-1000-8000-00805F9B0131");
        public static readonly Guid UconnectGuidRead =
            Guid.Parse("00031201-0000-1000-8000-00805F9B0130");
        public static readonly Guid UconnectGuidWrite =
            Guid.Parse("00031202-0000-1000-8000-00805F9B0130");
        /// <summary>
        /// Second model's ids, used only when the first service is not found.
        /// </summary>
        public static readonly Guid OemblueGuidService =
            Guid.Parse("0000B350-D6D8-C7EC-BDF0-EAB1BFC6BCBC");
        public static readonly Guid OemblueGuidRead =
            Guid.Parse("0000B351-D6D8-C7EC-BDF0-EAB1BFC6BCBC");
        public static readonly Guid OemblueGuidWrite =
            Guid.Parse("0000B352-D6D8-C7EC-BDF0-EAB1BFC6BCBC");
        private Adapter adapter;

        private bool isConnected;
        /// <summary>
        /// Null after DisconnectAsync until the notification handler or a reconnect creates a new
        /// list.
        /// </summary>
        private List<byte> readBuffer;
        // Notifications fill readBuffer on the BLE callback thread while the Modbus reader empties it.
        private readonly object readBufferLock = new object();
        private Device device;
        private Service service;
        private Characteristic characteristicRead;
        private Characteristic characteristicWrite;

        /// <summary>
        /// Set only by DetectBleModel; if neither known service is found, these keep their previous
        /// values.
        /// </summary>
        protected Guid serviceGuid;
        protected Guid readCharacteristicGuid;
        protected Guid writeCharacteristicGuid;

        /// <summary>
        /// Returns 0 when the buffer is null, i.e. after DisconnectAsync.
        /// </summary>
        public override int AvaliableBytes
        {
            get
            {
                if (readBuffer != null)
                {
                    return readBuffer.Count;
                }

                return 0;
            }
        }

        public override bool IsConnected => isConnected;

        /// <summary>
        /// True whenever an identifier is set; it does not check that the device is reachable.
        /// </summary>
        public override bool Avaliable => !String.IsNullOrEmpty(RemoteIdentifier);

        public override string Name => device?.Name;

        public ModbusBleDevice()
        {
            readBuffer = new List<byte>();
            adapter = BluetoothLE.Current.Adapter;
            BluetoothLE.Current.StateChanged += BluetoothLE_StateChanged;
        }

        /// <summary>
        /// Only raises ConnectionAborted; connection state and cached objects are left for the
        /// handler to clear, e.g. through DisconnectAsync.
        /// </summary>
        void BluetoothLE_StateChanged(object sender, BluetoothStateChangedArgs e)
        {
            if (e.NewState == BluetoothState.Off || e.NewState == BluetoothState.Unavailable)
            {
                ConnectionAborted?.Invoke(this, EventArgs.Empty);
            }
        }

        public override void Connect()
        {
            throw new NotImplementedException();
        }

        public override async Task ConnectAsync()
        {
            if (IsConnected)
            {
                return;
            }

            // Discovery runs only when no device is cached; otherwise the method just marks the
            // connection as up.
            if (device == null)
            {
                if (!BluetoothLE.Current.IsOn)
                {
                    BluetoothLE.Current.Initialize();
                    // Returning without setting isConnected leaves IsConnected false, so callers
                    // see the failure without an exception.
                    if (!BluetoothLE.Current.IsOn)
                    {
                        // Bluetooth adapter is still off.
                        return;    
                    }
                }

                // RemoteIdentifier must be a valid Guid string; Guid.Parse throws otherwise.
                device = await adapter.ConnectToKnownDeviceAsync(Guid.Parse(RemoteIdentifier));

                LogManager.GetCurrentClassLogger().Info("Connected to {0}", RemoteIdentifier);

                // Must precede the service lookup, because it sets serviceGuid and the
                // characteristic guids used below.
                await DetectBleModel(device);

                service = await device.GetServiceAsync(serviceGuid);
                LogManager.GetCurrentClassLogger().Info("Got service {0}", serviceGuid);

                characteristicRead = await service.GetCharacteristicAsync(readCharacteristicGuid);
                LogManager.GetCurrentClassLogger().Info("Got characteristic {0}", readCharacteristicGuid);

                characteristicWrite = await service.GetCharacteristicAsync(writeCharacteristicGuid);
                LogManager.GetCurrentClassLogger().Info("Got characteristic {0}", writeCharacteristicGuid);

                characteristicRead.ValueUpdated += (s, e) =>
                {
                    // The lock orders appends against ReadByte/ReadBytesAsync removing from the
                    // front.
                    lock (readBufferLock)
                    {
                        if (readBuffer == null)
                        {
                            LogManager.GetCurrentClassLogger().Info("Read buffer is null");
                            readBuffer = new List<byte>();
                        }
                        readBuffer.AddRange(e.Characteristic.Value);
                    }
                    LogManager.GetCurrentClassLogger().Debug("Read buffer updated: " + BitConverter.ToString(readBuffer.ToArray()));
                };
                LogManager.GetCurrentClassLogger().Info("Started listening to {0}", UconnectGuidRead);

                // Started only after the handler is attached, so the first notifications are not
                // lost.
                await characteristicRead.StartUpdatesAsync();
            }

            isConnected = true;
        }

        private async Task DetectBleModel(Device device)
        {
            // If the device offers both services, the first model's set wins because it is tested
            // first.
            var services = await device.GetServicesAsync(CancellationToken.None);
            
            // try detecting model by service guid
            if (services.Any(svc => svc.Id == UconnectGuidService))
            {
                serviceGuid = UconnectGuidService;
                readCharacteristicGuid = UconnectGuidRead;
                writeCharacteristicGuid = UconnectGuidWrite;
                LogManager.GetCurrentClassLogger().Info("Current BLE device vendor is UConnect");
            }
            else if (services.Any(svc => svc.Id == OemblueGuidService))
            {
                serviceGuid = OemblueGuidService;
                readCharacteristicGuid = OemblueGuidRead;
                writeCharacteristicGuid = OemblueGuidWrite;
                LogManager.GetCurrentClassLogger().Info("Current BLE device vendor is OemBlue");
            }
        }

        public override void Disconnect()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Stops notifications first so no more bytes arrive while the fields are cleared.
        /// </summary>
        public override async Task DisconnectAsync()
        {
            if (characteristicRead != null)
            {
                await characteristicRead?.StopUpdatesAsync();
            }
            if (device != null)
            {
                // Waits at most 10 ms for the disconnect; the fields are then cleared and the
                // device disposed even if that task is still running.
                await Task.WhenAny(
                    adapter.DisconnectDeviceAsync(device),
                    Task.Delay(10)
                    );
            }

            // Nulling device makes the next ConnectAsync run full discovery again.
            characteristicRead = null;
            characteristicWrite = null;
            service = null;
            device?.Dispose();
            device = null;
            readBuffer = null;
            isConnected = false;
        }

        /// <summary>
        /// Needs at least one buffered byte (check AvaliableBytes); an empty list makes the indexer
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        public override byte ReadByte()
        {
            lock (readBufferLock)
            {
                var result = readBuffer[0];
                readBuffer.RemoveAt(0);
                return result;
            }
        }

        /// <summary>
        /// Runs synchronously and does not wait for data to arrive.
        /// </summary>
        public override async Task<byte> ReadByteAsync()
        {
            return ReadByte();
        }

        /// <summary>
        /// RemoveRange throws if count exceeds the buffered bytes. Example: buffer 01 03 02 with
        /// count 2 returns 01 03 and leaves 02.
        /// </summary>
        public override async Task<byte[]> ReadBytesAsync(int count)
        {
            lock (readBufferLock)
            {
                var result = readBuffer.Take(count).ToArray();
                readBuffer.RemoveRange(0, count);
                return result;
            }
        }

        public override async Task WriteByteAsync(byte b)
        {
            byte[] bytes = { b };
            var writeChar = await GetCharacteristicWriteAsync();
            await writeChar.WriteAsync(bytes);
        }

        /// <summary>
        /// Sends the whole frame in one characteristic write, not byte by byte as the base class
        /// does.
        /// </summary>
        public override async Task WriteBytesAsync(byte[] data)
        {
            var writeChar = await GetCharacteristicWriteAsync();
            await writeChar.WriteAsync(data);
        }

        /// <summary>
        /// Waits for the write, so bytes go out in order and a failed write throws to the caller.
        /// </summary>
        public override void WriteByte(byte b)
        {
              WriteByteAsync(b).Wait();
        }

        /// <summary>
        /// Connects first, which does nothing when already connected, then fetches the service if
        /// it is not cached.
        /// </summary>
        public async Task<Service> GetServiceAsync()
        {
            await ConnectAsync();
            if (service == null)
            {
                service = await device.GetServiceAsync(serviceGuid);
            }
            return service;
        }

        public async Task<Characteristic> GetCharacteristicReadAsync()
        {
            var service = await GetServiceAsync();
            if (characteristicRead == null)
            {
                characteristicRead = await service.GetCharacteristicAsync(readCharacteristicGuid);
            }
            return characteristicRead;
        }

        /// <summary>
        /// Looks the characteristic up only when it is not cached, e.g. after DisconnectAsync
        /// nulled it.
        /// </summary>
        public async Task<Characteristic> GetCharacteristicWriteAsync()
        {
            var service = await GetServiceAsync();
            if (characteristicWrite == null)
            {
                characteristicWrite = await service.GetCharacteristicAsync(writeCharacteristicGuid);
            }
            return characteristicWrite;
        }
    }
}
