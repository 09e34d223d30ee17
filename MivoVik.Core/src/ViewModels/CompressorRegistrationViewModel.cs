/*
 * Drives compressor registration, starting from an invoice number. StepOneCommand checks that the
 * invoice field is filled and asks the remote service for the serials assigned to that invoice.
 * Depending on the answer, it either moves CurrentStep to another step or stores the first serial
 * locally and navigates according to the compressor model recorded for it. PickPhotoCommand lets
 * the user choose a photo, re-encodes it as JPEG into an in-memory dictionary keyed by photo name,
 * and exposes the nameplate photo as an ImageSource.
 */
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using NLog;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MivoVik.Core.DataModel;
using MivoVik.Core.Services;
using Xamarin.Forms;

namespace MivoVik.Core.ViewModels
{
    /// <summary>
    /// Registers a compressor by invoice number. CurrentStep names the visible step ("StepOne",
    /// "StepTwo", "StepThree") and starts at "StepOne", the invoice form.
    /// </summary>
    public class CompressorRegistrationViewModel : BaseViewModel
    {
        private readonly IRemoteDataService remoteDataService;
        private readonly IMediaService mediaService;

        /// <summary>
        /// Holds the JPEG bytes for each photo name. Picking again under the same name replaces the
        /// earlier entry.
        /// </summary>
        private Dictionary<string, byte[]> photoes = new Dictionary<string, byte[]>();

        public CompressorRegistrationViewModel(IMvxNavigationService navigationService, IRemoteDataService remoteDataService, IMediaService mediaService) : base(navigationService)
        {
            CurrentStep = "StepOne";
            this.remoteDataService = remoteDataService;
            this.mediaService = mediaService;
        }

        #region Properties

        private string currentStep;
        public string CurrentStep
        {
            get { return currentStep; }
            set { SetProperty(ref currentStep, value); }
        }

        /// <summary>
        /// Reads the model that CheckInvoice stored for this serial. "D" opens HomeViewModel and
        /// "X" opens PinGeneratorViewModel with the serial as text; for example, serial 1042 with
        /// model "X" navigates with "1042". Any other model, including null, does nothing. Errors
        /// are logged and never shown to the user.
        /// </summary>
        private async Task OpenViewByCompressorModel(int serialNumber)
        {
            try
            {
                var model = await LocalData.GetCompressorModel(serialNumber);
                switch (model)
                {
                    case "D":
                        await NavigationService.Navigate<HomeViewModel>();
                        return;

                    case "X":
                        await NavigationService.Navigate<PinGeneratorViewModel, string>(serialNumber.ToString());
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private string invoiceNumber;
        public string InvoiceNumber
        {
            get { return invoiceNumber; }
            set { SetProperty(ref invoiceNumber, value); }
        }

        private string contactName;
        public string ContactName
        {
            get { return contactName; }
            set { SetProperty(ref contactName, value); }
        }

        private string contactEmail;
        public string ContactEmail
        {
            get { return contactEmail; }
            set { SetProperty(ref contactEmail, value); }
        }

        private string contactPhone;
        public string ContactPhone
        {
            get { return contactPhone; }
            set { SetProperty(ref contactPhone, value); }
        }

        private ObservableCollection<GetOrAssignSerialResponse.Serial> serials;
        public ObservableCollection<GetOrAssignSerialResponse.Serial> Serials
        {
            get { return serials; }
            set { SetProperty(ref serials, value); }
        }

        private MvxAsyncCommand stepOneCommand;
        public ICommand StepOneCommand
        {
            get
            {
                // Created once and cached; it runs ProcessStepOne.
                stepOneCommand = stepOneCommand ?? new MvxAsyncCommand(ProcessStepOne);
                return stepOneCommand;
            }
        }

        private ICommand pickPhotoCommand;
        public ICommand PickPhotoCommand
        {
            get
            {
                // The command parameter is the photo name that PickPhoto uses as the dictionary
                // key.
                pickPhotoCommand = pickPhotoCommand ?? new MvxAsyncCommand<string>(PickPhoto);
                return pickPhotoCommand;
            }
        }

        private ImageSource compressorNameplatePicture;
        public ImageSource CompressorNameplatePicture
        {
            get { return compressorNameplatePicture; }
            set { SetProperty(ref compressorNameplatePicture, value); }
        }

        #endregion Properties

        #region Fuctions

        private async Task ProcessStepOne()
        {
            // Only null or empty input is rejected; an all-whitespace invoice number is still
            // sent.
            if (string.IsNullOrEmpty(InvoiceNumber))
            {
                ShowError("Invoice number is required");
                return;
            }

            await CheckInvoice();
        }

        /// <summary>
        /// No response means step three; an empty serial list means step two; otherwise the first
        /// serial is stored locally with the invoice's model, which drives navigation.
        /// </summary>
        private async Task CheckInvoice()
        {
            GetOrAssignSerialResponse response = await remoteDataService.GetOrAssignSerial(0, InvoiceNumber);
            if (response != null)
            {
                // This local collection is used only to count and index the serials; the Serials
                // property is left unchanged.
                ObservableCollection<GetOrAssignSerialResponse.Serial> serials = new ObservableCollection<GetOrAssignSerialResponse.Serial>(response.Serials);
                if (serials.Count == 0)
                {
                    CurrentStep = "StepTwo";
                }
                else
                {
                    var serialData = serials[0];
                    // A serial number that is not integer text, such as "A123", leaves the step as
                    // it is and navigates nowhere.
                    if (int.TryParse(serialData.SerialNumber, out int serialNumber))
                    {
                        // Stored before navigating because OpenViewByCompressorModel looks the
                        // model up from local data by this serial.
                        await LocalData.PutSerialNumber(serialNumber, response.Model);
                        OpenViewByCompressorModel(serialNumber);
                    }
                }
            }
            else
            {
                CurrentStep = "StepThree";
            }
        }

        private async Task PickPhoto(string photoName)
        {
            // A blank name is ignored because it would be the dictionary key.
            if (string.IsNullOrWhiteSpace(photoName))
            {
                return;
            }

            // A null result, meaning no photo was chosen, leaves everything unchanged.
            var photo = await mediaService.PickPhotoAsync();
            if (photo == null)
            {
                return;
            }

            using var stream = await mediaService.OpenReadAsync(photo);
            // Decodes any format ImageSharp recognises; saving it again below gives JPEG bytes
            // whatever the source format was.
            using var image = SixLabors.ImageSharp.Image.Load(stream);

            using (var ms = new MemoryStream())
            {
                await image.SaveAsJpegAsync(ms);
                // ToArray copies the bytes out, so they remain valid after the MemoryStream is
                // disposed.
                photoes[photoName] = ms.ToArray();

                // The factory builds a new stream from the dictionary on every call, so the image
                // can be read more than once. It reads the entry at call time, so a later pick
                // under the same name changes what it returns.
                var imageSource = ImageSource.FromStream(() => { return new MemoryStream(photoes[photoName]); });
                // Only this name updates a bound property; photos under any other name are just
                // stored.
                if (photoName == "compressorNameplatePicture")
                {
                    CompressorNameplatePicture = imageSource;
                }
            }
        }

        private void ShowError(string message)
        {
            // Errors appear as a three-second toast, not as a modal dialog.
            UserDialogs.Toast(message, TimeSpan.FromSeconds(3));
        }

        #endregion Fuctions
    }
}
