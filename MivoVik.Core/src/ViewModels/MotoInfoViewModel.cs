/*
 * Gathers motor details for a nameplate form: a nameplate photo plus voltage, frequency, email and
 * phone strings. The constructor shows a bundled placeholder and listens to the view model's own
 * PropertyChanged, so any field change re-raises ConfirmVisible. PickPhotoCommand exists only
 * after the view appears. It uses a file picker where the platform is Unknown and the camera
 * elsewhere, then copies the result into memory for display.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MivoVik.Core.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MivoVik.Core.ViewModels
{
    public class MotoInfoViewModel : BaseViewModel
    {
        IMvxCommand pickPhotoCommand;
        ImageSource pickedPhoto;
        string selectedVoltage;
        string selectedFrequency;
        string emailAddress;
        string phoneNumber;

        public MotoInfoViewModel(IMvxNavigationService navigationService)
            :base(navigationService)
        {
            // This embedded image stays on screen until a photo is picked.
            PickedPhoto = ImageSource.FromResource("MivoVik.Core.Resources.photo.png");
            PropertyChanged += MotoInfoViewModel_PropertyChanged;
        }

        private void MotoInfoViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Skipping ConfirmVisible's own notification stops the handler from raising it again
            // and again without end.
            if (e.PropertyName != "ConfirmVisible")
            {
                RaisePropertyChanged(nameof(ConfirmVisible));
            }
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            // The command is rebuilt on every appearance and is null before the first one.
            SetCommands();
        }

        void SetCommands()
        {
            PickPhotoCommand = new MvxAsyncCommand(PickPhoto);
        }

        async Task PickPhoto()
        {
            var mediaService = Mvx.IoCProvider.Resolve<IMediaService>();
            FileResult result = null;
            if (Xamarin.Essentials.DeviceInfo.Platform == DevicePlatform.Unknown)
            {
                result = await mediaService.PickFileAsync(new PickOptions() 
                {
                    PickerTitle = "Pick photo of motor nameplate",
                    FileTypes = new FilePickerFileType(new Dictionary<DevicePlatform, IEnumerable<string>>()
                    {
                        {DevicePlatform.Unknown, new string[]{ ".*", ".png", ".jpg", ".bmp" } }
                    })
                });
            }
            else
            {
                // On other platforms the photo comes from the camera; a cancelled capture gives
                // null and leaves PickedPhoto unchanged.
                result = await MediaPicker.CapturePhotoAsync(new MediaPickerOptions() { Title = "Pick photo of motor nameplate" });
            }

           
            if (result != null)
            {
                using var stream = await mediaService.OpenReadAsync(result);

                // The picked stream is disposed when the method returns, so its bytes are copied
                // into memory first.
                var ms = new System.IO.MemoryStream();
                await stream.CopyToAsync(ms);
                ms.Position = 0;
                // The factory opens a new stream over the copied bytes on every call, so the photo
                // can be loaded more than once.
                PickedPhoto = ImageSource.FromStream(() => new System.IO.MemoryStream(ms.ToArray()));
            }
        }

        public IMvxCommand PickPhotoCommand
        {
            get => pickPhotoCommand;
            set => SetProperty(ref pickPhotoCommand, value);
        }

        public ImageSource PickedPhoto
        {
            get => pickedPhoto;
            set => SetProperty(ref pickedPhoto, value);
        }

        public string SelectedVoltage
        {
            get => selectedVoltage;
            set => SetProperty(ref selectedVoltage, value);
        }

        public string SelectedFrequency 
        { 
            get => selectedFrequency; 
            set => SetProperty(ref selectedFrequency, value);
        }

        public string EmailAddress
        {
            get => emailAddress;
            set => SetProperty(ref emailAddress, value);
        }

        public string PhoneNumber
        {
            get => phoneNumber;
            set => SetProperty(ref phoneNumber, value);
        }

        public bool ConfirmVisible
        {
            get
            {
                // True only when all four fields hold text. Example: voltage, frequency and email
                // filled but phone "  " gives false, because whitespace-only counts as empty.
                return !string.IsNullOrWhiteSpace(SelectedFrequency)
                    && !string.IsNullOrWhiteSpace(SelectedVoltage)
                    && !string.IsNullOrWhiteSpace(EmailAddress)
                    && !string.IsNullOrWhiteSpace(PhoneNumber);
            }
        }
    }
}
