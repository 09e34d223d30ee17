/*
 * Opens a self-diagnostic web page for one compressor. When ViewAppeared runs without a serial, it
 * lets the user pick one of the locally stored serials. It then asks the remote data service for a
 * redirect URL, opens that URL in the platform browser and closes itself. Prepare must run first,
 * because ViewAppeared reads the stored parameters.
 */
using System.Linq;

using Acr.UserDialogs;

using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Plugin.WebBrowser;

using MivoVik.Core.DataModel;
using MivoVik.Core.Services;

namespace MivoVik.Core.ViewModels
{
    public class SelfDiagnosticViewModel : BaseViewModel<SelfDiagnosticParameters>
    {
        private SelfDiagnosticParameters _parameters;

        public SelfDiagnosticViewModel(IMvxNavigationService navigationService) : base(navigationService) { }

        public override void Prepare(SelfDiagnosticParameters parameter)
        {
            _parameters = parameter;
        }

        public override async void ViewAppeared()
        {
            // A serial of 0 means none was given. With no stored serials, the user only sees an
            // alert and no request is made.
            if (_parameters.SerialNumber == 0)
            {
                var serialStrings = (await LocalData.GetAllSerialNumbers()).Select(sn => sn.ToString()).ToList();

                if (serialStrings.Count == 0)
                {
                    await UserDialogs.AlertAsync(StrConnectAtLeastOnce);
                }
                else
                {
                    var opStr =
                        await UserDialogs.ActionSheetAsync(StrSelectSerial, StrCancel, null, null, serialStrings.ToArray());

                    if (opStr == StrCancel)
                    {
                        // Cancel closes the screen and sends no request.
                        if (CloseCommand.CanExecute())
                        {
                            CloseCommand.Execute();
                        }
                        return;
                    }
                    else
                    {
                        // The chosen text is one of the serial strings built from stored numbers,
                        // so it converts back to the same integer.
                        _parameters.SerialNumber = System.Convert.ToInt32(opStr);
                    }
                }
            }

            UserDialogs.ShowLoading();
            var response = await DataService.GetSelfDiagnosticRedirectUrl(_parameters);
            // With no response or an empty ticket URL, no page opens, but the screen still closes
            // and the loading indicator is hidden.
            if (response != null && !string.IsNullOrEmpty(response.TicketUrl))
            {
                Mvx.IoCProvider.Resolve<IMvxWebBrowserTask>().ShowWebPage(response.TicketUrl);
            }

            if (CloseCommand.CanExecute())
            {
                CloseCommand.Execute();
            }
            UserDialogs.HideLoading();
        }

        public IRemoteDataService DataService => Mvx.IoCProvider.Resolve<IRemoteDataService>();
    }
}
