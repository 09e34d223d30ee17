/*
 * Tests the app's start through MainActivity and the CyviRix board binding that the app opens
 * serial ports with. Each test instance resets the container and registers its own CyviRixJava for
 * the CyviRix Java class, so that a new CyviRix() reaches that board. Launch is also used by
 * SimulatorTests to bring the app up before driving it.
 */
using System.Threading.Tasks;
using Android.App;
using Com.Dorvifen.Sdk;
using Dorvifen.Board;
using InverterSimulator;
using Java.Interop;
using MivoVik.Core.Hal.Modbus;
using MivoVik.Core.Services;
using MivoVik.Forms.Droid;
using MivoVik.Forms.UI.Views;
using MvvmCross;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;
using Xunit;

namespace MivoVik.Tests
{
    /// <summary>The app's start through its launcher activity, and the board binding it opens serial ports with.</summary>
    public class StartTests
    {
        /// <summary>
        /// One board per test instance. The serial test attaches its bus line to this board.
        /// </summary>
        readonly CyviRixJava board = new CyviRixJava();

        public StartTests()
        {
            TestApp.Fresh();
            JniType.Register("com/dorvifen/sdk/CyviRix", () => board);
        }

        /// <summary>Creates the launcher activity as the host does, and waits for the app start's screen.</summary>
        internal static async Task<NavigationPage> Launch()
        {
            // Keeps the previous Application so that the wait below only succeeds on a new app
            // object, not on one left over from an earlier launch.
            var before = Application.Current;
            new Instrumentation().CallActivityOnCreate(new MainActivity(), null);
            // TestApp.Until polls every 20 ms and fails the test after 30 seconds if the app never
            // shows a NavigationPage.
            await TestApp.Until(() => Application.Current != before && Application.Current.MainPage is NavigationPage);
            return (NavigationPage)Application.Current.MainPage;
        }

        [Fact]
        public async Task MainActivityShowsTheEntryScreen()
        {
            var navigation = (await Launch()).Navigation;
            Assert.IsType<IntroView>(Assert.Single(navigation.NavigationStack));
        }

        [Fact]
        public void BoardCallsReachTheBoardAndReturnItsState()
        {
            var sdk = new CyviRix();
            // A value set on IO 7 is read back through GetIO from the board's stored state.
            Assert.True(sdk.SetIO(7, 1));
            Assert.Equal(1, sdk.GetIO(7, 0));
            sdk.SetBackLight(new MainActivity(), 120);
            Assert.Equal(120, sdk.BackLight.IntValue());
            // The SDK's UniqueID must be the one that the registered board reports.
            Assert.Equal(board.GetUniqueID(), sdk.UniqueID);
        }

        [Fact]
        public async Task SetupGivesTheCoreASerialDeviceOnTheBoardsLine()
        {
            // A drive at address 1 with register 0x10 holding 42, reached through an InverterLine
            // attached at /dev/ttySAC2.
            var bus = new InverterBus("serial:/dev/ttySAC2", new InverterDrive(1) { Registers = { [0x10] = 42 } });
            board.Attach("/dev/ttySAC2", new InverterLine(bus));
            await Launch();
            var preferences = Mvx.IoCProvider.Resolve<IAppPreferenceService>();
            // Selects the serial port by name only. Unlike SimulatorTests.Choose, no device
            // address is stored.
            preferences.SetConfig(AppConstants.ConfigKeys.KeySelectedDeviceType, (int)DeviceType.SerialPort);
            preferences.SetConfig(AppConstants.ConfigKeys.KeySelectedDeviceName, "/dev/ttySAC2");

            var hardware = Mvx.IoCProvider.Resolve<IHardwareService>();
            var slave = new ModbusSlave(await hardware.ResolveIoDevice(), 1, 1000);
            Assert.Equal(42, (await slave.SendFixedSizeCommandAsync(ModbusFunctionCode.ReadHoldingRegisters, 0x10, 1)).ValueAt<int>(0));
            await slave.SendFixedSizeCommandAsync(ModbusFunctionCode.WriteSingleRegister, 0x10, 7);
            // The bus indexer takes the slave address and then the register, and shows the 7
            // written above.
            Assert.Equal(7, bus[1, 0x10]);
            // Releases the serial device at the end of the test.
            await hardware.DisposeActiveConnection();
        }
    }
}
