/*
 * Tests ModbusSlave's RTU framing over a TestDrive: the exact bytes of a request, decoding of the
 * registers in a reply, a single-register write, an exception reply for an unknown register and a
 * timeout when no slave answers.
 */
using System.Threading.Tasks;
using MivoVik.Core.Hal.Modbus;
using Xunit;
using static MivoVik.Core.Hal.Modbus.ModbusResponse;

namespace MivoVik.Tests
{
    public class ModbusTests
    {
        /// <summary>
        /// Resets the shared static container before each test.
        /// </summary>
        public ModbusTests() => TestApp.Fresh();

        [Fact]
        public async Task ReadsAndWritesHoldingRegistersInRtuFrames()
        {
            var drive = new TestDrive().Slave(1, (0x0000, 300), (0x0001, 7));
            var slave = new ModbusSlave(drive, 1, 1000);

            var read = await slave.SendFixedSizeCommandAsync(ModbusFunctionCode.ReadHoldingRegisters, 0x0000, 2);
            // Slave 1, function 3, start 0x0000, count 2, followed by the two CRC bytes in the RTU
            // order, low byte first.
            Assert.Equal(new byte[] { 1, 3, 0, 0, 0, 2, 0xC4, 0x0B }, drive.Requests[0]);
            Assert.Equal(ErrorCode.NoError, read.Error);
            Assert.Equal(300, read.ValueAt<int>(0));
            Assert.Equal(7, read.ValueAt<int>(1));
            // a one-register reply's byte count 2 first looks like a short frame, whose CRC fails
            var blocking = slave.SendFixedSizeCommand(ModbusFunctionCode.ReadHoldingRegisters, 0x0000, 1);
            Assert.Equal((ErrorCode.NoError, 300), (blocking.Error, blocking.ValueAt<int>(0)));

            // WriteSingleRegister carries the value 42 where a read carries a count. The assert
            // after it checks that register 1 of slave 1 now holds 42.
            var write = await slave.SendFixedSizeCommandAsync(ModbusFunctionCode.WriteSingleRegister, 0x0001, 42);
            Assert.Equal(ErrorCode.NoError, write.Error);
            Assert.Equal(42, drive.Slaves[1][1]);
        }

        [Fact]
        public async Task ReportsExceptionRepliesAndTimeouts()
        {
            var drive = new TestDrive().Slave(1, (0x0000, 300));

            // Slave 1 defines only register 0x0000, so a read at 0x0100 comes back as an exception
            // reply, reported as InvalidRegisterAddress.
            var unknownRegister = await new ModbusSlave(drive, 1, 1000).SendFixedSizeCommandAsync(ModbusFunctionCode.ReadHoldingRegisters, 0x0100, 1);
            Assert.Equal(ErrorCode.InvalidRegisterAddress, unknownRegister.Error);

            // No drive on the bus has address 9, so the bus gives no answer and nothing reaches
            // the receive queue. The slave reports ResponseTimeout instead of throwing.
            var silentSlave = await new ModbusSlave(drive, 9, 1000).SendFixedSizeCommandAsync(ModbusFunctionCode.ReadHoldingRegisters, 0x0000, 1);
            Assert.Equal(ErrorCode.ResponseTimeout, silentSlave.Error);
        }
    }
}
