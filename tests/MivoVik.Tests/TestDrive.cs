using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using InverterSimulator;
using MivoVik.Core.Hal.Modbus;

namespace MivoVik.Tests
{
    /// <summary>Test-side transport to a simulated bus: hands each frame to the bus whole and records it.</summary>
    public class TestDrive : ModbusSerialPortDevice
    {
        readonly Queue<byte> received = new Queue<byte>();
        public InverterBus Bus { get; } = new InverterBus("test");
        /// <summary>The registers of each drive on the bus, by slave address.</summary>
        public Dictionary<byte, Dictionary<ushort, ushort>> Slaves => Bus.Drives.ToDictionary(d => d.Address, d => d.Registers);
        /// <summary>Command registers every drive clears once it has taken the write; the echo then carries 0.</summary>
        public HashSet<ushort> SelfClearing { get; } = new HashSet<ushort>();
        readonly List<byte[]> requests = new List<byte[]>();
        /// <summary>The frames written so far, as a copy: the app's loop may be writing while a test looks.</summary>
        public List<byte[]> Requests { get { lock (requests) return requests.ToList(); } }

        public TestDrive Slave(byte address, params (ushort register, ushort value)[] registers)
        {
            var drive = new InverterDrive(address);
            foreach (var (register, value) in registers) drive.Registers[register] = value;
            Bus.Drives.Add(drive);
            return this;
        }

        public IEnumerable<(ushort register, ushort value)> Writes(byte address) => Requests
            .Where(r => r[0] == address && r[1] == 6).Select(r => ((ushort)(r[2] << 8 | r[3]), (ushort)(r[4] << 8 | r[5])));

        public override void WriteBytes(byte[] frame)
        {
            lock (requests) requests.Add(frame);
            Bus.Drives.ForEach(d => d.SelfClearing.UnionWith(SelfClearing));
            lock (received) Array.ForEach(Bus.Answer(frame) ?? new byte[0], received.Enqueue);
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
