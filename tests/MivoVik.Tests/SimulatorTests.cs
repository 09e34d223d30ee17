/*
 * End-to-end compressor tests through the app as the launcher activity starts it, using simulated
 * buses loaded once for the whole class. The static constructor wires every loaded bus to one
 * shared board. Each test instance resets the container and registers that board for the CyviRix
 * Java class, then launches the app through StartTests.Launch. Choose, Detect and Show stand in
 * for the Settings screen, device detection and navigation. Because Buses is static, any test that
 * changes a drive's registers or power state restores them before it ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Dorvifen.Board;
using InverterSimulator;
using Java.Interop;
using MivoVik.Core;
using MivoVik.Core.Data;
using MivoVik.Core.Exceptions;
using MivoVik.Core.Services;
using MivoVik.Core.ViewModels;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Xamarin.Forms;
using Xunit;
using Application = Xamarin.Forms.Application;

namespace MivoVik.Tests
{
    /// <summary>Compressor jobs through the app as the host starts it, on the simulated drives of drives.json.</summary>
    public class SimulatorTests
    {
        // wired once: the Bluetooth and BLE adapters are the process's own
        static readonly CyviRixJava Board = new CyviRixJava();
        /// <summary>
        /// Keyed by "kind:address" strings such as "serial:/dev/ttySAC1". Tests read a bus out of
        /// it by that key.
        /// </summary>
        static readonly Dictionary<string, InverterBus> Buses = Simulation.Load();
        /// <summary>
        /// Runs once per class, so every bus is attached to Board before the first test.
        /// </summary>
        static SimulatorTests() => Simulation.Wire(Buses.Values, Board.Attach);

        public SimulatorTests()
        {
            TestApp.Fresh();
            // Calls to new CyviRix() on the app side get this shared Board, which already has the
            // buses attached.
            JniType.Register("com/dorvifen/sdk/CyviRix", () => Board);
        }

        static IHardwareService Hardware => Mvx.IoCProvider.Resolve<IHardwareService>();

        /// <summary>Stores the device of a bus as Settings does.</summary>
        static void Choose(string bus)
        {
            // The key is split only at the first colon, so a Bluetooth address keeps its own
            // colons: "bluetooth:00:11:22:33:44:55" gives the kind "bluetooth" and the address
            // "00:11:22:33:44:55".
            var (kind, at) = (bus.Split(':', 2)[0], bus.Split(':', 2)[1]);
            var preferences = Mvx.IoCProvider.Resolve<IAppPreferenceService>();
            // "serial" maps to SerialPort and "ble" to BluetoothLE. Any other kind is stored as
            // Bluetooth.
            preferences.SetConfig(AppConstants.ConfigKeys.KeySelectedDeviceType,
                (int)(kind == "serial" ? DeviceType.SerialPort : kind == "ble" ? DeviceType.BluetoothLE : DeviceType.Bluetooth));
            // The device name and the device address are both set to the same address part of the
            // key.
            preferences.SetConfig(AppConstants.ConfigKeys.KeySelectedDeviceName, at);
            preferences.SetConfig(AppConstants.ConfigKeys.KeySelectedDeviceAddress, at);
        }

        static async Task<IInverter> Detect(string bus)
        {
            Choose(bus);
            // The device is resolved only after Choose has stored the choice, then handed to the
            // provider to pick the inverter family.
            return await Mvx.IoCProvider.Resolve<IInverterProviderService>().ResolveInverterAsync(await Hardware.ResolveIoDevice());
        }

        static async Task<T> Show<T>() where T : IMvxViewModel
        {
            await TestApp.Navigation.Navigate<T>();
            var navigation = Application.Current.MainPage.Navigation;
            // An open modal page takes precedence over the top of the navigation stack. The page's
            // BindingContext is the view model returned.
            return (T)(navigation.ModalStack.LastOrDefault() ?? navigation.NavigationStack.Last()).BindingContext;
        }

        [Fact]
        public async Task EachFamilyIsDetectedOnItsTransportAndReadWithItsScaling()
        {
            // Each entry's readings follow the order given in the comment: pressure, set point,
            // temperature, DC voltage, momentary frequency, power and up-time.
            await StartTests.Launch();
            // pressure, set point, temperature, DC voltage, momentary frequency, power, up-time
            var families = new (string Bus, Type Type, float[] Readings)[]
            {
                ("serial:/dev/ttySAC1", typeof(Enc608Inverter), new[] { 7.12f, 8, 80, 548, 50, 18.6f, 8760 }),
                ("bluetooth:00:11:22:33:44:55", typeof(Enc608AsyncInverter), new[] { 7.1f, 8, 82, 545, 49.8f, 15.2f, 5120 }),
                ("ble:7d3e5a10-0c1f-4b6e-9a2d-3f4c5b6a7e81", typeof(Enc608SyncInverter), new[] { 6.95f, 8, 79, 552, 50, 17.1f, 2310 }),
                ("bluetooth:00:11:22:33:44:66", typeof(PowtranInverter), new[] { 7.2f, 8, 79, 552, 49.9f, 17.5f, 8760 }),
                ("ble:7d3e5a10-0c1f-4b6e-9a2d-3f4c5b6a7e82", typeof(PowtranPmInverter), new[] { 7f, 8, 81, 546, 48, 16, 4380 }),
                ("serial:/dev/ttySAC2", typeof(ZonchInverter), new[] { 7.05f, 8, 80, 550, 49.5f, 16.8f, 9120 }),
            };
            foreach (var (bus, type, readings) in families)
            {
                var inverter = await Detect(bus);
                Assert.IsType(type, inverter);
                await inverter.InitialseMonitor();
                Assert.Equal(readings, new[] { await inverter.ReadPressure(), await inverter.ReadPressureSet(), await inverter.ReadTemperature(),
                    await inverter.ReadDcVoltage(), await inverter.ReadMomentaryFrequency(), await inverter.ReadCurrentPowerConsumption(), await inverter.ReadUptime() });
                Assert.True(await inverter.ReadCompressorRunningState());
                // Releases the current bus so that the next family's detection opens its own
                // connection.
                await Hardware.DisposeActiveConnection();
            }
        }

        [Fact]
        public async Task SettingsListsTheSimulatedDevicesAndSavesTheChoiceAndSyncInterval()
        {
            await StartTests.Launch();
            var settings = await Show<SettingsViewModel>();
            await TestApp.Until(() => settings.DeviceInfos != null);
            // Every bus's address part, the text after the first colon of its key, must appear
            // among the listed device identifiers.
            Assert.Subset(settings.DeviceInfos.Select(d => d.Identifier).ToHashSet(), Buses.Keys.Select(k => k.Split(':', 2)[1]).ToHashSet());

            settings.SelectedDevice = settings.DeviceInfos.Single(d => d.Identifier == "7d3e5a10-0c1f-4b6e-9a2d-3f4c5b6a7e82");
            settings.SyncInterval = 10;
            settings.SaveCommand.Execute();
            Assert.Equal((DeviceType.BluetoothLE, settings.SelectedDevice.Identifier), (Hardware.CurrentDevice.DeviceType, Hardware.CurrentDevice.Identifier));
            // 30 is only the fallback if the key is missing, so reading back 10 shows that the
            // save stored the interval.
            Assert.Equal(10, Mvx.IoCProvider.Resolve<IAppPreferenceService>().GetConfig(AppConstants.ConfigKeys.KeyCommandSyncInterval, 30));
        }

        [Fact]
        public async Task HomeShowsTheDriveWritesItsSetPointStopsItAndDisconnects()
        {
            // The drive is fetched before launch so that the test can check its registers and
            // reset them in the finally block.
            var drive = Buses["bluetooth:00:11:22:33:44:55"].Drive(30);
            await StartTests.Launch();
            Choose("bluetooth:00:11:22:33:44:55");
            Mvx.IoCProvider.Resolve<IAppPreferenceService>().SetConfig(AppConstants.ConfigKeys.KeyCommandSyncInterval, 10);
            var home = await Show<HomeViewModel>();
            // The finally block puts 0x041D back to 80 and 0x1E00 back to 0, because the bus is
            // shared with later tests through the static Buses.
            try
            {
                await ((IMvxAsyncCommand)home.ConnectCommand).ExecuteAsync();
                await TestApp.Until(() => home.CompressorRunning);
                Assert.Equal(new[] { 7.1f, 8, 82, 545, 49.8f, 49.8f, 15.2f, 5120, 3050, 0 }, new[] { home.Pressure, home.PressureSet, home.Temperature,
                    home.DcVoltage, home.AverageFrequency, home.MomentaryFrequency, home.CurrentPowerConsumption, home.UpTime, home.LastErrorHappened, home.ErrorCode });
                Assert.Equal(DcVoltageStatus.Normal, home.DcVoltageStatus);
                Assert.Equal(10, Mvx.IoCProvider.Resolve<ISyncDataService>().SyncInterval);

                // Queues the answer that the set-point prompt will dequeue. The value "7.5" should
                // then reach register 0x041D as 75.
                TestApp.Dialogs.Prompts.Enqueue(new PromptResult(true, "7.5"));
                await ((IMvxAsyncCommand)home.EditPsetCommand).ExecuteAsync();
                await TestApp.Until(() => home.PressureSet == 7.5f);
                Assert.Equal(75, drive.Registers[0x041D]);

                home.StopCompressorCommand.Execute();
                // The stop is confirmed once 0x1E00 holds 6, the same stop value the Enc sequence
                // in InverterTests expects.
                await TestApp.Until(() => drive.Registers[0x1E00] == 6);

                // Running ConnectCommand while connected disconnects, and the button text goes
                // back to "Connect".
                await ((IMvxAsyncCommand)home.ConnectCommand).ExecuteAsync();
                Assert.False(home.IsConnected);
                Assert.Equal(home.TextManager.GetText("Connect"), home.ConnectButtonText);
            }
            finally
            {
                (drive.Registers[0x041D], drive.Registers[0x1E00]) = (80, 0);
            }
        }

        [Fact]
        public async Task ADriveThatStopsAnsweringIsTakenAsPoweredOff()
        {
            var bus = Buses["serial:/dev/ttySAC1"];
            await StartTests.Launch();
            var inverter = await Detect(bus.Name);
            Assert.Equal(8760, await inverter.ReadUptime());
            // The bus stops answering, so the next ten up-time reads return 0 and the eleventh
            // throws, as in the InverterTests run.
            bus.PoweredOff = true;
            try
            {
                for (int i = 0; i < 10; i++) Assert.Equal(0, await inverter.ReadUptime());
                await Assert.ThrowsAsync<CompressorPowerOffException>(() => inverter.ReadUptime());
            }
            finally
            {
                // The bus is shared through the static Buses, so it is powered back on and its
                // connection released before other tests use it.
                bus.PoweredOff = false;
                await Hardware.DisposeActiveConnection();
            }
        }

        [Fact]
        public async Task HomeOffersRetryWhenTheDeviceNeverAnswers()
        {
            // A bus with no drives attached at /dev/ttySAC0, so nothing ever answers there. The
            // failed connect leaves the home screen disconnected and offering Retry.
            Simulation.Wire(new[] { new InverterBus("serial:/dev/ttySAC0") }, Board.Attach);
            await StartTests.Launch();
            Choose("serial:/dev/ttySAC0");
            var home = await Show<HomeViewModel>();
            await ((IMvxAsyncCommand)home.ConnectCommand).ExecuteAsync();
            Assert.False(home.IsConnected);
            Assert.Equal(home.TextManager.GetText("Retry"), home.ConnectButtonText);
        }
    }
}
