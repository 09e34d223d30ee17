/*
 * Starts at a list of stored serial numbers and sends a chosen serial to the screen for its
 * compressor model. Initialize skips the list when exactly one serial is stored. ViewAppeared
 * reloads the list from LocalData and rebuilds both commands each time the view shows. Continue
 * checks a typed serial against that list and registers an unknown serial through the remote
 * service, saving the returned model locally. OpenViewByCompressorModel then reads the model back
 * and picks the navigation target.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MivoVik.Core.Services;
using Xamarin.CommunityToolkit.UI.Views;

namespace MivoVik.Core.ViewModels
{
    public class IntroViewModel : BaseViewModel
    {
        private ICommand startInverterizingCommand;
        private ObservableCollection<int> storedSerialNumbers;
        private ICommand continueCommand;
        private int serialNumber;
        private LayoutState serialNumnerLoadingState;

        private readonly IRemoteDataService remoteDataService;

        public ICommand StartInverterizingCommand
        {
            get => startInverterizingCommand;
            set => SetProperty(ref startInverterizingCommand, value);
        }

        public ICommand ContinueCommand
        {
            get => continueCommand;
            set => SetProperty(ref continueCommand, value);
        }

        public ObservableCollection<int> StoredSerialNumbers
        {
            get => storedSerialNumbers;
            set => SetProperty(ref storedSerialNumbers, value);
        }

        public int SerialNumber
        {
            get => serialNumber;
            set => SetProperty(ref serialNumber, value);
        }

        public LayoutState SerialNumbersLoadState
        {
            get => serialNumnerLoadingState;
            set => SetProperty(ref serialNumnerLoadingState, value);
        }


        public IntroViewModel(IMvxNavigationService navigationService, IRemoteDataService remoteDataService)
            :base(navigationService)
        {
            this.remoteDataService = remoteDataService;
        }

        public override async Task Initialize()
        {
            var serials = await LocalData.GetAllSerialNumbers();
            // With no serials or several, the user has to choose, so automatic navigation happens
            // only for a single one.
            if(serials.Count == 1)
            {
                OpenViewByCompressorModel(serials[0]);
            }
        }

        public override async void ViewAppeared()
        {
            base.ViewAppeared();

            SerialNumbersLoadState = LayoutState.Loading;
            var seriaList = await LocalData.GetAllSerialNumbers();
            StoredSerialNumbers = new(seriaList);
            SerialNumbersLoadState = StoredSerialNumbers.Count > 0 ? LayoutState.Success : LayoutState.Empty;

            StartInverterizingCommand = new MvxCommand(async ()=>
            {
                // The confirmation is awaited inside the command, so the inverterizing flow opens
                // only on "Yes".
                if (await UserDialogs.ConfirmAsync("Are you sure you want to start inverterizing?", "Start Inverterizing", "Yes", "No"))
                {
                    await NavigationService.Navigate<InverterizingViewModel>();
                }
            });

            ContinueCommand = new MvxAsyncCommand(Continue);
        }

        async Task Continue()
        {
            // Zero is the int default, so it is treated as no serial entered.
            if (SerialNumber == 0)
            {
                UserDialogs.Toast("Serial number is required", TimeSpan.FromSeconds(3));
                return;
            }

            UserDialogs.ShowLoading();
            // StoredSerialNumbers is filled in ViewAppeared, so Continue relies on the view having
            // appeared first. A serial already stored skips the remote call.
            if (!StoredSerialNumbers.Contains(SerialNumber))
            {
                var response = await remoteDataService.GetOrAssignSerial(serialNumber: SerialNumber);
                // A null response saves nothing and still falls through to navigation, which then
                // uses whatever model LocalData holds for that serial.
                if (response != null)
                {
                    // Any nonzero ErrorCode rejects the serial before anything is saved.
                    if( response.ErrorCode != 0)
                    {
                        await UserDialogs.AlertAsync("Invalid serial number", "Error", "OK");
                        UserDialogs.HideLoading();
                        return;
                    }
                    await LocalData.PutSerialNumber(SerialNumber, response.Model);
                }
            }
            UserDialogs.HideLoading();
            await OpenViewByCompressorModel(SerialNumber);
        }

        async Task OpenViewByCompressorModel(int serialNumber)
        {
            try
            {
                var compressorModel = await LocalData.GetCompressorModel(serialNumber);
                // Example: model "X" for serial 1234 opens PinGeneratorViewModel with "1234". Any
                // model other than "D" or "X", including null, leaves the user on this screen.
                switch (compressorModel)
                {
                    case "D":
                        await NavigationService.Navigate<HomeViewModel>();
                        break;
                    case "X":
                        await NavigationService.Navigate<PinGeneratorViewModel, string>(serialNumber.ToString());
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                // Failures while reading the model or navigating are logged and swallowed, so
                // callers never see an exception.
                Logger.Error(e);
            }
          
        }
    }
}
