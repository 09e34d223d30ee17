// Stand-in for the compressors' inverters: Modbus RTU slaves answering from register tables in drives.json; a bus is named by its transport as "serial:<port path>", "bluetooth:<MAC>" or "ble:<peripheral GUID>".
using System;
using System.BluetoothLe;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using Android.Bluetooth;

namespace InverterSimulator
{
    /// <summary>One simulated drive: a slave address and its holding registers.</summary>
    public class InverterDrive
    {
        public InverterDrive(byte address, string name = null)
        {
            Address = address;
            Name = name ?? $"drive {address}";
        }

        public byte Address { get; }
        public string Name { get; }
        public Dictionary<ushort, ushort> Registers { get; } = new Dictionary<ushort, ushort>();
        /// <summary>Command registers the drive clears once it has taken a write; the echo then carries 0.</summary>
        public HashSet<ushort> SelfClearing { get; } = new HashSet<ushort>();
        /// <summary>A drive without power answers nothing.</summary>
        public bool PoweredOff { get; set; }
    }

    /// <summary>The drives on one line. Answers one request frame at a time and keeps what is written.</summary>
    public class InverterBus
    {
        readonly object gate = new object();

        public InverterBus(string name, params InverterDrive[] drives)
        {
            Name = name;
            Drives = drives.ToList();
        }

        public string Name { get; }
        public List<InverterDrive> Drives { get; }

        /// <summary>Switches every drive on the line off or on, as the compressor's main switch does.</summary>
        public bool PoweredOff
        {
            get => Drives.All(d => d.PoweredOff);
            set { foreach (var d in Drives) d.PoweredOff = value; }
        }

        public InverterDrive Drive(byte address) => Drives.FirstOrDefault(d => d.Address == address);

        /// <summary>A register as the drive holds it; setting it is a change made at the drive itself.</summary>
        public ushort this[byte address, ushort register]
        {
            get { lock (gate) return Drive(address).Registers[register]; }
            set { lock (gate) Drive(address).Registers[register] = value; }
        }

        /// <summary>
        /// The reply to an 8-byte request: read holding registers (3) or write single register (6, echoed with the
        /// value the register holds afterwards); an exception reply for another function (1), a bad count (3) or an
        /// unknown register (2). Null, i.e. silence, for another length, a bad CRC, or no powered drive at the address.
        /// </summary>
        public byte[] Answer(byte[] request)
        {
            if (request?.Length != 8 || Crc(request, 8) != 0) return null;
            byte function = request[1];
            ushort register = (ushort)(request[2] << 8 | request[3]), value = (ushort)(request[4] << 8 | request[5]);
            int count = function == 3 ? value : 1;
            var reply = new List<byte> { request[0], function };
            lock (gate)
            {
                var drive = Drive(request[0]);
                if (drive == null || drive.PoweredOff) return null;
                var table = drive.Registers;
                byte error = function != 3 && function != 6 ? (byte)1 : count < 1 || count > 125 ? (byte)3
                    : Enumerable.Range(register, count).All(r => r <= ushort.MaxValue && table.ContainsKey((ushort)r)) ? (byte)0 : (byte)2;
                if (error != 0)
                {
                    reply[1] |= 0x80;
                    reply.Add(error);
                }
                else if (function == 3)
                {
                    reply.Add((byte)(count * 2));
                    for (int r = register; r < register + count; r++) reply.AddRange(new[] { (byte)(table[(ushort)r] >> 8), (byte)table[(ushort)r] });
                }
                else
                {
                    table[register] = drive.SelfClearing.Contains(register) ? (ushort)0 : value;
                    reply.AddRange(new[] { request[2], request[3], (byte)(table[register] >> 8), (byte)table[register] });
                }
            }
            var crc = Crc(reply.ToArray(), reply.Count);
            reply.AddRange(new[] { (byte)crc, (byte)(crc >> 8) });
            return reply.ToArray();
        }

        /// <summary>CRC-16/Modbus (reflected 0xA001, start 0xFFFF), sent low byte first; a whole valid frame gives 0.</summary>
        public static ushort Crc(byte[] data, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++) crc = (crc & 1) != 0 ? (ushort)(crc >> 1 ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }
    }

    /// <summary>
    /// A byte stream to a bus, as a serial line or a socket gives: the bytes written are gathered into requests
    /// (resynchronising past bytes that make no valid frame) and each reply is queued whole for reading.
    /// </summary>
    public class InverterLine : Stream
    {
        readonly List<byte> sent = new List<byte>();
        readonly Queue<byte> received = new Queue<byte>();

