// Stands in for the Android voice SDK's Call (com.twilio.voice): an outgoing call rings, then connects, unless the service turns it away.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Runtime;

namespace Com.Twilio.Voice
{
    public class Call : Java.Lang.Object
    {
        public enum State { Connecting, Ringing, Connected, Reconnecting, Disconnected }

        public enum Score { NotReported, One, Two, Three, Four, Five }

        public enum Issue { NotReported, DroppedCall, AudioLatency, OneWayAudio, ChoppyAudio, NoisyCall, Echo }

        public enum CallQualityWarning { HighRtt, HighJitter, HighPacketLoss, LowMos, ConstantAudioInputLevel }

        public interface IListener : IJavaObject
        {
            void OnConnectFailure(Call call, CallException exception);
            void OnRinging(Call call);
            void OnConnected(Call call);
            /// <summary>
            /// Nothing in this stub raises OnReconnecting, OnReconnected or
            /// OnCallQualityWarningsChanged; a call here only fails to connect, rings, connects or
            /// disconnects.
            /// </summary>
            void OnReconnecting(Call call, CallException exception);
            void OnReconnected(Call call);
            void OnDisconnected(Call call, CallException exception);
            void OnCallQualityWarningsChanged(Call call, ISet<CallQualityWarning> currentWarnings, ISet<CallQualityWarning> previousWarnings);
        }

        /// <summary>How long the service takes to reach the other side, and how long that side rings.</summary>
        static readonly TimeSpan ReachTime = TimeSpan.FromMilliseconds(200), RingTime = TimeSpan.FromMilliseconds(800);

        readonly IListener listener;
        readonly object gate = new object();
        State state = State.Connecting;
        bool muted, held;

        internal Call(ConnectOptions options, IListener listener)
        {
            this.listener = listener;
            Sid = "CA" + Guid.NewGuid().ToString("N");
            To = options.Params.TryGetValue("to", out var to) ? to : null;
            Dial(options.AccessToken);
        }

        public string From { get; }
        public string To { get; }
        public string Sid { get; }

        public State GetState()
        {
            lock (gate) return state;
        }

        /// <summary>
        /// Only records the flag, which nothing reads; the SDK's mute stops sending microphone
        /// audio.
        /// </summary>
        public void Mute(bool mute) => muted = mute;

        /// <summary>
        /// Likewise only records the flag, where the SDK puts the call on hold.
        /// </summary>
        public void Hold(bool hold) => held = hold;

        /// <summary>Nothing here collects call feedback or tones, so both are only accepted.</summary>
        public void PostFeedback(Score score, Issue issue) { }

        public void SendDigits(string digits) { }

        public void Disconnect()
        {
            if (Move(null, State.Disconnected)) listener.OnDisconnected(this, null);
        }

        async void Dial(string accessToken)
        {
            await Task.Delay(ReachTime);
            var refusal = Voice.Refusal(accessToken);
            if (refusal != null)
            {
                if (Move(State.Connecting, State.Disconnected)) listener.OnConnectFailure(this, new CallException(31005, "Connection error", refusal));
                return;
            }
            if (!Move(State.Connecting, State.Ringing)) return;
            listener.OnRinging(this);
            await Task.Delay(RingTime);
            if (Move(State.Ringing, State.Connected)) listener.OnConnected(this);
        }

        /// <summary>Moves from the given state (null: any but Disconnected) and tells whether it did.</summary>
        bool Move(State? from, State to)
        {
            lock (gate)
            {
                if (from == null ? state == State.Disconnected : state != from) return false;
                state = to;
                return true;
            }
        }
    }
}
