/*
 * Unit tests of the inverter families, run against in-memory drives instead of a real bus. Each
 * test builds a TestDrive with one slave address and a few register values, then checks the scaled
 * readings, the registers the writes leave behind and the order of the stop writes. The
 * constructor resets the shared app container before every test.
 */
using System.Linq;
using System.Threading.Tasks;
using MivoVik.Core.Data;
using MivoVik.Core.Exceptions;
using MivoVik.Core.Services;
using Xunit;

namespace MivoVik.Tests
{
    public class InverterTests
    {
        /// <summary>
        /// A new container and app folder for each test, because the container is static and would
        /// otherwise carry services over between tests.
        /// </summary>
        public InverterTests() => TestApp.Fresh();

        /// <summary>
        /// An Enc drive at slave 0x28. 0x041D holds the pressure set point in tenths: the stored 80
        /// reads back as 8, and the write test below turns 7.5 into 75. 0x010F and 0x1E00 start at
        /// 0 so that the stop test can see what gets written to them.
        /// </summary>
        static TestDrive Enc() => new TestDrive().Slave(0x28, (0x0F01, 220), (0x0F02, 400), (0x041A, 600), (0x702E, 75),
            (0x041D, 80), (0x7002, 5400), (0x0C08, 5000), (0x0426, 12), (0x0427, 345), (0x0428, 0), (0x010F, 0), (0x1E00, 0), (0x7030, 1200));

        /// <summary>
        /// A Powtran drive at slave 0x0A. 0xF00B and 0x2000 start at 0 so that the stop test can
        /// follow the writes made to them.
        /// </summary>
        static TestDrive Powtran() => new TestDrive().Slave(0x0A, (0x8100, 0), (0x7028, 75), (0x7021, 5000), (0x1001, 4990),
            (0xF00B, 0), (0x2000, 0));

        [Fact]
        public async Task ProviderPicksTheRegisteredTypeWhoseDriveAnswers()
        {
            // Enc608AsyncInverter is registered first, but only a Powtran drive is on the bus, so
            // the provider has to pass over the families that get no answer.
            var provider = new InverterProviderService();
            provider.RegisterInverterType(typeof(Enc608AsyncInverter));
            provider.RegisterInverterType(typeof(PowtranInverter));
            provider.RegisterInverterType(typeof(ZonchInverter));

            Assert.IsType<PowtranInverter>(await provider.ResolveInverterAsync(Powtran()));
        }

        [Fact]
        public async Task EncScalesByItsGaugeRangeAndStoresTheSetPointScaled()
        {
            var drive = Enc();
            var enc = new Enc608Inverter(drive);
            // RatedPower and VoltageRange are asserted only after this call, so InitialseMonitor
            // is what fills them.
            await enc.InitialseMonitor();

            Assert.Equal(22f, enc.RatedPower);
            Assert.Equal(300, enc.VoltageRange);
            Assert.Equal(7.5f, await enc.ReadPressure());
            Assert.Equal(8f, await enc.ReadPressureSet());
            Assert.Equal(540f, await enc.ReadDcVoltage());
            Assert.Equal(50f, await enc.ReadMomentaryFrequency());
            Assert.Equal(12345, await enc.ReadSerialNumber());

            // A round trip through the register: 7.5 is stored as 75 in 0x041D, and reading the
            // set point back gives 7.5 again.
            await enc.WritePressureSet(7.5f);
            Assert.Equal(75, drive.Slaves[0x28][0x041D]);
            Assert.Equal(7.5f, await enc.ReadPressureSet());
        }

        [Fact]
        public async Task PowtranScalesPressureAndFrequencies()
        {
            // Unlike the Enc test, there is no InitialseMonitor call before these readings.
            var powtran = new PowtranInverter(Powtran());

            Assert.Equal(7.5f, await powtran.ReadPressure());
            Assert.Equal(50f, await powtran.ReadAverageFrequency());
            Assert.Equal(49.9f, await powtran.ReadMomentaryFrequency());
        }

        [Fact]
        public async Task ZonchReadsItsBlocksWithScalingAndRunningState()
        {
            // Registers 0 to 0x1C at slave 0x14, all zero, so the four values set below are the
            // only nonzero ones the Zonch reads see.
            var block = Enumerable.Range(0, 0x1D).Select(r => ((ushort)r, (ushort)0)).ToArray();
            block[0x02].Item2 = 5000;
            block[0x07].Item2 = 750;
            block[0x0D].Item2 = 253;
            block[0x1C].Item2 = 1;
            var zonch = new ZonchInverter(new TestDrive().Slave(0x14, block));

            Assert.Equal(50f, await zonch.ReadAverageFrequency());
            Assert.Equal(7.5f, await zonch.ReadPressure());
            Assert.Equal(25, await zonch.ReadTemperature());
            Assert.True(await zonch.ReadCompressorRunningState());
        }

        [Fact]
        public async Task StopSequencesFollowTheWriteEchoes()
        {
            var drive = Powtran();
            // Marking 0xF00B as self-clearing makes the drive echo 0 after taking the write. Under
            // that condition the expected sequence is 4 to 0xF00B, then 5 to 0x2000, then 0 to
            // 0xF00B.
            drive.SelfClearing.Add(0xF00B);
            await new PowtranInverter(drive).SetCompressorRunningState(false);
            Assert.Equal(new (ushort, ushort)[] { (0xF00B, 4), (0x2000, 5), (0xF00B, 0) }, drive.Writes(0x0A));

            drive = Enc();
            drive.SelfClearing.Add(0x010F);
            await new Enc608Inverter(drive).SetCompressorRunningState(false);
            Assert.Equal(new (ushort, ushort)[] { (0x010F, 2), (0x1E00, 6), (0x010F, 0) }, drive.Writes(0x28));

            // a drive that never takes the stop request gets no stop command
            drive = Powtran();
            // 0xF00B is not self-clearing here, so the echo never shows the request as taken. The
            // test expects exactly 20 writes to slave 0x0A and none to 0x2000.
            await new PowtranInverter(drive).SetCompressorRunningState(false);
            Assert.Equal(20, drive.Writes(0x0A).Count());
            Assert.DoesNotContain(drive.Writes(0x0A), w => w.register == 0x2000);
        }

        [Fact]
        public async Task EncDetectsPowerOffAfterARunOfUptimeTimeouts()
        {
            // A TestDrive with no slaves never answers, so every read times out. The first ten
            // uptime reads return 0, and the eleventh throws CompressorPowerOffException.
            var enc = new Enc608Inverter(new TestDrive());
            for (int i = 0; i < 10; i++)
            {
                Assert.Equal(0, await enc.ReadUptime());
            }
            await Assert.ThrowsAsync<CompressorPowerOffException>(() => enc.ReadUptime());
        }
    }
}
