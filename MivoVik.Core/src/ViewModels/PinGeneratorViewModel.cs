/*
 * A web page screen that opens a fixed form page and optionally pre-fills the compressor serial.
 * It adds a "Contact us" button that asks the voice call service for call settings and opens the
 * call screen. The finished URL is passed to WebBrowserViewModel.Prepare, which sets StartUrl.
 */
using System.Net;
using System.Threading.Tasks;

using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;

using MivoVik.Core.DataModel;
using MivoVik.Core.Services;

namespace MivoVik.Core.ViewModels
{
    public class PinGeneratorViewModel : WebBrowserViewModel
    {
        public PinGeneratorViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
            ExtraButtons.Add(new ButtonModel(text: "Contact us", command: new MvxAsyncCommand(async () => await InitiateCall())));
        }

        public override void Prepare(string parameter)
        {
            string url = @"https://www.appsheet.com/start/YOUR_APPSHEET_APP_ID" +
                     @"#appName=YOUR_APPSHEET_APP_NAME&page=form&row=&table=LOG_PIN_Generator" +
                     @"&view=Generate+PIN";
            if (!string.IsNullOrEmpty(parameter))
            {
                // Builds a small JSON object keyed "serial compressor" with the parameter as its
                // value. The parameter is inserted as is, then URL-encoded so the JSON can travel
                // as one query value.
                var defaults = @"{""serial compressor"":""" + parameter + @"""}";
                Logger.Info($"Defaults to SmartComX: {defaults}");
                defaults = WebUtility.UrlEncode(defaults);
                url += @"&defaults=" + defaults;
            }
            base.Prepare(url);
        }

        private async Task InitiateCall()
        {
            // If the service returns null, no navigation happens and the button has no visible
            // effect.
            var param = await Mvx.IoCProvider.Resolve<IVoiceCallHelperService>().GetVoiceCallParameters();
            if (param != null)
            {
                NavigationService.Navigate<CallViewModel, VoiceCallParameters>(param);
            }
        }

    }
}
