/*
 * Checks view models against TestApp's fakes, with no pages involved. Queued dialog answers in
 * Choices and Prompts stand in for the user, and TestApp.Presenter.Shown tells which view models
 * are open. New AppPreferenceService instances read back what was saved, and TestDrive simulates
 * Modbus slaves whose registers and received requests the tests inspect. Each test starts TestApp
 * anew, shows a view model, drives its commands and asserts on properties, preferences, written
 * registers or shown dialog texts. ConnectedHome is the shared path for tests that need Home
 * connected to a simulated drive. The last tests cover texts, preference storage and value
 * converters on their own.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MivoVik.Core.Converters;
using MivoVik.Core.Data;
using MivoVik.Core.DataModel;
using MivoVik.Core.Services;
using MivoVik.Core.ViewModels;
using MivoVik.Droid.Converters;
using MvvmCross.Commands;
using MvvmCross.Converters;
using MvvmCross.UI;
using Xunit;

namespace MivoVik.Tests
{
    public class ViewModelTests
    {
        /// <summary>
        /// This is the serial device used throughout. Its Name is what the settings choice and
        /// ConnectedHome use, and its Identifier is what SaveCommand must store as the address.
        /// </summary>
        static readonly DeviceInfo Port = new DeviceInfo { DeviceType = DeviceType.SerialPort, Name = "ttyS1", Identifier = "/dev/ttyS1" };

        [Fact]
        public async Task SettingsCancelKeepsTheDeviceAndSaveStoresIt()
        {
            TestApp.Start(Port);
            var settings = await TestApp.Show<SettingsViewModel>();
            // The device list fills asynchronously, so the test waits for it before choosing.
            await TestApp.Until(() => settings.DeviceInfos != null);

            // With no choice queued, the pick leaves SelectedDevice null.
            await ((IMvxAsyncCommand)settings.ChooseDeviceCommand).ExecuteAsync();
            Assert.Null(settings.SelectedDevice);

            // Queuing the device's Name picks Port. Saving then stores its Identifier and its type
            // as an int, and closes the screen so it leaves Presenter.Shown.
            TestApp.Dialogs.Choices.Enqueue("ttyS1");
            await ((IMvxAsyncCommand)settings.ChooseDeviceCommand).ExecuteAsync();
            settings.SaveCommand.Execute();

            var preferences = new AppPreferenceService();
            Assert.Equal("/dev/ttyS1", preferences.GetConfig("SelectedDeviceAddress", ""));
            Assert.Equal((int)DeviceType.SerialPort, preferences.GetConfig("SelectedDeviceType", -1));
            Assert.DoesNotContain(settings, TestApp.Presenter.Shown);
        }

        [Fact]
        public async Task HomeUnitSwitchesAreKeptInPreferences()
        {
            TestApp.Start();
            var home = await TestApp.Show<HomeViewModel>();
            // One switch each moves both units to PSI and Fahrenheit. A second Home instance must
            // read them back from preferences.
            home.SwitchPressureUnitCommand.Execute();
            home.SwitchTemperatureCommand.Execute();

            var again = await TestApp.Show<HomeViewModel>();
            Assert.Equal(PressureUnit.PoundsPerSquareInch, again.DevicePressureUnit);
            Assert.Equal(TemperatureUnit.Fahrenheit, again.DeviceTemperatureUnit);

            // A second switch turns pressure back to Bar and stores it immediately as an int.
            again.SwitchPressureUnitCommand.Execute();
            Assert.Equal((int)PressureUnit.Bar, new AppPreferenceService().GetConfig("PressureUnit", -1));
        }

        /// <summary>Home connected to the drive on the saved serial port.</summary>
        static async Task<HomeViewModel> ConnectedHome(TestDrive drive)
        {
            // The device type and name are saved, and the drive is registered as the serial-port
            // device, before Home is shown, so ConnectCommand talks to this drive. The same
            // command run again disconnects, and the tests below rely on that.
            TestApp.Start();
            var preferences = new AppPreferenceService();
            preferences.SetConfig("SelectedDeviceType", (int)DeviceType.SerialPort);
            preferences.SetConfig("SelectedDeviceName", Port.Name);
            MvvmCross.Mvx.IoCProvider.RegisterSingleton<Core.Hal.Modbus.ModbusSerialPortDevice>(drive);
            var home = await TestApp.Show<HomeViewModel>();
            await ((IMvxAsyncCommand)home.ConnectCommand).ExecuteAsync();
            Assert.True(home.IsConnected);
            return home;
        }

        [Fact]
        public async Task HomeWritesATypedSetPointAndNothingOnCancelOrBadInput()
        {
            // Slave 0x0A is seeded with the registers Home reads. 0xFC10 starts at 80.
            var drive = new TestDrive().Slave(0x0A, (0x8100, 0), (0xFC00, 12), (0xFC01, 345), (0xFC10, 80), (0x7028, 75),
                (0x1004, 0), (0x7029, 0), (0xF607, 0), (0x1002, 0), (0x7021, 0), (0x1001, 0), (0x7005, 0), (0xC10A, 0),
                (0x8000, 0), (0x3000, 0), (0xFC0C, 0), (0xB001, 0), (0xB002, 0), (0xF015, 0));
            var home = await ConnectedHome(drive);
            // Bytes 2 and 3 of a Modbus request hold the starting register, so this counts
            // requests for 0x7028. The test uses that count to measure polling passes.
            int Passes() => drive.Requests.Count(r => r[2] == 0x70 && r[3] == 0x28);

            // A confirmed "7.5" must end up as 75 in 0xFC10, so the typed value is written times
            // ten.
            TestApp.Dialogs.Prompts.Enqueue(new PromptResult(true, "7.5"));
            await ((IMvxAsyncCommand)home.EditPsetCommand).ExecuteAsync();
            await TestApp.Until(() => drive.Slaves[0x0A][0xFC10] == 75);

            // A cancelled prompt and a non-numeric answer must write nothing. Waiting for at least
            // two more passes gives any such write time to arrive before exactly one write to
            // 0xFC10 is required.
            TestApp.Dialogs.Prompts.Enqueue(new PromptResult(false, "9"));
            await ((IMvxAsyncCommand)home.EditPsetCommand).ExecuteAsync();
            TestApp.Dialogs.Prompts.Enqueue(new PromptResult(true, "nine"));
            await ((IMvxAsyncCommand)home.EditPsetCommand).ExecuteAsync();
            var passes = Passes();
            await TestApp.Until(() => Passes() > passes + 1);
            Assert.Single(drive.Writes(0x0A), w => w.register == 0xFC10);

            // Running ConnectCommand on a connected Home disconnects it.
            await ((IMvxAsyncCommand)home.ConnectCommand).ExecuteAsync();
            Assert.False(home.IsConnected);
        }

        [Fact]
        public async Task HomeEndsMonitoringWhenADriveFailsMidPassAndStillDisconnects()
        {
            // Slave 0x14 gets the 29 registers 0x00 to 0x1C set to 0, plus three registers with
            // set values.
            var block = Enumerable.Range(0, 0x1D).Select(r => ((ushort)r, (ushort)0));
            var drive = new TestDrive().Slave(0x14, block.Concat(new (ushort, ushort)[] { (0x0197, 12), (0x0198, 345), (0x01F4, 800) }).ToArray());
            var home = await ConnectedHome(drive);

            // the drive goes silent: the next refresh of Zonch's buffered registers fails and throws
            int StatusReads() => drive.Requests.Count(r => r[2] == 0 && r[3] == 0x0E);
            // StatusReads counts requests starting at register 0x000E. Waiting for one sent after
            // the drive is removed ensures a failing pass has begun.
            var reads = StatusReads();
            drive.Bus.Drives.Clear();
            await TestApp.Until(() => StatusReads() > reads);
            // WhenAny returns the disconnect task only if it finishes within 30 seconds, so a hang
            // after the failure fails the test instead of blocking it.
            var disconnect = ((IMvxAsyncCommand)home.ConnectCommand).ExecuteAsync();
            Assert.Same(disconnect, await Task.WhenAny(disconnect, Task.Delay(30000)));
            Assert.False(home.IsConnected);
        }

        [Fact]
        public async Task MotorInfoShowsThePickedPhotoOnEveryLoad()
        {
            // Forms is initialised because PickedPhoto is read as a Forms StreamImageSource.
            Xamarin.Forms.Headless.HeadlessPlatform.Init();
            TestApp.Start();
            var photo = Path.Combine(Directory.CreateTempSubdirectory().FullName, "plate.jpg");
            File.WriteAllBytes(photo, new byte[] { 1, 2, 3 });
            // The picker returns the three-byte file's path for every request.
            Xamarin.Essentials.FilePicker.Host = what => Task.FromResult(photo);
            var motor = await TestApp.Show<MotoInfoViewModel>();
            await ((IMvxAsyncCommand)motor.PickPhotoCommand).ExecuteAsync();

            // Each of the two loads opens the source's stream anew and must get all three bytes,
            // so every load has to yield the whole photo again.
            for (int load = 0; load < 2; load++)
            {
                using var shown = await ((Xamarin.Forms.StreamImageSource)motor.PickedPhoto).Stream(System.Threading.CancellationToken.None);
                var bytes = new MemoryStream();
                await shown.CopyToAsync(bytes);
                Assert.Equal(new byte[] { 1, 2, 3 }, bytes.ToArray());
            }
        }

        [Fact]
        public async Task FeedbackRefusesDuplicateOversizedAndTooManyAttachments()
        {
            TestApp.Start();
            var feedback = await TestApp.Show<FeedbackViewModel>();
            var folder = Directory.CreateTempSubdirectory().FullName;
            // These are eleven small files, plus one file whose length is exactly the attachment
            // size limit.
            var files = Enumerable.Range(0, 11).Select(i => Path.Combine(folder, $"log{i}.txt")).ToList();
            files.ForEach(f => File.WriteAllText(f, "log"));
            var big = Path.Combine(folder, "big.bin");
            using (var stream = File.Create(big)) stream.SetLength(AppConstants.MaxAttachmentFileSize);
            // Picks come in this order: files[0], files[0] again, big, then files[1] to files[10],
            // for thirteen answers in all.
            var answers = new Queue<string>(new[] { files[0], files[0], big }.Concat(files.Skip(1)));
            Xamarin.Essentials.FilePicker.Host = what => Task.FromResult(answers.Dequeue());
            var add = (IMvxAsyncCommand)feedback.AddAttactmentCommand;

            // Of the first three adds, files[0] is accepted and its repeat is refused as already
            // listed. Big is refused with the size message, which shows the limit as "100.0 MB",
            // so a file exactly at MaxAttachmentFileSize is refused.
            for (int i = 0; i < 3; i++) await add.ExecuteAsync();
            Assert.Single(feedback.AttachmentFiles);
            Assert.Equal(new[] { feedback.StrAttachmentInList, string.Format(feedback.StrAttachLengthExceed, "100.0 MB") }, TestApp.Dialogs.Shown);

            while (answers.Count > 1) await add.ExecuteAsync();
            // This extra add is refused with the count message before any pick happens, which is
            // why files[10] is still queued at the end.
            await add.ExecuteAsync();
            Assert.Equal(AppConstants.MaxAttachmentCount, feedback.AttachmentFiles.Count);
            Assert.Equal(feedback.StrAttachCountExceed, TestApp.Dialogs.Shown.Last());
            Assert.Single(answers);
        }

        [Fact]
        public async Task PaymentTotalsFollowTheQuantities()
        {
            TestApp.Start();
            // SubTotal is 100 × 1 + 50 × 2 = 200 and Total is 217. After the second part goes to
            // three, SubTotal is 100 + 150 = 250 and Total is 271.25, which is SubTotal × 1.085 in
            // both cases.
            var parts = new List<ServicePart> { new ServicePart { Price = 100, Quantity = 1 }, new ServicePart { Quantity = 2, Price = 50 } };
            var payment = await TestApp.Show<PaymentViewModel, PaymentPageParameter>(new PaymentPageParameter { Data = parts, SerialNumber = 1 });
            Assert.Equal(200m, payment.SubTotal);
            Assert.Equal(217m, payment.Total);
            // Notifications are recorded only from here on, so the asserts see just those raised
            // by the quantity change.
            var raised = new List<string>();
            payment.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            parts[1].QuantityIncreaseCommand.Execute(null);
            Assert.Equal(250m, payment.SubTotal);
            Assert.Equal(271.25m, payment.Total);
            Assert.Contains(nameof(payment.Total), raised);
            Assert.Contains(nameof(payment.Shipping), raised);
        }

        [Fact]
        public void TextsAreLookedUpByViewModelAndByGlobalKey()
        {
            TestApp.Start();
            // The view model is built directly with the test navigation instead of being shown.
            // StrCancel must resolve to "Cancel", and StrDevice must be non-empty and differ from
            // the global "StrSave" text.
            var settings = new SettingsViewModel(TestApp.Navigation);
            Assert.Equal("Cancel", settings.StrCancel);
            Assert.False(string.IsNullOrEmpty(settings.StrDevice));
            Assert.NotEqual(settings.StrDevice, settings.TextManager.GetText("StrSave"));
        }

        [Fact]
        public void PreferencesAreKeptAcrossANewServiceInstance()
        {
            TestApp.Fresh();
            // Each value is written through its own instance and read through a third, so only
            // stored data can carry it across.
            new AppPreferenceService().SetConfig("ConnectedSerials", new List<string> { "12345" });
            new AppPreferenceService().SetConfig<string>("AppLatestVersionMd5", null);

            var preferences = new AppPreferenceService();
            Assert.Equal(new[] { "12345" }, preferences.GetConfig("ConnectedSerials", new List<string>()));
            // A stored null comes back as null rather than the "none" default. A key that was
            // never set, such as ShowStopButton, returns its default.
            Assert.Null(preferences.GetConfig("AppLatestVersionMd5", "none"));
            Assert.True(preferences.GetConfig("ShowStopButton", true));
            // Both the cache folder and the database file's folder must exist on disk.
            Assert.True(Directory.Exists(preferences.CachePath));
            Assert.True(Directory.Exists(Path.GetDirectoryName(preferences.GetLocalDatabasePath("x.db"))));
        }

        [Fact]
        public void ConvertersFollowTheirRules()
        {
            // The helper converts with the invariant culture and casts the result to string.
            string Convert(IMvxValueConverter converter, object value) => (string)converter.Convert(value, typeof(string), null, CultureInfo.InvariantCulture);

            // Error code 0 reads "No Error", int.MaxValue reads "?", and another code such as 27
            // reads "Error 27".
            Assert.Equal("No Error", Convert(new ErrorCodeConverter(), 0));
            Assert.Equal("?", Convert(new ErrorCodeConverter(), int.MaxValue));
            Assert.Equal("Error 27", Convert(new ErrorCodeConverter(), 27));
            Assert.Equal("PDF", Convert(new FileExtensionConverter(), "manual.pdf"));
            // 7.6 rounds up to 8 instead of being cut to 7, while an out-of-range value such as
            // -200000 shows "?".
            Assert.Equal("8", Convert(new FloatToIntConverter(), 7.6f));
            Assert.Equal("?", Convert(new FloatToIntConverter(), -200000f));
            Assert.Equal("12 Hours", Convert(new HourConverter(), 12));
            // HourConverter turns "12 Hours" back into 12 and maps "?" back to -1.
            Assert.Equal(12, new HourConverter().ConvertBack("12 Hours", typeof(int), null, CultureInfo.InvariantCulture));
            Assert.Equal(-1, new HourConverter().ConvertBack("?", typeof(int), null, CultureInfo.InvariantCulture));
            Assert.Equal("Service over due", Convert(new ServiceHourConverter(), -1));
            Assert.Equal("?", Convert(new PercentageConverter(), float.MinValue));
            // The text PercentageConverter produces for 0.5 must convert back to exactly 0.5.
            Assert.Equal(0.5f, new PercentageConverter().ConvertBack(Convert(new PercentageConverter(), 0.5f), typeof(float), null, CultureInfo.InvariantCulture));
            Assert.Equal("PSI", Convert(new PressureUnitStringConverter(), PressureUnit.PoundsPerSquareInch));
            Assert.Equal("℉", Convert(new TemperatureUnitStringConverter(), TemperatureUnit.Fahrenheit));
            // The error view is collapsed for code 0 and visible for a non-zero code such as 3.
            Assert.Equal(MvxVisibility.Collapsed, new ErrorViewVisibilityConverter().Convert(0, typeof(object), null, CultureInfo.InvariantCulture));
            Assert.Equal(MvxVisibility.Visible, new ErrorViewVisibilityConverter().Convert(3, typeof(object), null, CultureInfo.InvariantCulture));
        }
    }
}
