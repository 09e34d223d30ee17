/*
 * Popup that collects the parameters for a voice call and hands them back as its result. When it
 * opens, it resolves the local data service, loads the stored phone numbers and serial numbers
 * into observable collections, adds a fixed list of call reasons, and binds itself as its own
 * context. Typing in the phone combo box narrows that box's items. OK looks up the serial id,
 * saves a non-blank phone number and dismisses with a VoiceCallParameters, while Cancel dismisses
 * with null.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using MivoVik.Core.DataModel;
using MivoVik.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Mvx = MvvmCross.Mvx;
using Popup = Xamarin.CommunityToolkit.UI.Views.Popup;

namespace MivoVik.Forms.UI.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrepareToCallPanel : Popup
    {
        /// <summary>
        /// Assigned only in the Opened handler, so the OK handler depends on the popup having
        /// opened first.
        /// </summary>
        private ILocalDataService localDataService;

        public PrepareToCallPanel()
        {
            InitializeComponent();
            Opened += PrepareToCallPanel_Opened;
        }

        private async void PrepareToCallPanel_Opened(object sender, Xamarin.CommunityToolkit.UI.Views.PopupOpenedEventArgs e)
        {
            localDataService = Mvx.IoCProvider.Resolve<ILocalDataService>();
            var phoneNumbers = await localDataService.GetStoredPhoneNumbers();
            PhoneNumbers = new ObservableCollection<string>(phoneNumbers);
            var serialNumbers = await localDataService.GetAllSerialNumbers();
            SerialNumbers = new ObservableCollection<int>(serialNumbers);
            // The reasons are fixed text. BindingContext is set only after all three collections
            // exist, so the bindings read them already filled.
            CallReasons = new ObservableCollection<string>
            {
                "Request a quote",
                "Buy parts",
                "Diagnose a problem with technical expert",
                "Follow a shipment",
                "Feedback to us",
                "Accounting"
            };

            // Set the BindingContext
            BindingContext = this;
        }

        public ObservableCollection<string> PhoneNumbers { get; set; }
        public ObservableCollection<int> SerialNumbers { get; set; }
        public ObservableCollection<string> CallReasons { get; set; }
        /// <summary>
        /// Serial number chosen in the UI; OK turns it into a serial id through the data service.
        /// </summary>
        public int SelectedSerialNumber { get; set; }
        public string SelectedCallReason { get; set; }

        private void ComboBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is ComboBox comboBox)
            {
                // Non-empty text gives a case-insensitive prefix match sorted ascending: typing
                // "12" keeps "1234" but drops "3412". Empty text restores the full stored list.
                if (!string.IsNullOrEmpty(e.NewTextValue))
                {
                    // Filter phone numbers based on the entered text
                    comboBox.ItemsSource = PhoneNumbers
                        .Where(x => x.ToLower().StartsWith(e.NewTextValue.ToLower()))
                        .OrderBy(x => x)
                        .ToList();
                }
                else
                {
                    // If the entered text is empty, show the entire list
                    comboBox.ItemsSource = PhoneNumbers;
                }
            }
        }

        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            // A null result tells the caller that no call was set up.
            Dismiss(null);
        }

        private async void OkButton_Clicked(object sender, EventArgs e)
        {
            // Logic for final call after the user has accepted the parameters
            var serialId = await localDataService.GetSerialIdBySerialNumber(SelectedSerialNumber);
            // Only non-blank text is saved, so whitespace never enters the stored phone list; the
            // text is still passed on as typed.
            if (!string.IsNullOrWhiteSpace(phoneNumberBox.Text))
                await localDataService.PutPhoneNumber(phoneNumberBox.Text);

            Dismiss(new VoiceCallParameters
            {
                CallerPhoneNumber = phoneNumberBox.Text,
                SerialId = serialId,
                CallReason = SelectedCallReason
            });
        }
    }
}