        public InverterLine(InverterBus bus) => Bus = bus;

        public InverterBus Bus { get; }
        public int Available { get { lock (received) return received.Count; } }
        /// <summary>How long Read waits for a first byte, in ms; it then returns 0.</summary>
        public override int ReadTimeout { get; set; } = 100;
        public override bool CanRead => true;
        public override bool CanWrite => true;
        public override bool CanSeek => false;
        public override bool CanTimeout => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public override void Write(byte[] buffer, int offset, int count)
        {
            lock (sent)
            {
                sent.AddRange(new ArraySegment<byte>(buffer, offset, count));
                while (sent.Count >= 8)
                {
                    var frame = sent.GetRange(0, 8).ToArray();
                    if (InverterBus.Crc(frame, 8) != 0)
                    {
                        sent.RemoveAt(0);
                        continue;
                    }
                    sent.RemoveRange(0, 8);
                    var reply = Bus.Answer(frame);
                    if (reply == null) continue;
                    lock (received)
                    {
                        foreach (var b in reply) received.Enqueue(b);
                        Monitor.PulseAll(received);
                    }
                }
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            lock (received)
            {
                if (received.Count == 0) Monitor.Wait(received, ReadTimeout);
                int n = Math.Min(count, received.Count);
                for (int i = 0; i < n; i++) buffer[offset + i] = received.Dequeue();
                return n;
            }
        }

        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }

    public static class Simulation
    {
        public static string DefaultPath => Path.Combine(Path.GetDirectoryName(typeof(Simulation).Assembly.Location), "drives.json");

        /// <summary>
        /// Reads a data file (drives.json beside this assembly by default): a list of buses { "bus": name, "drives": [
        /// { "address", "name", "registers": { "0x1B02": value }, "selfClearing": [ "0x010F" ] } ] }. Keyed by bus name.
        /// </summary>
        public static Dictionary<string, InverterBus> Load(string path = null)
        {
            var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
            using var document = JsonDocument.Parse(File.ReadAllText(path ?? DefaultPath), options);
            return document.RootElement.EnumerateArray()
                .Select(bus => new InverterBus(bus.GetProperty("bus").GetString(), bus.GetProperty("drives").EnumerateArray().Select(ReadDrive).ToArray()))
                .ToDictionary(bus => bus.Name, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Puts the buses where the app looks for them: a "serial:" bus on the board's line at its path (given to serial),
        /// a "bluetooth:" bus as a bonded device whose serial port socket is a line to it, and a "ble:" bus in range as a
        /// peripheral with a UART-like service (the UConnect module's GUIDs) whose write characteristic answers on its read one.
        /// </summary>
        public static void Wire(IEnumerable<InverterBus> buses, Action<string, Stream> serial)
        {
            foreach (var bus in buses)
            {
                var (kind, at, name) = (bus.Name.Split(':', 2)[0], bus.Name.Split(':', 2)[1], bus.Drives.FirstOrDefault()?.Name);
                if (kind == "serial")
                    serial(at, new InverterLine(bus));
                else if (kind == "bluetooth")
                    BluetoothAdapter.DefaultAdapter.Bond(new BluetoothDevice(name, at, uuid => new InverterLine(bus)));
                else if (kind == "ble")
                {
                    Characteristic read = new(Guid.Parse("00031201-0000-1000-8000-00805F9B0130")), write = new(Guid.Parse("00031202-0000-1000-8000-00805F9B0130"));
                    write.Written = bytes => { if (bus.Answer(bytes) is byte[] reply) read.Notify(reply); };
                    BluetoothLE.Current.Adapter.AddPeripheral(new Device(Guid.Parse(at), name, new Service(Guid.Parse("0003ABCD-0000-1000-8000-00805F9B0131"), read, write)));
                }
            }
        }

        static InverterDrive ReadDrive(JsonElement entry)
        {
            var drive = new InverterDrive(entry.GetProperty("address").GetByte(), entry.TryGetProperty("name", out var name) ? name.GetString() : null);
            foreach (var register in entry.GetProperty("registers").EnumerateObject()) drive.Registers[Hex(register.Name)] = register.Value.GetUInt16();
            if (entry.TryGetProperty("selfClearing", out var clearing))
                foreach (var register in clearing.EnumerateArray()) drive.SelfClearing.Add(Hex(register.GetString()));
            return drive;
        }

        static ushort Hex(string text) => Convert.ToUInt16(text, 16);
    }
}
