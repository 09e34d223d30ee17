// Stands in for the BLE library System.BluetoothLe: peripherals are registered by the host (simulated devices) with Adapter.AddPeripheral.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.BluetoothLe.EventArgs;
using SysEventArgs = global::System.EventArgs;

namespace System.BluetoothLe.EventArgs
{
    public class DeviceEventArgs : SysEventArgs
    {
        public DeviceEventArgs(Device device) => Device = device;
        public Device Device { get; }
    }

    public class CharacteristicUpdatedEventArgs : SysEventArgs
    {
        public CharacteristicUpdatedEventArgs(Characteristic characteristic) => Characteristic = characteristic;
        public Characteristic Characteristic { get; }
    }
}

namespace System.BluetoothLe
{
    public enum BluetoothState { Unknown, Unavailable, Unauthorized, TurningOn, On, TurningOff, Off }

    public class BluetoothStateChangedArgs : SysEventArgs
    {
        public BluetoothStateChangedArgs(BluetoothState newState) => NewState = newState;
        public BluetoothState NewState { get; }
    }

    public class BluetoothLE
    {
        /// <summary>
        /// The adapter starts On whatever the machine's radio is doing, and only the host's setter
        /// changes it; a real adapter reports the system's Bluetooth state.
        /// </summary>
        BluetoothState state = BluetoothState.On;

        public static BluetoothLE Current { get; } = new BluetoothLE();
        public Adapter Adapter { get; } = new Adapter();
        public event EventHandler<BluetoothStateChangedArgs> StateChanged;
        public bool IsOn => state == BluetoothState.On;

        /// <summary>Set by the host to switch the adapter on or off; a change raises StateChanged.</summary>
        public BluetoothState State
        {
            get => state;
            set
            {
                if (state == value) return;
                state = value;
                if (!IsOn) Adapter.DisconnectAll();
                StateChanged?.Invoke(this, new BluetoothStateChangedArgs(value));
            }
        }

        /// <summary>The stand-in adapter needs no setup; its state is what the host set.</summary>
        public void Initialize() { }
    }

    public class Adapter
    {
        readonly List<Device> peripherals = new List<Device>();

        public event EventHandler<DeviceEventArgs> DeviceDiscovered;

        /// <summary>Puts a peripheral in range.</summary>
        public void AddPeripheral(Device device) { lock (peripherals) peripherals.Add(device); }

        public void RemovePeripheral(Device device) { lock (peripherals) peripherals.Remove(device); device.IsConnected = false; }

        Device[] InRange() { lock (peripherals) return BluetoothLE.Current.IsOn ? peripherals.ToArray() : new Device[0]; }

        internal void DisconnectAll() { foreach (var d in InRange()) d.IsConnected = false; }

        /// <summary>Reports the peripherals advertising one of the services, then scans on until the token is cancelled.</summary>
        public async Task StartScanningForDevicesAsync(Guid[] serviceUuids, CancellationToken token)
        {
            foreach (var d in InRange().Where(d => serviceUuids == null || serviceUuids.Length == 0 || d.Services.Any(s => serviceUuids.Contains(s.Id))))
                DeviceDiscovered?.Invoke(this, new DeviceEventArgs(d));
            if (token.CanBeCanceled)
                await Task.Delay(Timeout.Infinite, token).ContinueWith(_ => { });
        }

        public Task<Device> ConnectToKnownDeviceAsync(Guid deviceGuid)
        {
            var device = InRange().FirstOrDefault(d => d.Id == deviceGuid);
            if (device == null) return Task.FromException<Device>(new InvalidOperationException($"Device {deviceGuid} is not in range."));
            device.IsConnected = true;
            return Task.FromResult(device);
        }

        public Task DisconnectDeviceAsync(Device device)
        {
            device.IsConnected = false;
            return Task.CompletedTask;
        }
    }

    public class Device : IDisposable
    {
        public Device(Guid id, string name, params Service[] services)
        {
            Id = id;
            Name = name;
            Services = services;
            foreach (var c in services.SelectMany(s => s.Characteristics)) c.Device = this;
        }

        public Guid Id { get; }
        public string Name { get; }
        internal IReadOnlyList<Service> Services { get; }
        bool connected;

        /// <summary>A disconnect ends the app's subscriptions, as the objects of a finished connection do.</summary>
        internal bool IsConnected
        {
            get => connected;
            set
            {
                connected = value;
                if (!value) foreach (var c in Services.SelectMany(s => s.Characteristics)) c.Drop();
            }
        }

        public Task<Service> GetServiceAsync(Guid id) => Task.FromResult(Services.FirstOrDefault(s => s.Id == id));
        public Task<IReadOnlyList<Service>> GetServicesAsync(CancellationToken cancellationToken = default) => Task.FromResult(Services);
        public void Dispose() => IsConnected = false;
    }

    public class Service
    {
        public Service(Guid id, params Characteristic[] characteristics)
        {
            Id = id;
            Characteristics = characteristics;
        }

        public Guid Id { get; }
        internal IReadOnlyList<Characteristic> Characteristics { get; }
        public Task<Characteristic> GetCharacteristicAsync(Guid id) => Task.FromResult(Characteristics.FirstOrDefault(c => c.Id == id));
    }

    public class Characteristic
    {
        bool notifying;

        public Characteristic(Guid id) => Id = id;

        public Guid Id { get; }
        public byte[] Value { get; private set; } = new byte[0];
        internal Device Device { get; set; }
        public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        /// <summary>The peripheral's side: gets the bytes the app writes, in order.</summary>
        public Action<byte[]> Written { get; set; }

        public Task StartUpdatesAsync() { notifying = true; return Task.CompletedTask; }
        public Task StopUpdatesAsync() { notifying = false; return Task.CompletedTask; }
        internal void Drop() { notifying = false; ValueUpdated = null; }

        public Task<bool> WriteAsync(byte[] data)
        {
            if (Device?.IsConnected != true) return Task.FromException<bool>(new InvalidOperationException("Device is not connected."));
            Written?.Invoke(data);
            return Task.FromResult(true);
        }

        /// <summary>The peripheral's side: sets the value and notifies the app when it listens.</summary>
        public void Notify(byte[] value)
        {
            Value = value;
            if (notifying && Device?.IsConnected == true) ValueUpdated?.Invoke(this, new CharacteristicUpdatedEventArgs(this));
        }
    }
}
