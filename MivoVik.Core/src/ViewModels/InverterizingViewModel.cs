/*
 * Runs a step-by-step inverterizing wizard keyed by the CurrentStep string, where each change of
 * step runs that step's setup. StepOne clears the contact area. StepTwo resets the verify state
 * and at once looks up the entered invoice, filling the contact and serial lists from the remote
 * service. Picking a contact copies its details into editable fields, and picking a serial decides
 * which nameplate photos are required and discards any taken so far. PickPhoto re-encodes each
 * chosen image as JPEG and keeps the bytes by photo name, while VerifyInverter probes over Modbus
 * and reports through IsInverterValid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using SixLabors.ImageSharp;
using MivoVik.Core.DataModel;
using MivoVik.Core.Hal.Modbus;
using MivoVik.Core.Services;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using static MivoVik.Core.DataModel.GetOrAssignSerialResponse;

namespace MivoVik.Core.ViewModels
{
    public class InverterizingViewModel : BaseViewModel
    {
        /// <summary>
        /// Only "StepOne" and "StepTwo" run setup in OnStepChanged; "StepThree" and any other value
        /// are stored but do nothing.
        /// </summary>
        string currentStep;
        string invoiceNumber;

        private readonly IRemoteDataService remoteDataService;
        private readonly IMediaService mediaService;
        private readonly IHardwareService hardwareService;

        private LayoutState contactLoadState;
        private ICommand checkInvoiceCommand;
        private ICommand stepOneCommand;
        private ObservableCollection<Contact> contacts;
        private Contact selectedContact;
        private string contactName;
        private string contactEmail;
        private string contactPhone;
        private ObservableCollection<Serial> serials;
        private Serial selectedSerial;
        private bool requiresMainMotorNameplatePicture;
        private bool requiresFanMotorNameplatePicture;
        private bool requiresControlSolenoidNameplatePicture;
        private bool requiresCompressorNameplatePicture;
        private ImageSource mainMotorNameplatePicture;
        private ImageSource fanMotorNameplatePicture;
        private ImageSource controlSolenoidNameplatePicture;
        private ImageSource compressorNameplatePicture;
        /// <summary>
        /// JPEG bytes of picked photos, keyed by the name passed to PickPhotoCommand. There is one
        /// entry per name, and all entries are cleared whenever the selected serial changes.
        /// </summary>
        private Dictionary<string, byte[]> photoes = new();
        private ICommand pickPhotoCommand;
        private ICommand verifyInverterCommand;
        private LayoutState inverterVerifyState;
        private bool isInverterValid;

        public InverterizingViewModel(IMvxNavigationService navigationService,
            IRemoteDataService remoteDataService,
            IMediaService mediaService,
            IHardwareService hardwareService)
            :base(navigationService)
        {
            this.remoteDataService = remoteDataService;
            this.mediaService = mediaService;
            this.hardwareService = hardwareService;
        }

        /// <summary>
        /// Starts at step one, where the invoice number is entered; setting CurrentStep fires
        /// OnStepChanged before the commands exist.
        /// </summary>
        public override Task Initialize()
        {
            CurrentStep = "StepOne";
            SetupCommands();
            return base.Initialize();
        }

        void SetupCommands()
        {
            StepOneCommand = new MvxCommand(ProceedStepOne);
            CheckInvoiceCommand = new MvxCommand(CheckInvoice);
            PickPhotoCommand = new MvxAsyncCommand<string>(PickPhoto);
            // VerifyInverterCommand is bound to FakeVerifyInverter, so the button runs only the
            // timed state cycle.
            VerifyInverterCommand = new MvxAsyncCommand(FakeVerifyInverter);
        }

        void OnStepChanged(string step)
        {
            switch (step)
            {
                case "StepOne":
                    InitStepOne();
                    break;
                case "StepTwo":
                    InitStepTwo();
                    // Entering step two starts the invoice lookup without the user pressing
                    // anything; CheckInvoiceCommand can rerun the same lookup later.
                    CheckInvoice();
                    break;
                case "StepThree":
                    break;
                default:
                    break;
            }
        }

        public string CurrentStep
        {
            get => currentStep;
            set
            {
                // SetProperty returns false for an unchanged value, so reassigning the current
                // step neither reruns its setup nor repeats the invoice lookup.
                if (SetProperty(ref currentStep, value))
                {
                    OnStepChanged(value);
                }
            }
        }

        void InitStepOne()
        {
            ContactLoadState = LayoutState.Empty;
        }

        /// <summary>
        /// Being async void, it can back an MvxCommand(Action) and be called from OnStepChanged,
        /// which returns while the lookup is still running.
        /// </summary>
        async void CheckInvoice()
        {
            ContactLoadState = LayoutState.Loading;
            // The invoice number is the lookup key, and one response carries both the contacts and
            // the serials for that invoice.
            var resp = await remoteDataService.GetOrAssignSerial(invoiceNumber: InvoiceNumber);
            if (resp != null)
            {
                // Both lists are replaced with new collections rather than updated in place.
                Contacts = new(resp.Contacts);
                Serials = new(resp.Serials);
                ContactLoadState = LayoutState.Success;
            }
            else
            {
                // On a null response the previous Contacts and Serials stay as they were; only the
                // state changes to Empty.
                ContactLoadState = LayoutState.Empty;
            }
        }

        void ProceedStepOne()
        {
            CurrentStep = "StepTwo";
        }

        public string InvoiceNumber
        {
            get => invoiceNumber;
            set => SetProperty(ref invoiceNumber, value);
        }

        public ICommand CheckInvoiceCommand
        {
            get => checkInvoiceCommand;
            set => SetProperty(ref checkInvoiceCommand, value);
        }

        public ICommand StepOneCommand
        {
            get => stepOneCommand;
            set => SetProperty(ref stepOneCommand, value);
        }

        public LayoutState ContactLoadState
        {
            get => contactLoadState;
            set => SetProperty(ref contactLoadState, value);
        }

        public ObservableCollection<Contact> Contacts
        {
            get => contacts;
            set => SetProperty(ref contacts, value);
        }
        public Contact SelectedContact 
        { 
            get => selectedContact; 
            set
            {
                if (SetProperty(ref selectedContact, value))
                {

                    // Null-conditional access clears all three fields when the selection is
                    // cleared.
                    ContactName = value?.Name;
                    ContactEmail = value?.Email;
                    ContactPhone = value?.Phone;
                }
            }
        }

        public string ContactName
        {
            get => contactName;
            set => SetProperty(ref contactName, value);
        }

        public string ContactEmail
        {
            get => contactEmail;
            set => SetProperty(ref contactEmail, value);
        }
        public string ContactPhone
        {
            get => contactPhone;
            set => SetProperty(ref contactPhone, value);
        }

        void InitStepTwo()
        {
            InverterVerifyState = LayoutState.Empty;
        }

        /// <summary>
        /// Cycles the verify state on timers alone, with no device contacted: Loading for 3 s, then
        /// Success for 4 s, then Empty again, about 7 s in all.
        /// </summary>
        async Task FakeVerifyInverter()
        {
            InverterVerifyState = LayoutState.Loading;

            await Task.Delay(3000);

            InverterVerifyState = LayoutState.Success;

            await Task.Delay(4000);

            InverterVerifyState = LayoutState.Empty;
        }

        /// <summary>
        /// Checks addresses 1 and 30 in turn; a later address may set valid but never clears it. The
        /// outcome goes to IsInverterValid, and a failure leaves it false.
        /// </summary>
        async Task VerifyInverter()
        {
            try
            {
                var valid = false;
                IModbusIoDevice connector = await hardwareService.ResolveIoDevice();

                if (connector != null)
                {
                    byte[] compTestAddrs = { 1, 30 };
                    foreach (byte testAddr in compTestAddrs)
                    {
                        // A new slave is made for each address, all sharing the one resolved
                        // connector.
                        ModbusSlave slave = new(connector, testAddr, 1000);

                        var authResp = await slave.SendFixedSizeCommandAsync(ModbusFunctionCode.WriteSingleRegister, 0x1B00, 0x08BB);

                        if (authResp != null
                            && authResp.Error == ModbusResponse.ErrorCode.NoError
                            )
                        {
                            var data = authResp.Data;
                            // The reply is accepted only when bytes 4 and 5, read high byte first,
                            // equal the value just written. Example: data[4]=0x08 and data[5]=0xBB
                            // give 0x0800 | 0xBB = 0x08BB, a match. A reply shorter than 6 bytes
                            // fails.
                            if (data?.Length >= 6 && ((data[4] & 0xff) << 8 | data[5] & 0xff) == 0x08BB)
                            {
                                // Three holding registers are read, but only after the written
                                // value came back in the reply.
                                var serialNumberResponse = await slave.SendFixedSizeCommandAsync(ModbusFunctionCode.ReadHoldingRegisters, 0x1211, 3);
                                if (serialNumberResponse.Error == ModbusResponse.ErrorCode.NoError)
                                {
                                    var val = serialNumberResponse.ValueAt<ushort>(0);
                                    var val2 = serialNumberResponse.ValueAt<ushort>(1);
                                    // A zero in either of the first two registers marks the
                                    // inverter valid; the third register is not examined.
                                    if(val == 0  || val2 == 0)
                                    {
                                        valid = true;
                                    }
                                }
                            }
                        }
                    }
                }

                IsInverterValid = valid;
            }
            catch (Exception e)
            {

                Logger.Error(e);
                IsInverterValid = false;
            }
            finally
            {
                // The link is released whether or not the check threw.
                await hardwareService.DisposeActiveConnection();
            }
        }

        async Task PickPhoto(string photoName)
        {
            // A blank name returns before the picker opens, so no photo is ever stored under a
            // blank key.
            if (string.IsNullOrWhiteSpace(photoName))
            {
                return;
            }
            var photoFile = await mediaService.PickPhotoAsync();
            // A cancelled pick gives null and leaves all photos unchanged.
            if (photoFile == null)
            {
                return;
            }
            using var stream = await mediaService.OpenReadAsync(photoFile);

            // Decoding and then saving through ImageSharp turns whatever format was picked into
            // JPEG bytes.
            using var image = SixLabors.ImageSharp.Image.Load(stream);

            using (MemoryStream ms = new())
            {
                await image.SaveAsJpegAsync(ms);
                // Picking again under the same name overwrites the earlier bytes.
                photoes[photoName] = ms.ToArray();

                // The factory reads the dictionary each time it runs, so the image shown is
                // whatever entry this name holds when the view loads it.
                ImageSource source = ImageSource.FromStream(() => new MemoryStream(photoes[photoName]));

                // A name outside these four cases still stores its bytes in photoes but updates no
                // preview.
                switch (photoName)
                {
                    case "compressorNameplatePicture":
                        CompressorNameplatePicture = source;
                        break;
                    case "mainMotorNameplatePicture":
                        MainMotorNameplatePicture = source;
                        break;
                    case "fanMotorNameplatePicture":
                        FanMotorNameplatePicture = source;
                        break;
                    case "controlSolenoidNameplatePicture":
                        ControlSolenoidNameplatePicture = source;
                        break;
                    default:
                        break;
                }
            }
        }

        public ICommand PickPhotoCommand
        {
            get => pickPhotoCommand;
            set => SetProperty(ref pickPhotoCommand, value);
        }

        public ICommand VerifyInverterCommand
        {
            get => verifyInverterCommand;
            set => SetProperty(ref verifyInverterCommand, value);
        }

        public ObservableCollection<Serial> Serials
        {
            get => serials;
            set => SetProperty(ref serials, value);
        }

        public Serial SelectedSerial
        {
            get => selectedSerial;
            set
            {
                if (SetProperty(ref selectedSerial, value))
                {
                    // With no serial selected, every requirement falls back to false.
                    RequiresMainMotorNameplatePicture = value?.RequiresMainMotorNameplatePicture ?? false;
                    RequiresFanMotorNameplatePicture = value?.RequiresFanMotorNameplatePicture ?? false;
                    RequiresControlSolenoidNameplatePicture = value?.RequiresControlSolenoidNameplatePicture ?? false;
                    RequiresCompressorNameplatePicture = value?.RequiresCompressorNameplatePicture ?? false;

                    // Previews and stored bytes are cleared together, so photos taken for one
                    // serial never carry over to another.
                    CompressorNameplatePicture = null;
                    MainMotorNameplatePicture = null;
                    FanMotorNameplatePicture = null;
                    ControlSolenoidNameplatePicture = null;

                    photoes.Clear();
                }
            }
        }

        public bool RequiresCompressorNameplatePicture 
        { get => requiresCompressorNameplatePicture; 
            set => SetProperty(ref requiresCompressorNameplatePicture, value); 
        }

        public bool RequiresMainMotorNameplatePicture
        {
            get => requiresMainMotorNameplatePicture;
            set => SetProperty(ref requiresMainMotorNameplatePicture, value);
        }

        public bool RequiresFanMotorNameplatePicture
        {
            get => requiresFanMotorNameplatePicture;
            set => SetProperty(ref requiresFanMotorNameplatePicture, value);
        }

        public bool RequiresControlSolenoidNameplatePicture
        {
            get => requiresControlSolenoidNameplatePicture;
            set => SetProperty(ref requiresControlSolenoidNameplatePicture, value);
        }

        public ImageSource MainMotorNameplatePicture
        {
            get => mainMotorNameplatePicture;
            set => SetProperty(ref mainMotorNameplatePicture, value);
        }

        public ImageSource FanMotorNameplatePicture
        {
            get => fanMotorNameplatePicture;
            set => SetProperty(ref fanMotorNameplatePicture, value);
        }

        public ImageSource ControlSolenoidNameplatePicture
        {
            get => controlSolenoidNameplatePicture;
            set => SetProperty(ref controlSolenoidNameplatePicture, value);
        }

        public ImageSource CompressorNameplatePicture
        {
            get => compressorNameplatePicture;
            set => SetProperty(ref compressorNameplatePicture, value);
        }

        public LayoutState InverterVerifyState
        {
            get => inverterVerifyState;
            set => SetProperty(ref inverterVerifyState, value);
        }

        public bool IsInverterValid
        {
            get => isInverterValid;
            set => SetProperty(ref isInverterValid, value);
        }
    }
}
