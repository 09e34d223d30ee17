/*
 * Places an outgoing Twilio Voice call for the parameters received through navigation and reports
 * its progress in StatusText. MvvmCross runs Prepare, which stores the parameters, before
 * Initialize. Initialize starts the AudioSwitch on the earpiece and then either waits for Twilio
 * registration or dials at once with the stored access token. StartDialDalriRia plays a looping
 * ringing sound, connects and wires the call events: Connected starts a per-second elapsed-time
 * display, while a connect failure, a disconnect or a registration failure ends in Terminate,
 * which plays an end sound, closes the view and stops the audio switch. The mute and speaker
 * commands flip properties whose setters pass the change on to the call and the audio switch.
 */
using MvvmCross.Commands;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Plugin.SimpleAudioPlayer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Twilio.Voice.Xamarin;
using MivoVik.Core.DataModel;
using MivoVik.Core.Services;
using Xamarin.Forms;

namespace MivoVik.Core.ViewModels
{
    public class CallViewModel : BaseViewModel<VoiceCallParameters>
    {
        /// <summary>
        /// Set by Prepare. StartDialDalriRia reads the serial ID, caller number and call reason
        /// from it, so Prepare must run before dialing.
        /// </summary>
        private VoiceCallParameters voiceCallParameters;

        private string statusText;
        /// <summary>
        /// Stays null until Voice.Connect returns a call. The mute setter, CancelCall and the
        /// elapsed-time timer all test it for null before using it.
        /// </summary>
        private Call activeCall;

        /// <summary>
        /// Created and started in Initialize and stopped at the end of Terminate. The IsSpeakerOn
        /// setter selects devices on it, so that setter depends on Initialize having run.
        /// </summary>
        private AudioSwitch audioSwitch;

        private bool isMuted;

        private ICommand cancelCallCommand;

        private ICommand muteCommand;

        private ICommand toggleSpeakerCommand;

        private bool isSpeakerOn;

        /// <summary>
        /// Looked up by exact device name in Initialize. FirstOrDefault leaves it null when no
        /// listed device has that name.
        /// </summary>
        private AudioDevice spearker;

        private AudioDevice earpiece;

        private readonly IMediaService mediaService;

        private readonly ISimpleAudioPlayer player;

        public CallViewModel(IMvxNavigationService navigationService, IMediaService mediaService) : base(navigationService)
        {
            this.mediaService = mediaService;

            // The plugin's single shared player, used both for the ringing loop and for the
            // end-of-call sound.
            player = CrossSimpleAudioPlayer.Current;
            StatusText = "Please wait...";
        }

        public override async Task Initialize()
        {
            activeCall = null;
            // Device lookups and selection only work after Start, so the earpiece is selected and
            // activated after it.
            audioSwitch = new AudioSwitch();
            audioSwitch.Start();

            spearker = audioSwitch.AvailableAudioDevices.FirstOrDefault(d => d.Name == "Speakerphone");
            earpiece = audioSwitch.AvailableAudioDevices.FirstOrDefault(d => d.Name == "Earpiece");
            // Calls begin on the earpiece, which matches IsSpeakerOn starting as false.
            audioSwitch.SelectDevice(earpiece);
            audioSwitch.Activate();

            if (!App.IsTwilioRegistered)
            {
                // Whichever handler runs first unsubscribes both, so a later Initialize on a new
                // instance does not dial twice through an old one.
                Voice.RegisterSucceeded += Voice_RegisterSucceeded;
                Voice.RegisterFailed += Voice_RegisterFailed;
                App.SetupTwilio();
            }
            else
            {
                // Registration has already completed, so the call is dialed immediately with the
                // token App kept from it.
                StartDialDalriRia(App.TwilioAccessToken);
            }

            await base.Initialize();
        }

