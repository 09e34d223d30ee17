/*
 * Runs the backend jobs end to end through the app's view models and services against a fresh
 * BackendServer that each test starts in its constructor. The four host settings are captured,
 * pointed at that server before TestApp.Start, and restored in Dispose. A recording browser and a
 * download manager that saves under the app data folder are registered in the IoC container. Tests
 * show screens with TestApp, run their commands, wait with TestApp.Until for work that finishes
 * later, and check both view model state and what the server recorded in server.State. Tests that
 * need a drive call ConnectedHome first, which leaves home connected for Dispose to disconnect.
 */
using System;
using System.Buffers.Text;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Acr.UserDialogs;
using MivoVik.Backend;
using MivoVik.Core;
using MivoVik.Core.DataModel;
using MivoVik.Core.Hal.Modbus;
using MivoVik.Core.Services;
using MivoVik.Core.ViewModels;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.WebBrowser;
using Newtonsoft.Json.Linq;
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xunit;
using static MivoVik.Core.ViewModels.BaseFileDownloadViewModel;

namespace MivoVik.Tests
{
    /// <summary>
    /// The backend jobs through the app's services and view models, with the service, web, voice
    /// and status hosts pointed at the replacement server as the host points them.
    /// </summary>
    public class BackendTests : IDisposable
    {
        readonly BackendServer server = new BackendServer();
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the hosts as they were
        /// before Point redirects them, and Dispose restores them from here.
        /// </summary>
        readonly string[] hosts = { AppConstants.ServicePaths.ServiceHost, AppConstants.ServicePaths.WebHost, AppConstants.ServicePaths.VoiceHost, AppConstants.ServicePaths.StatusHost };
        readonly Browser browser = new Browser();
        TestDrive drive;
        HomeViewModel home;

        public BackendTests()
        {
            server.Start();
            // Service, web and voice hosts take the full base URL while the status host takes only
            // its host name; they are set before TestApp.Start so the app starts against the
            // server.
            Point(server.BaseUrl, server.BaseUrl, server.BaseUrl, new Uri(server.BaseUrl).Host);
            TestApp.Start();
            Mvx.IoCProvider.RegisterSingleton<IMvxWebBrowserTask>(browser);
            // A download is saved as downloads/<last URL segment> in the app data folder, so a URL
            // ending in /a/b.pdf is stored as downloads/b.pdf.
            Mvx.IoCProvider.RegisterSingleton<IDownloadManager>(new DownloadManager
            {
                PathNameForDownloadedFile = f => Path.Combine(FileSystem.AppDataDirectory, "downloads", Path.GetFileName(new Uri(f.Url).LocalPath))
            });
        }

        /// <summary>
        /// The server goes first, so a disconnect here runs with no server to reach; a disconnect
        /// that does not finish within 30 seconds fails the test from Dispose.
        /// </summary>
        public void Dispose()
        {
            server.Dispose();
            Point(hosts);
            // home is null in tests that never connected, and the == true check skips them.
            if (home?.IsConnected == true) Assert.True(((IMvxAsyncCommand)home.ConnectCommand).ExecuteAsync().Wait(30000), "disconnect");
        }

        /// <summary>
        /// Assigns in the order service, web, voice, status, so callers must pass at least four
        /// values, otherwise indexing throws.
        /// </summary>
        static void Point(params string[] to) => (AppConstants.ServicePaths.ServiceHost, AppConstants.ServicePaths.WebHost,
            AppConstants.ServicePaths.VoiceHost, AppConstants.ServicePaths.StatusHost) = (to[0], to[1], to[2], to[3]);

        static ILocalDataService LocalData => Mvx.IoCProvider.Resolve<ILocalDataService>();

        /// <summary>
        /// The last entry of the presenter's list is the screen on top; this throws when nothing is
        /// shown.
        /// </summary>
        static object Shown => TestApp.Presenter.Shown[^1];

