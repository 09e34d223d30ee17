/*
 * Drives the app's Xamarin.Forms pages on the headless platform. StartForms brings up the test
 * app, the Forms app and a page presenter, navigates to Home and returns the root NavigationPage.
 * All walks the logical tree from any element, and Texts and Tap build on it: Texts reads every
 * label and button caption, and Tap clicks the one button with a given caption. The tests then act
 * through taps, view model commands or properties. They check which page was pushed, which view
 * model it is bound to, what texts are shown, or what a popup panel returns and stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivoVik.Core.DataModel;
using MivoVik.Core.Services;
using MivoVik.Core.ViewModels;
using MivoVik.Forms.UI;
using MivoVik.Forms.UI.Controls;
using MivoVik.Forms.UI.Views;
using MvvmCross;
using MvvmCross.Forms.Presenters;
using MvvmCross.Presenters;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Headless;
using Xunit;

namespace MivoVik.Tests
{
    public class UiTests
    {
        /// <summary>The app with its Forms pages on a headless platform, showing Home.</summary>
        static async Task<NavigationPage> StartForms()
        {
            // The steps run in this order so that the Forms page presenter registered here is
            // already in place when Home is navigated to. The final cast relies on the Forms app's
            // MainPage being a NavigationPage once Home is shown.
            HeadlessPlatform.Init();
            TestApp.Start();
            new FormsApp();
            Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(new MvxFormsPagePresenter(typeof(FormsApp).Assembly));
            await TestApp.Navigation.Navigate<HomeViewModel>();
            return (NavigationPage)Application.Current.MainPage;
        }

        /// <summary>
        /// This is a pre-order walk: the element itself comes first, then the full walk of each
        /// logical child in turn. For example, a page holding a layout that holds a label yields
        /// the page, then the layout, then the label.
        /// </summary>
        static IEnumerable<Element> All(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All));

        /// <summary>
        /// Labels and buttons give their Text and every other element gives null through the
        /// as-cast. Nulls are then dropped, so a label or button whose Text is null is left out as
        /// well.
        /// </summary>
        static string[] Texts(Element element) =>
            All(element).Select(e => e is Label l ? l.Text : (e as Button)?.Text).Where(t => t != null).ToArray();

        /// <summary>
        /// Single throws when no button, or more than one button, carries the caption, so an
        /// ambiguous tap fails the test. SendClicked runs the button's click handling without any
        /// renderer.
        /// </summary>
        static void Tap(Element element, string text) =>
            ((IButtonController)All(element).OfType<Button>().Single(b => b.Text == text)).SendClicked();

        [Fact]
        public async Task EveryScreenIsItsPageBoundToItsViewModel()
        {
            // pushed is set by the NavigationPage's Pushed event, so after each navigation it
            // holds the newest page.
            Page pushed = null;
            (await StartForms()).Pushed += (s, e) => pushed = e.Page;
            // The file pages get their download list through IRemoteFileService, and NoFiles makes
            // that list empty. One filter value then serves all four file pages.
            Mvx.IoCProvider.RegisterSingleton<IRemoteFileService>(new NoFiles());
            var files = new BaseFileDownloadViewModel.FileFilterParameters { CompressorType = "All", Language = "" };
            var screens = new (Func<Task>, Type)[]
            {
                (() => TestApp.Navigation.Navigate<IntroViewModel>(), typeof(IntroView)),
                (() => TestApp.Navigation.Navigate<CompressorRegistrationViewModel>(), typeof(CompressorRegistrationView)),
                (() => TestApp.Navigation.Navigate<InverterizingViewModel>(), typeof(InverterizingView)),
                (() => TestApp.Navigation.Navigate<MotoInfoViewModel>(), typeof(MotoInfoView)),
                (() => TestApp.Navigation.Navigate<SettingsViewModel>(), typeof(SettingsView)),
                (() => TestApp.Navigation.Navigate<FeedbackViewModel>(), typeof(FeedbackView)),
                (() => TestApp.Navigation.Navigate<ShipmentsViewModel, int>(0), typeof(ShipmentsView)),
                (() => TestApp.Navigation.Navigate<DownloadManualViewModel, BaseFileDownloadViewModel.FileFilterParameters>(files), typeof(DownloadManualView)),
                (() => TestApp.Navigation.Navigate<ErrorExplainViewModel, BaseFileDownloadViewModel.FileFilterParameters>(files), typeof(ErrorExplainView)),
                (() => TestApp.Navigation.Navigate<TroubleShootingViewModel, BaseFileDownloadViewModel.FileFilterParameters>(files), typeof(TroubleShootingView)),
                (() => TestApp.Navigation.Navigate<TutorialViewModel, BaseFileDownloadViewModel.FileFilterParameters>(files), typeof(TutorialView)),
                (() => TestApp.Navigation.Navigate<WebBrowserViewModel, string>("https://service.example"), typeof(WebBrowserView)),
                (() => TestApp.Navigation.Navigate<PinGeneratorViewModel, string>("https://service.example"), typeof(PinGeneratorView)),
                (() => TestApp.Navigation.Navigate<PdfReaderViewModel, string>("manual.pdf"), typeof(PdfReaderView)),
                (() => TestApp.Navigation.Navigate<PaymentViewModel, PaymentPageParameter>(new PaymentPageParameter
                    { Data = new List<ServicePart> { new ServicePart { ProductName = "Filter", Price = 10, Quantity = 1 } }, SerialNumber = 1 }), typeof(PaymentView)),
                (() => TestApp.Navigation.Navigate<SelfDiagnosticViewModel, SelfDiagnosticParameters>(new SelfDiagnosticParameters { SerialNumber = 1 }), typeof(SelfDiagnosticView)),
                (() => TestApp.Navigation.Navigate<CallViewModel, VoiceCallParameters>(new VoiceCallParameters()), typeof(CallView)),
            };
            // Each pair is a navigation and the page type it must push. The bound view model's
            // type name is the page name with View replaced by ViewModel, for example
            // ShipmentsView expects ShipmentsViewModel.
            foreach (var (show, pageType) in screens)
            {
                await show();
                Assert.IsType(pageType, pushed);
                Assert.Equal(pageType.Name.Replace("View", "ViewModel"), pushed.BindingContext.GetType().Name);
                // The payment screen opened with one part. Adding a second must change the parts
                // list's HeightRequest to the two-part value 2 * 36 * 3 = 216.
                if (pushed is PaymentView payment)
                {
                    payment.ViewModel.ServiceParts.Add(new ServicePart());
                    Assert.Equal(2 * 36 * 3, payment.FindByName<ListView>("ServicePartsCollection").HeightRequest);
                }
            }
        }

        /// <summary>The file pages' download list, empty here, since no backend runs in these tests.</summary>
        class NoFiles : IRemoteFileService
        {
            /// <summary>
            /// Each call returns an already completed task holding a new empty list, whatever
            /// forceReload is.
            /// </summary>
            public Task<List<ResourceFile>> RetriveAllFiles(bool forceReload) => Task.FromResult(new List<ResourceFile>());
        }

        [Fact]
        public async Task HomeButtonPushesItsPageAndClosePopsIt()
        {
            var navigationPage = await StartForms();
            var home = (HomeView)navigationPage.CurrentPage;

            // The tap targets the Home button captioned with the view model's feedback string. The
            // push is expected without any awaiting, so CurrentPage is checked right away.
            Tap(home, home.ViewModel.StrFeedback);
            var feedback = Assert.IsType<FeedbackView>(navigationPage.CurrentPage);
            Assert.Equal("Tell Us", feedback.Title);

            // Closing pops asynchronously, so the test waits until Home is current again and then
            // requires Home to be the only page left on the stack.
            feedback.ViewModel.CloseCommand.Execute();
            await TestApp.Until(() => navigationPage.CurrentPage == home);
            Assert.Single(navigationPage.Navigation.NavigationStack);
        }

        [Fact]
        public async Task HomeTextsFollowTheReadings()
        {
            // WebHost is shared static state. Its old value is saved here and restored as soon as
            // Home has started.
            var webHost = AppConstants.ServicePaths.WebHost;
            AppConstants.ServicePaths.WebHost = "http://127.0.0.1"; // reachable: Home starts without an alert
            var home = (HomeView)(await StartForms()).CurrentPage;
            // The alert area is found as the parent of its OK button. Its visibility is read now,
            // before any alert has been raised.
            var alert = (VisualElement)All(home).OfType<Button>().Single(b => b.Text == "OK").Parent;
            var hiddenWithoutAlert = !alert.IsVisible;
            AppConstants.ServicePaths.WebHost = webHost;
            // Before any reading arrives, a "?" is among the shown texts.
            Assert.Contains("?", Texts(home));

            // Readings set on the view model update the bound texts: 564 appears as given, a "400"
            // appears with it, and an uptime of 1200 shows as "1200 Hours".
            home.ViewModel.DcVoltage = 564;
            home.ViewModel.UpTime = 1200;
            Assert.Contains("564", Texts(home));
            Assert.Contains("400", Texts(home));
            Assert.Contains("1200 Hours", Texts(home));

            // Tapping Bar switches the pressure unit, after which "PSI" is shown.
            Tap(home, "Bar");
            Assert.Contains("PSI", Texts(home));

            // The tuple checks both states at once: the alert was hidden at start and is visible
            // after ShowAlert.
            home.ViewModel.ShowAlert("Input voltage low", "380 V");
            Assert.Equal((true, true), (hiddenWithoutAlert, alert.IsVisible));
        }

        [Fact]
        public async Task CallPanelReturnsTheTypedNumberAndKeepsIt()
        {
            await StartForms();
            var localData = Mvx.IoCProvider.Resolve<ILocalDataService>();
            // Serial 4321 is given a serial ID, and the result must report that ID rather than the
            // number.
            await localData.PutSerialNumber(4321, "D");
            await localData.PutSerialId(4321, "sn-4321");

            // This call is not awaited. It opens the panel as a popup, and its task completes only
            // after OK is tapped.
            var parameters = Mvx.IoCProvider.Resolve<IVoiceCallHelperService>().GetVoiceCallParameters();
            var panel = (PrepareToCallPanel)PopupHost.Shown.Last();
            // The panel is ready for input once its BindingContext has become the panel itself.
            await TestApp.Until(() => panel.BindingContext == panel);
            var pickers = All(panel.Content).OfType<Picker>().ToArray();
            // The first picker takes the serial and the second takes the reason at index 1, which
            // must come back as "Buy parts". The phone number is typed into the ComboBox's Entry.
            pickers[0].SelectedItem = 4321;
            pickers[1].SelectedIndex = 1;
            All(panel.Content).OfType<ComboBox>().Single().Children.OfType<Entry>().Single().Text = "5550100";
            Tap(panel.Content, "OK");

            // After OK, the result carries the typed number, the stored serial ID and the reason.
            // The number is kept as the only stored phone number, and the panel has left
            // PopupHost.Shown.
            var result = await parameters;
            Assert.Equal("5550100", result.CallerPhoneNumber);
            Assert.Equal("sn-4321", result.SerialId);
            Assert.Equal("Buy parts", result.CallReason);
            Assert.Equal(new[] { "5550100" }, await localData.GetStoredPhoneNumbers());
            Assert.DoesNotContain(panel, PopupHost.Shown);
        }
    }
}