        private void StartDialDalriRia(string accessToken)
        {
            StatusText = "Calling...";
            // Loop is set so the ringing repeats until the Connected handler or Terminate stops
            // the player.
            player.Load(mediaService.GetEmbedStreamFromCore("phone-calling.mp3"));
            player.Loop = true;
            player.Play();
            //call preparation and log
            Logger.Debug("Start making call...");

            ConnectOptions connectOptions = new ConnectOptions()
            {
                Params = new Dictionary<string, string>()
                {
                    { "to", "123" },
                    { "serialID", voiceCallParameters.SerialId },
                    { "callerID", voiceCallParameters.CallerPhoneNumber },
                    { "callReason", voiceCallParameters.CallReason }
                },
                AccessToken = accessToken
            };
            Logger.Info($"Calling DalriRia with options: {connectOptions.ToReadableString()}");

            // making call
            try
            {
                Logger.Debug("Trying connect...");
                // A failure can show up here as an exception or as a null result. Both cases below
                // give the same status and end in Terminate.
                activeCall = Voice.Connect(connectOptions);
            }
            catch (Exception ex)
            {
                Logger.Error("Call Connect Failed.");
                Logger.Error(ex.Message);
                Logger.Error(ex.StackTrace);
                StatusText = "Failed to make a call. Please try again later.";
                Terminate();
                // Returning here leaves no event handlers attached, so Terminate is the only
                // cleanup that runs.
                return;
            }

            Logger.Debug($"Call obj: {activeCall}");
            if (activeCall == null)
            {
                StatusText = "Failed to make a call. Please try again later.";
                Terminate();
                return;
            }
            // Quality warnings are only logged and do not change the status.
            activeCall.CallQualityWarningsChanged += delegate (object s, CallQualityWarningsEventArgs e)
            {
                Logger.Debug("Call quality changed, current: [" + string.Join(", ", e.CurrentWarnings) + "], previous: [" + string.Join(", ", e.PreviousWarnings) + "]");
            };
            activeCall.Connected += delegate (object s, CallConnectedEventArgs e)
            {
                player.Stop();
                Logger.Debug("Call Connected.");
                StatusText = "Connected";
                // Elapsed time is counted from this moment, not from when dialing started.
                StartCounting();
            };
            activeCall.ConnectFailed += delegate (object s, CallConnectFailureEventArgs e)
            {
                Logger.Error("Call Connect Failed.");
                Logger.Error($"Error code: {e.Exception.ErrorCode}");
                Logger.Error(e.Exception.Message);
                Logger.Error(e.Exception.Explanation);
                StatusText = "Failed to make a call. Please try again later.";
                Terminate();
            };
            // Waits one second before setting the status and running Terminate. Terminate then
            // waits about three more seconds before closing, so the screen stays up for roughly
            // four seconds after a hang-up.
            activeCall.Disconnected += async delegate (object s, CallDisconnectedEventArgs e)
            {
                Logger.Debug("Call disconnected.");
                if (e.CallException != null)
                {
                    Logger.Error(e.CallException.Message);
                    Logger.Error(e.CallException.Explanation);
                }

                await Task.Delay(1000);
                StatusText = "Disconnected";
                Terminate();
            };
            activeCall.Reconnecting += delegate (object s, CallReconnectingEventArgs e)
            {
                Logger.Warn("Reconnecting...");
                // The timer started on Connected stops at its next tick once CallState is no
                // longer Connected.
                StatusText = "Reconnecting... Please hold on.";
            };
            activeCall.Reconnected += delegate (object s, CallReconnectedEventArgs e)
            {
                StatusText = "Reconnected";
                // StartCounting takes a new start time here, so the display restarts at zero. For
                // example, after 00:05:00 a reconnect shows 00:00:01 next.
                StartCounting();
            };
            // The IsMuted setter does nothing while activeCall is null, so this applies a mute
            // chosen before the call object existed.
            activeCall?.Mute(IsMuted);
        }