        async Task<IntroViewModel> Intro()
        {
            var intro = await TestApp.Show<IntroViewModel>();
            // ContinueCommand is not yet set when the screen is returned, so the command is
            // awaited into existence before any test uses it.
            await TestApp.Until(() => intro.ContinueCommand != null);
            return intro;
        }

        static Task Continue(IntroViewModel intro, int serial)
        {
            intro.SerialNumber = serial;
            return ((IMvxAsyncCommand)intro.ContinueCommand).ExecuteAsync();
        }

        /// <summary>Home connected to a Powtran drive whose serial 100231 the entry screen stored.</summary>
        async Task ConnectedHome()
        {
            await LocalData.PutSerialNumber(100231, "D");
            var preferences = new AppPreferenceService();
            preferences.SetConfig("SelectedDeviceType", (int)Core.Services.DeviceType.SerialPort);
            preferences.SetConfig("SelectedDeviceName", "ttyS1");
            // Slave 0x0A answers only the listed register and value pairs; 0xFC00 and 0xFC01 hold
            // 100 and 231, matching serial 100231 stored above, 0xF607 holds the uptime 1850 the
            // runtime test waits for, and 0x7004 and 0x702E hold 4321 and 2000, which the command
            // test checks.
            drive = new TestDrive().Slave(0x0A, (0x8100, 0), (0xFC00, 100), (0xFC01, 231), (0xFC10, 80), (0x7028, 75),
                (0x1004, 0), (0x7029, 60), (0xF607, 1850), (0x1002, 0), (0x7021, 0), (0x1001, 0), (0x7005, 0), (0xC10A, 0),
                (0x8000, 0), (0x3000, 0), (0xFC0C, 2200), (0xB001, 0), (0xB002, 0), (0xF015, 0), (0x7004, 4321), (0x702E, 2000));
            // The drive is registered before home is shown, so the connect below talks to it and
            // not to a real port.
            Mvx.IoCProvider.RegisterSingleton<ModbusSerialPortDevice>(drive);
            home = await TestApp.Show<HomeViewModel>();
            await ((IMvxAsyncCommand)home.ConnectCommand).ExecuteAsync();
            Assert.True(home.IsConnected);
        }

        [Fact]
        public async Task TheEntryScreenChecksASerialAndOpensHomeOrThePinPage()
        {
            var intro = await Intro();
            await Continue(intro, 100231);
            Assert.IsType<HomeViewModel>(Shown);

            // %22 and %7D are the URL encodings of a double quote and a closing brace, so the
            // start URL ends in the quoted serial "100318" followed by }.
            await Continue(intro, 100318);
            Assert.EndsWith("%22100318%22%7D", Assert.IsType<PinGeneratorViewModel>(Shown).StartUrl);
            Assert.Equal("X", await LocalData.GetCompressorModel(100318));

            // a record stored before models existed is given model "D" before any query sees it
            await LocalData.PutCompressorInfo(new CompressorInfo { SerialNumber = 100100 });
            // The record stored above has no model, yet a query by model "D" still finds it.
            Assert.Contains(100100, await new LocalDataService(new AppPreferenceService()).GetSerialNumbersByModel("D"));
        }

        [Fact]
        public async Task RegistrationByInvoiceStoresItsSerialAndOpensTheScreenForItsModel()
        {
            var registration = await TestApp.Show<CompressorRegistrationViewModel>();
            Assert.Equal("StepOne", registration.CurrentStep);

            registration.InvoiceNumber = "INV-24103";
            await ((IMvxAsyncCommand)registration.StepOneCommand).ExecuteAsync();
            // Navigation after step one happens after the command returns, hence the wait rather
            // than a direct check of Shown.
            await TestApp.Until(() => Shown is PinGeneratorViewModel);
            Assert.Equal("X", await LocalData.GetCompressorModel(100318));
        }

