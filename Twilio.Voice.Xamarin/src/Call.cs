using System;
using System.Linq;
using Twilio.Voice.Xamarin.Platforms.Android;
using Twilio.Voice.Xamarin.Platforms.Android.Extensions;

#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin
{
    /// <summary>
    ///     Represents a Twilio Voice Call. Provides a set of control methods for managing calls.
    /// </summary>
    public class Call
    {
        #region public types

        /// <summary>
        ///     Issues that can be reported for a Call.
        /// </summary>
        public enum Issue
        {
            /// <summary>
            ///     No call quality issues experienced.
            /// </summary>
            NotReported = 0,

            /// <summary>
            ///     Call dropped intermittently. No audio heard...
            /// </summary>
            DroppedCall = 1,

            /// <summary>
            ///     Latency between the parties on the call. Time delay before someone answers...
            /// </summary>
            AudioLatency = 2,

            /// <summary>
            ///     Can hear other party on the call, but they cannot hear you...
            /// </summary>
            OneWayAudio = 3,

            /// <summary>
            ///     Call contained audible dropouts during the call...
            /// </summary>
            ChoppyAudio = 4,

            /// <summary>
            ///     Call contained excessive background noise during the call...
            /// </summary>
            NoisyCall = 5,

            /// <summary>
            ///     Call contained echo, speaking portion of the call...
            /// </summary>
            Echo = 6
        }

        /// <summary>
        ///     Scores that can be reported for a Call.
        /// </summary>
        public enum Score
        {
            /// <summary>
            ///     Score not reported for a call.
            /// </summary>
            NotReported = 0,

            /// <summary>
            ///     The worst score on the scale.
            /// </summary>
            One = 1,

            /// <summary>
            ///     Poor score on the scale.
            /// </summary>

            Two = 2,

            /// <summary>
            ///     Average score on the scale.
            /// </summary>
            Three = 3,

            /// <summary>
            ///     Good score on the scale.
            /// </summary>
            Four = 4,

            /// <summary>
            ///     The best score on the scale.
            /// </summary>
            Five = 5
        }

        /// <summary>
        ///     Enumeration of possible Call states.
        /// </summary>
        public enum State
        {
            /// <summary>
            ///     This state indicates that call is currently initializing and is connecting to the
            ///     Twilio infrastructure.
            /// </summary>
            Connecting = 0,

            /// <summary>
            ///     This state indicates that the call is ringing on the remote end for
            ///     outgoing calls and on the local end for inbound calls.
            /// </summary>
            Ringing = 1,

            /// <summary>
            ///     This state indicates that the call is bridged and media is being passed
            ///     between the call participants.
            /// </summary>
            Connected = 2,

            /// <summary>
            ///     This state indicates that the call is attempting to reconnect to the Twilio infrastructure.
            /// </summary>
            Reconnecting = 3,

            /// <summary>
            ///     This state indicates that the call has terminated.
            /// </summary>
            Disconnected = 4
        }

        #endregion public types

        #region private fields

        /// <summary>
        /// The native call every control method and property forwards to.
        /// </summary>
        private Com.Twilio.Voice.Call call;

        #endregion

        #region events

        public event EventHandler<CallConnectedEventArgs>? Connected;
        public event EventHandler<CallDisconnectedEventArgs>? Disconnected;
        public event EventHandler<CallRingingEventArgs>? Ringing;
        public event EventHandler<CallReconnectingEventArgs>? Reconnecting;
        public event EventHandler<CallReconnectedEventArgs>? Reconnected;
        public event EventHandler<CallConnectFailureEventArgs>? ConnectFailed;
        public event EventHandler<CallQualityWarningsEventArgs>? CallQualityWarningsChanged;

        #endregion

        #region public properties

        /// <summary>
        ///     Returns the value of From or “client:name” if connected to a client.
        /// </summary>
        public string From => GetFrom();


        /// <summary>
        ///     Returns the value of To or “client:name” if connected to a client.
        /// </summary>
        public string To => GetTo();


        /// <summary>
        ///     Returns the string SID of the Call.
        /// </summary>
        public string Sid => GetSid();


        /// <summary>
        ///     Returns the current state of the call.
        /// </summary>
        public State CallState => GetState();

        #endregion public properties

        #region constructors

        /// <summary>
        /// Subscribes to one listener per call and re-raises each native callback with this wrapper
        /// as sender and Call, so handlers never see the native call.
        /// </summary>
        public Call(Com.Twilio.Voice.Call call, CallListener callListener)
        {
            this.call = call;

            callListener.Connected += (sender, e) => Connected?.Invoke(this, new CallConnectedEventArgs
            {
                Call = this,
            });

            // A CallException is built only when the native error is a VoiceException; any other
            // error, or none, leaves CallException null.
            callListener.Disconnected += (sender, e) => Disconnected?.Invoke(this, new CallDisconnectedEventArgs
            {
                Call = this,
                CallException = e.Exception is Com.Twilio.Voice.VoiceException voiceException ? new CallException(
                    voiceException.ErrorCode,
                    voiceException.Message!,
                    voiceException.Explanation!
                    ) : null,
            });

            callListener.Ringing += (sender, e) => Ringing?.Invoke(this, new CallRingingEventArgs
            {
                Call = this,
            });

            // Same conversion as for disconnects: non-voice errors become a null Exception.
            callListener.Reconnecting += (sender, e) => Reconnecting?.Invoke(this, new CallReconnectingEventArgs
            {
                Call = this,
                Exception = e.Exception is Com.Twilio.Voice.VoiceException voiceException ? new CallException(
                    voiceException.ErrorCode,
                    voiceException.Message!,
                    voiceException.Explanation!
                    ) : null,
            });

            callListener.Reconnected += (sender, e) => Reconnected?.Invoke(this, new CallReconnectedEventArgs
            {
                Call = this,
            });

            // Same conversion again; ConnectFailed may carry a null Exception.
            callListener.ConnectFailure += (sender, e) => ConnectFailed?.Invoke(this, new CallConnectFailureEventArgs
            {
                Call = this,
                Exception = e.Exception is Com.Twilio.Voice.VoiceException voiceException ? new CallException(
                    voiceException.ErrorCode,
                    voiceException.Message!,
                    voiceException.Explanation!
                    ) : null
            });

            // Both warning sets are copied into new lists of common enum values when the event
            // fires.
            callListener.CallQualityWarningsChanged += (sender, e) => CallQualityWarningsChanged?.Invoke(this, new CallQualityWarningsEventArgs
            {
                Call = this,
                CurrentWarnings = e.CurrentWarnings.Select(w => w.ToCommon()).ToList(),
                PreviousWarnings = e.PreviousWarnings.Select(w => w.ToCommon()).ToList(),
            });
        }

        #endregion

        #region public methods

        /// <summary>
        ///     Gracefully terminates the call and notifies the listener.
        /// </summary>
        public void Disconnect()
        {
            call.Disconnect();
        }

        /// <summary>
        ///     Places an active call on hold or releases a call from hold. <br/>
        ///     The receiving party will hear a default hold audio message or a custom message recorded by the SDK user.
        /// </summary>
        /// <param name="hold"> true to hold, false to un-hold </param>
        public void Hold(bool hold)
        {
            call.Hold(hold);
        }

        /// <summary>
        ///     Mutes or un-mutes the call.
        /// </summary>
        /// <param name="mute"> true to mute, false to un-mute </param>
        public void Mute(bool mute)
        {
            call.Mute(mute);
        }

        /// <summary>
        ///     Posts subjective quality feedback for the call to Twilio.
        /// </summary>
        /// <param name="score">
        ///     How the call felt to you, ranging from <see cref="Score.Five"/> to
        ///     <see cref="Score.One"/>.
        /// </param>
        /// <param name="issue">
        ///     The worst issue you experienced during the call. If the call felt okay, use
        ///     <see cref="Issue.NotReported"/>.
        /// </param>
        public void PostFeedback(Score score, Issue issue)
        {
            // Score and issue are mapped to their native enums first; NotReported is passed
            // through like any other value.
            call.PostFeedback(score.ToNative(), issue.ToNative());
        }

        /// <summary>
        ///     Send a DTMF tone(s) to your TwiML app (which can be parsed as &lt;Gather&gt; digits).
        /// </summary>
        /// <param name="digits">
        ///     The digits to send in the DTMF tone. Alphanumeric characters (a-z, A-Z, 1-10) and
        ///     the "#" and "*" symbols are allowed; other characters will be filtered out.
        /// </param>
        public void SendDigits(string digits)
        {
            // Digits are passed unchanged; any filtering happens in the native SDK.
            call.SendDigits(digits);
        }

        #endregion public methods

        #region private methods

        private string GetFrom()
        {
            return call.From;
        }

        private string GetTo()
        {
            return call.To;
        }

        private string GetSid()
        {
            return call.Sid;
        }

        /// <summary>
        /// Reads the native state on each access, so the value can change between reads.
        /// </summary>
        private State GetState()
        {
            return call.GetState().ToCommon();
        }

        #endregion private methods
    }
}