        /// <summary>
        /// Each tick subtracts the recorded start time from the current time. For example, 3725
        /// seconds shows as 01:02:05. TimeSpan.Hours runs only from 0 to 23, so whole days are not
        /// shown.
        /// </summary>
        private void StartCounting()
        {
            Logger.Debug("Start counting");
            DateTime startTime = DateTime.Now;
            Device.StartTimer(TimeSpan.FromSeconds(1.0), delegate
            {
                TimeSpan timeSpan = DateTime.Now - startTime;
                StatusText = $"{timeSpan.Hours:00}:{timeSpan.Minutes:00}:{timeSpan.Seconds:00}";
                // Returning false stops Device.StartTimer, which happens once the call is gone or
                // has left the Connected state.
                return activeCall != null && activeCall.CallState == Call.State.Connected;
            });
        }

        private void Voice_RegisterFailed(object sender, RegisterFailureEventArgs e)
        {
            Voice.RegisterFailed -= Voice_RegisterFailed;
            Voice.RegisterSucceeded -= Voice_RegisterSucceeded;
            StatusText = "Failed to make a call. Please try again later.";
            Logger.Error(e.RegistrationException);
            Terminate();
        }

        /// <summary>
        /// The order matters: ringing is stopped before the end sound loads, the view is closed
        /// after the three-second sound window, and the audio switch is stopped last.
        /// </summary>
        private async Task Terminate()
        {
            player.Stop();
            player.Load(mediaService.GetEmbedStreamFromCore("end-call.mp3"));
            player.Play();
            await Task.Delay(3000);
            player.Stop();
            NavigationService.Close(this);
            audioSwitch.Stop();
        }

        private void Voice_RegisterSucceeded(object sender, RegisterSucceedEventArgs e)
        {
            Voice.RegisterSucceeded -= Voice_RegisterSucceeded;
            Voice.RegisterFailed -= Voice_RegisterFailed;
            // Dials with the access token from the registration event instead of App's stored one.
            StartDialDalriRia(e.AccessToken);
        }

        private void CancelCall()
        {
            // Only asks the call to disconnect; the Disconnected handler then does the status
            // update and Terminate. Before Connect returns, activeCall is null and nothing
            // happens.
            activeCall?.Disconnect();
        }

        public override void Prepare(VoiceCallParameters parameter)
        {
            voiceCallParameters = parameter;
        }

        public ICommand CancelCallCommand
        {
            get
            {
                // Each command is created on first access and cached, so bindings always get the
                // same instance.
                cancelCallCommand = cancelCallCommand ?? new MvxCommand(() =>
                {
                    CancelCall();
                });
                return cancelCallCommand;
            }
        }

        public ICommand MuteCommand
        {
            get
            {
                muteCommand = muteCommand ?? new MvxCommand(() =>
                {
                    // Goes through the property so the setter raises change notification and mutes
                    // or unmutes the call.
                    IsMuted = !IsMuted;
                });
                return muteCommand;
            }
        }

        public ICommand ToggleSpeakerCommand
        {
            get
            {
                toggleSpeakerCommand = toggleSpeakerCommand ?? new MvxCommand(() =>
                {
                    IsSpeakerOn = !IsSpeakerOn;
                });
                return toggleSpeakerCommand;
            }
        }

        #region Properties

        public bool IsMuted
        {
            get
            {
                return isMuted;
            }
            set
            {
                // The SetProperty result is ignored, so the value is passed to the call even when
                // it has not changed.
                SetProperty(ref isMuted, value);
                activeCall?.Mute(value);
            }
        }

        public string StatusText
        {
            get
            {
                return statusText;
            }
            set
            {
                SetProperty(ref statusText, value);
            }
        }

        public bool IsSpeakerOn
        {
            get
            {
                return isSpeakerOn;
            }
            set
            {
                // The device is switched only when the value actually changes, and Activate is
                // called after each switch.
                if (SetProperty(ref isSpeakerOn, value))
                {
                    if (isSpeakerOn)
                    {
                        audioSwitch.SelectDevice(spearker);
                    }
                    else
                    {
                        audioSwitch.SelectDevice(earpiece);
                    }
                    audioSwitch.Activate();
                }
            }
        }

        #endregion Properties
    }
}