        [Fact]
        public async Task InverterizingListsTheContactsAndSerialsOfTheInvoice()
        {
            var inverterizing = await TestApp.Show<InverterizingViewModel>();
            inverterizing.InvoiceNumber = "INV-24017";
            // Execute does not return the loading task, so the test waits on ContactLoadState
            // instead.
            inverterizing.StepOneCommand.Execute(null);

            await TestApp.Until(() => inverterizing.ContactLoadState == LayoutState.Success);
            Assert.Equal(new[] { "John Doe", "Jane Smith" }, inverterizing.Contacts.Select(c => c.Name));
            Assert.Equal(new[] { "100231", "100232" }, inverterizing.Serials.Select(s => s.SerialNumber));
        }

        [Fact]
        public async Task ShipmentsOfASerialAreGroupedAndATrackingLinkOpens()
        {
            var shipments = await TestApp.Show<ShipmentsViewModel, int>(100231);
            var visible = new List<bool>();
            // Each value raised for ShipmentsVisible is recorded; Distinct().Single() being true
            // means it was raised at least once and never raised as false during the reload.
            shipments.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(shipments.ShipmentsVisible)) visible.Add(shipments.ShipmentsVisible); };
            await shipments.ReloadShipmentsCommand.ExecuteAsync();

            Assert.True(visible.Distinct().Single());
            // Groups come per serial first, then general part shipments, then compressors.
            Assert.Equal(new[] { shipments.StrShipmentsFor + "100231", shipments.StrShipmentsFor + "100232", shipments.StrGeneralPartShipments, shipments.StrCompressors },
                shipments.TransportationGroups.Select(g => g.Title));
            await ((IMvxAsyncCommand)shipments.TransportationGroups[0][0].OpenUrlCommand).ExecuteAsync();
            Assert.Equal(server.BaseUrl + "/track/SN-77120", browser.Urls.Single());
        }

        [Fact]
        public async Task ManualsErrorDocsTroubleshootingAndTutorialsDownloadAndOpen()
        {
            // Compressor "All" with an empty language lists both languages, while a named
            // compressor and language narrow the list to one file.
            await DownloadsAndOpens<DownloadManualViewModel>("All", "", "Operation_Manual_EN.pdf", "Operation_Manual_ES.pdf");
            await DownloadsAndOpens<TutorialViewModel>("All", "", "Filter_Change_EN.mp4", "Filter_Change_ES.mp4");
            await DownloadsAndOpens<ErrorExplainViewModel>("Powtran", "en", "Powtran_Error_Codes_EN.pdf");
            await DownloadsAndOpens<TroubleShootingViewModel>("ENC", "es", "ENC_Troubleshooting_ES.pdf");
        }

        async Task DownloadsAndOpens<T>(string compressor, string language, params string[] names) where T : BaseFileDownloadViewModel
        {
            var screen = await TestApp.Show<T, FileFilterParameters>(new FileFilterParameters { CompressorType = compressor, Language = language });
            var open = screen.OpenFileCommand;
            var asked = 0;
            // Counts CanExecuteChanged raises, which are expected at least once per file as
            // downloads finish.
            open.CanExecuteChanged += (s, e) => asked++;

            // Files is null until the list loads, so == true keeps the wait going instead of
            // failing on null.
            await TestApp.Until(() => screen.Files?.All(f => f.Status == DownloadFileStatus.COMPLETED) == true);
            Assert.Equal(names, screen.Files.Select(f => f.FileName));
            Assert.True(asked >= names.Length);
            foreach (var file in screen.Files)
            {
                await ((IMvxAsyncCommand)open).ExecuteAsync(file);
                var opened = ((TestMediaService)Mvx.IoCProvider.Resolve<IMediaService>()).Opened;
                Assert.Equal(file.LocalPath, opened);
                // The opened local file must hold the same body the server serves for that file
                // name.
                Assert.Equal((string)server.State["files"].Single(f => (string)f["fileName"] == file.FileName)["body"], File.ReadAllText(opened));
            }
        }

        [Fact]
        public async Task FeedbackWithAnAttachmentAndTheLogsReachesTheServer()
        {
            // An archived log is written where the app collects logs, so it is expected among the
            // zip entries.
            var archives = Directory.CreateDirectory(Path.Combine(new AppPreferenceService().LogFolderPath, "archives")).FullName;
            File.WriteAllText(Path.Combine(archives, "app.1.log"), "connect failed");
            var attachment = Path.Combine(FileSystem.AppDataDirectory, "noise.txt");
            File.WriteAllText(attachment, "rattle at 7 bar");
            // The attachment is written first because the stub picker only returns files that
            // exist; every pick gets this one path.
            FilePicker.Host = what => Task.FromResult(attachment);
            var feedback = await TestApp.Show<FeedbackViewModel>();
            await ((IMvxAsyncCommand)feedback.AddAttactmentCommand).ExecuteAsync();
            (feedback.FeedbackSubject, feedback.FeedbackContent, feedback.FeedbackContact) = ("Noise", "Loud", "me@x.example");
            await ((IMvxAsyncCommand)feedback.SubmitFeedBackCommand).ExecuteAsync();

            var sent = server.State["feedback"].Single();
            // The contact is appended to the content on its own line, and the source is sent as
            // APP.
            Assert.Equal(("APP", "Loud\nContact: me@x.example"), ((string)sent["source"], (string)sent["content"]));
            using var zip = new ZipArchive(new MemoryStream(Convert.FromBase64String((string)sent["file"])));
            // The zip must contain these three names and may contain more.
            Assert.Subset(zip.Entries.Select(e => e.Name).ToHashSet(), new HashSet<string> { "app.1.log", "CompressorData.db", "noise.txt" });
            // A successful submit closes the feedback screen.
            Assert.DoesNotContain(feedback, TestApp.Presenter.Shown);
        }

        [Fact]
        public async Task TheTicketPageOpensForAPickedSerialAndACancelledPickSendsNothing()
        {
            await LocalData.PutSerialNumber(100231, "D");
            // The queued answer picks serial 100231 when Home asks which compressor the ticket is
            // for.
            TestApp.Dialogs.Choices.Enqueue("100231");
            await ((IMvxAsyncCommand)(await TestApp.Show<HomeViewModel>()).GotoRoboServPageCommand).ExecuteAsync();
            Assert.Equal(server.BaseUrl + "/ticket/T5001", Assert.IsType<WebBrowserViewModel>(Shown).StartUrl);

            var loadings = TestApp.Dialogs.Loading.Count;
            // Parameters with no serial give the cancelled case, after which the screen closes by
            // itself.
            var cancelled = await TestApp.Show<SelfDiagnosticViewModel, SelfDiagnosticParameters>(new SelfDiagnosticParameters());
            await TestApp.Until(() => !TestApp.Presenter.Shown.Contains(cancelled));
            await TestApp.Show<SelfDiagnosticViewModel, SelfDiagnosticParameters>(new SelfDiagnosticParameters { SerialNumber = 100231 });
            // loadings was read before both diagnostics, and the check that follows shows that the
            // cancelled one added no loading entries and the second one added exactly a show
            // followed by a hide.
            await TestApp.Until(() => browser.Urls.Count == 1 && TestApp.Dialogs.Loading.Count >= loadings + 2);
            Assert.Equal(server.BaseUrl + "/ticket/T5002", browser.Urls[0]);
            Assert.Equal(new[] { true, false }, TestApp.Dialogs.Loading.Skip(loadings));
        }

        [Fact]
        public async Task TheUpdateCheckOffersTheServersNewerVersion()
        {
            // The server's version is raised before Home is shown, so the check made on showing
            // sees a newer one.
            server.State["appVersions"][0]["version"] = "1.2.0";
            await TestApp.Show<HomeViewModel>();
            var updates = (TestSoftwareUpdateService)Mvx.IoCProvider.Resolve<ISoftwareUpdateService>();

            await TestApp.Until(() => updates.Offered != null);
            Assert.Equal("1.2.0", updates.Offered.Version);
            // The download URL carries Android because the stub reports that platform.
            Assert.StartsWith(server.BaseUrl + "/app/Android/", updates.Offered.DownloadUrl);
        }

        [Fact]
        public async Task QueuedCommandsRunOnTheDriveAndAreReportedBack()
        {
            await ConnectedHome();
            // The server queues two commands for this serial, and the count reaching 2 means both
            // ran on the drive.
            await TestApp.Until(() => home.ExecutedCount == 2);
            await Mvx.IoCProvider.Resolve<ISyncDataService>().SyncDatabase();

            Assert.Equal(2200, drive.Slaves[0x0A][0x702E]);
            // 4321 is the value preset at 0x7004 and 2200 the value now at 0x702E; ordering makes
            // the check independent of the order in which results are reported.
            Assert.Equal(new[] { ("9001", "4321"), ("9002", "2200") },
                server.State["commandResults"].Select(r => ((string)r["id"], (string)r["Data_Error_Returned_1"])).OrderBy(r => r));
            Assert.DoesNotContain(server.State["commands"], c => (string)c["Compressor_Serial"] == "100231");
            // Once reported, the commands leave the server's queue and the pending count drops
            // back to 0.
            await TestApp.Until(() => home.ExecutedCount == 0);
        }

        [Fact]
        public async Task RuntimeDataAndMilestonesSyncAndTheOrderPageOpens()
        {
            await ConnectedHome();
            await TestApp.Until(() => home.UpTime == 1850);
            // Changing the register and waiting for 1851 shows that home keeps polling the drive
            // rather than reading it once.
            drive.Slaves[0x0A][0xF607] = 1851;
            await TestApp.Until(() => home.UpTime == 1851);
            await Mvx.IoCProvider.Resolve<ISyncDataService>().SyncDatabase();
            drive.Slaves[0x0A][0xF607] = 1852;
            // storing the serial again, as every connect does, keeps the id the sync stored
            await LocalData.PutSerialNumber(100231, "D");
            // The sync assigned this id; storing the serial again must not clear it.
            Assert.Equal("5jq9L0bi", await LocalData.GetSerialIdBySerialNumber(100231));

            await TestApp.Until(() => home.HoursLeftToService == 148);
            Assert.Equal("4/2027", home.ServiceOverDueDate);
            Assert.Contains(server.State["runtimeData"], r => (string)r["serialID"] == "5jq9L0bi" && (float)r["pressure"] == 7.5f);
            await ((IMvxAsyncCommand)home.GotoOrderPageCommand).ExecuteAsync();
            var page = Assert.IsType<WebBrowserViewModel>(Shown).StartUrl;
            // The page URL is decoded before comparing, so the expected query carries the serial
            // id in plain JSON.
            Assert.Equal(server.BaseUrl + "/io/modules/?route=product&action=service-parts&params={\"id\":\"5jq9L0bi\",\"sender\":\"SMARTCOM\"}", HttpUtility.UrlDecode(page));
        }

        [Fact]
        public async Task APaymentQuoteIsSubmittedAndItsPageOpened()
        {
            // Parts are fetched for serial 100231 at 2000 hours and passed into the payment screen
            // as its data.
            var parts = await Mvx.IoCProvider.Resolve<IRemoteDataService>().GetServiceParts(100231, 2000);
            var payment = await TestApp.Show<PaymentViewModel, PaymentPageParameter>(new PaymentPageParameter { Data = parts, SerialNumber = 100231 });
            (payment.PoNumber, payment.CustomerEmail, payment.ShipTo, payment.BillTo) = ("PO-7", "buyer@harbor.example", "Dock 4 & 5", "HQ");
            await ((IMvxAsyncCommand)payment.SubmitCommand).ExecuteAsync();

            var quote = server.State["quotes"].Single();
            Assert.Equal((string)quote["PaymentPage"], browser.Urls.Single());
            // The view model's subtotal must equal the quote's item total, and the ship-to text,
            // ampersand included, must arrive unchanged; a new quote is sent as unpaid.
            Assert.Equal((186.5m, 186.5m, "PO-7", "Dock 4 & 5", false), (payment.SubTotal, (decimal)quote["itemtotal"], (string)quote["ponum"], (string)quote["shipto"], (bool)quote["paid"]));
        }

        [Fact]
        public async Task TheAppStartRegistersVoiceWithTheServersToken()
        {
            // The app's token must be a three-part dot-separated token whose base64url payload
            // carries the jti of the single token the server issued.
            await TestApp.Until(() => server.State["voiceTokens"] is JArray { Count: 1 } issued && App.IsTwilioRegistered
                && App.TwilioAccessToken?.Split('.') is { Length: 3 } token
                && Encoding.UTF8.GetString(Base64Url.DecodeFromChars(token[1])).Contains((string)issued[0]["jti"]));
        }

        [Fact]
        public async Task TheWatchdogRunsWithTheSyncAndAStoppedPollEndsQuietly()
        {
            var watchDog = Mvx.IoCProvider.Resolve<IWatchDogService>();
            string expired = null;
            // A timeout of 0 makes the item expire on the watchdog's next check, whose message
            // starts with the task name.
            var stalled = watchDog.AddWatchItem("stalled stage", 0, message => expired = message);
            var sync = Mvx.IoCProvider.Resolve<ISyncDataService>();
            await TestApp.Until(() => expired != null);
            watchDog.RemoveWatchItem(stalled);
            Assert.StartsWith("Task name: stalled stage", expired);

            var stop = new CancellationTokenSource();
            // Cancelling right after the poll starts must end it without an exception, which
            // awaiting it here checks.
            var polling = sync.PollSyncDatabase(stop.Token);
            stop.Cancel();
            await polling;
        }

        [Fact]
        public async Task AnUnknownSerialAnEmptyInvoiceAndAServerThatIsDown()
        {
            var intro = await Intro();
            await Continue(intro, 999999);
            var registration = await TestApp.Show<CompressorRegistrationViewModel>();
            await ((IMvxAsyncCommand)registration.StepOneCommand).ExecuteAsync();
            // The unknown serial and the empty invoice each give one dialog, in this order, and
            // neither navigates.
            Assert.Equal(new[] { "Invalid serial number", "Invoice number is required" }, TestApp.Dialogs.Shown);

            server.Dispose();
            await Continue(intro, 100231);
            // With the server down, continuing with a serial stores neither the serial nor an id.
            Assert.Empty(await LocalData.GetAllSerialNumbers());
            Assert.Null(await LocalData.GetSerialIdBySerialNumber(100231));
            await LocalData.PutSerialId(100231, "5jq9L0bi");
            await LocalData.PutInverterId(100231, 0x0A);
            // A failed sales tax lookup gives null rather than throwing.
            Assert.Null(await Mvx.IoCProvider.Resolve<IPaymentService>().GetSalesTax("C100", true));
            registration.InvoiceNumber = "INV-24017";
            await ((IMvxAsyncCommand)registration.StepOneCommand).ExecuteAsync();
            // With the serial's ids stored locally, step one reaches StepThree even with the
            // server down.
            Assert.Equal("StepThree", registration.CurrentStep);
            var loadings = TestApp.Dialogs.Loading.Count;
            var manuals = await TestApp.Show<DownloadManualViewModel, FileFilterParameters>(new FileFilterParameters { CompressorType = "All", Language = "" });
            // A show and a hide of the loading indicator mark the failed load; the list stays null
            // and the screen stays on top.
            await TestApp.Until(() => TestApp.Dialogs.Loading.Count == loadings + 2);
            Assert.Null(manuals.Files);
            Assert.Equal(manuals, Shown);

            var feedback = await TestApp.Show<FeedbackViewModel>();
            await ((IMvxAsyncCommand)feedback.SubmitFeedBackCommand).ExecuteAsync();
            // Submitting while the server is down hides the loading indicator and leaves the
            // feedback screen open.
            Assert.False(TestApp.Dialogs.Loading.Last());
            Assert.Equal(feedback, Shown);
        }

        /// <summary>
        /// Records each URL instead of opening a browser, so tests can check what would have been
        /// opened.
        /// </summary>
        class Browser : IMvxWebBrowserTask
        {
            public List<string> Urls { get; } = new List<string>();
            public void ShowWebPage(string url) => Urls.Add(url);
        }

    }
}
