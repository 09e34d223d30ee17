// Stands in for Mono.Android's Android.Bluetooth and Java.Util.UUID: the adapter with the devices the host bonds, and RFCOMM sockets to their services.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Java.Util
{
    public class UUID : Java.Lang.Object
    {
        readonly Guid value;

        UUID(Guid value) { this.value = value; }

        public static UUID FromString(string name) => new UUID(Guid.Parse(name));

        public override string ToString() => value.ToString();
    }
}

namespace Android.Bluetooth
{
    public class BluetoothAdapter : Java.Lang.Object
    {
        readonly List<BluetoothDevice> bonded = new List<BluetoothDevice>();

        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();

        /// <summary>Whether the radio is on; the host may switch it off.</summary>
        public bool IsEnabled { get; set; } = true;

        public ICollection<BluetoothDevice> BondedDevices
        {
            get { lock (bonded) return bonded.ToList(); }
        }

        /// <summary>Pairs a device (the host's part).</summary>
        public void Bond(BluetoothDevice device)
        {
            lock (bonded) bonded.Add(device);
        }

        /// <summary>The device of that address: a bonded one, else one that offers no service.</summary>
        public BluetoothDevice GetRemoteDevice(string address) =>
            BondedDevices.FirstOrDefault(d => string.Equals(d.Address, address, StringComparison.OrdinalIgnoreCase)) ?? new BluetoothDevice(null, address, uuid => null);
    }

    public class BluetoothDevice : Java.Lang.Object
    {
        readonly Func<string, Stream> connect;

        /// <param name="connect">Connects to the device's service of a UUID: the stream of its other end, or null when it offers none.</param>
        public BluetoothDevice(string name, string address, Func<string, Stream> connect)
        {
            Name = name;
            Address = address;
            this.connect = connect;
        }

        public string Name { get; }
        public string Address { get; }

        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new BluetoothSocket(() => connect(uuid.ToString()));
    }

    public class BluetoothSocket : Java.Lang.Object
    {
        readonly Func<Stream> connect;
        Stream line;

        internal BluetoothSocket(Func<Stream> connect) { this.connect = connect; }

        public bool IsConnected => line?.CanRead == true;
        public Stream InputStream => line;
        public Stream OutputStream => line;

        public void Connect()
        {
            if (!BluetoothAdapter.DefaultAdapter.IsEnabled)
                throw new Java.IO.IOException("Bluetooth is off");
            line = new Java.IO.LineStream(connect() ?? throw new Java.IO.IOException("Service discovery failed"));
        }

        public void Close() => line?.Dispose();
    }
}
