using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivoVik.Core.Hal.Modbus;
using MivoVik.Core.Services;

namespace MivoVik.Tests
{
    /// <summary>
    /// Test-side transport with Modbus RTU slaves behind it: answers FC3 and FC6 from register
    /// tables, an exception 2 for an unknown register, and nothing for an unknown slave.
    /// </summary>
    public class TestDrive : ModbusSerialPortDevice
    {
        readonly Queue<byte> received = new Queue<byte>();
        public Dictionary<byte, Dictionary<ushort, ushort>> Slaves { get; } = new Dictionary<byte, Dictionary<ushort, ushort>>();
        /// <summary>Command registers the drive clears once it has taken the write; the echo then carries 0.</summary>
        public HashSet<ushort> SelfClearing { get; } = new HashSet<ushort>();
        public List<byte[]> Requests { get; } = new List<byte[]>();

        public TestDrive Slave(byte address, params (ushort register, ushort value)[] registers)
        {
            Slaves[address] = registers.ToDictionary(r => r.register, r => r.value);
            return this;
        }

        public IEnumerable<(ushort register, ushort value)> Writes(byte address) => Requests
            .Where(r => r[0] == address && r[1] == 6).Select(r => ((ushort)(r[2] << 8 | r[3]), (ushort)(r[4] << 8 | r[5])));

        public override void WriteBytes(byte[] frame)
        {
            Requests.Add(frame);
            if (!Slaves.TryGetValue(frame[0], out var registers) || Crc16.ModRtuCrc(frame, 8) != 0) return;
            ushort register = (ushort)(frame[2] << 8 | frame[3]), value = (ushort)(frame[4] << 8 | frame[5]);
            var reply = new List<byte> { frame[0], frame[1] };
            var wanted = Enumerable.Range(register, frame[1] == 3 ? value : 1).Select(r => (ushort)r).ToList();
            if (!wanted.All(registers.ContainsKey))
            {
                reply[1] |= 0x80;
                reply.Add(2);
            }
            else if (frame[1] == 3)
            {
                reply.Add((byte)(value * 2));
                wanted.ForEach(r => reply.AddRange(new[] { (byte)(registers[r] >> 8), (byte)registers[r] }));
            }
            else
            {
                registers[register] = SelfClearing.Contains(register) ? (ushort)0 : value;
                reply.AddRange(new[] { frame[2], frame[3], (byte)(registers[register] >> 8), (byte)registers[register] });
            }
            var crc = Crc16.ModRtuCrc(reply.ToArray(), reply.Count);
            reply.AddRange(new[] { (byte)crc, (byte)(crc >> 8) });
            lock (received) reply.ForEach(received.Enqueue);
        }

        public override int AvaliableBytes { get { lock (received) return received.Count; } }
        public override bool IsConnected => true;
        public override bool Avaliable => true;
        public override string Name => "test drive";
        public override void Connect() { }
        public override Task ConnectAsync() => Task.CompletedTask;
        public override void Disconnect() { }
        public override Task DisconnectAsync() => Task.CompletedTask;
        public override byte ReadByte() { lock (received) return received.Dequeue(); }
        public override Task<byte> ReadByteAsync() => Task.FromResult(ReadByte());
        public override void WriteByte(byte b) => throw new NotSupportedException("frames are written whole");
    }
}
