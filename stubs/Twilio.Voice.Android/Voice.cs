// Stands in for the Android voice SDK's Voice, its options, codecs and exceptions (com.twilio.voice): registration and calls answered on this machine.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Com.Twilio.Voice
{
    public enum LogLevel { All, Trace, Debug, Info, Warning, Error, Fatal, Off }

    public enum LogModule { Core, Platform, Signaling, Webrtc }

    public enum IceTransportPolicy { All, Relay }

    public static class Voice
    {
        public enum RegistrationChannel { Fcm }

        static readonly Dictionary<LogModule, LogLevel> moduleLevels = new Dictionary<LogModule, LogLevel>();

        public static LogLevel LogLevel { get; set; } = LogLevel.Error;

        /// <summary>
        /// This is the version of the assembly holding this class, not the voice SDK release
        /// version that the real Voice.getVersion returns.
        /// </summary>
        public static string Version => typeof(Voice).Assembly.GetName().Version.ToString();

        /// <summary>Whether this machine reaches the voice service; a host clears it to take the phone offline.</summary>
        public static bool ServiceReachable { get; set; } = true;

        public static LogLevel GetModuleLogLevel(LogModule module) => moduleLevels.TryGetValue(module, out var level) ? level : LogLevel;

        public static void SetModuleLogLevel(LogModule module, LogLevel level) => moduleLevels[module] = level;

        public static Call Connect(Context context, string accessToken, Call.IListener listener) =>
            Connect(context, new ConnectOptions.Builder(accessToken).Build(), listener);

        /// <summary>The call starts connecting; its listener hears how it goes.</summary>
        public static Call Connect(Context context, ConnectOptions options, Call.IListener listener) => new Call(options, listener);

        /// <summary>
        /// The listener is called on the caller's thread before Register returns, and any non-empty
        /// token passes while ServiceReachable holds; the real SDK answers later, after the service
        /// has checked the token.
        /// </summary>
        public static void Register(string accessToken, RegistrationChannel channel, string fcmToken, IRegistrationListener listener)
        {
            var refusal = Refusal(accessToken);
            if (refusal == null) listener.OnRegistered(accessToken, fcmToken);
            else listener.OnError(new RegistrationException(31301, "Registration failed", refusal), accessToken, fcmToken);
        }

        public static void Unregister(string accessToken, RegistrationChannel channel, string fcmToken, IUnregistrationListener listener)
        {
            var refusal = Refusal(accessToken);
            if (refusal == null) listener.OnUnregistered(accessToken, fcmToken);
            else listener.OnError(new RegistrationException(31301, "Unregistration failed", refusal), accessToken, fcmToken);
        }

        /// <summary>Why the service turns a request with this token away, or null when it takes it.</summary>
        internal static string Refusal(string accessToken) =>
            !ServiceReachable ? "The voice service cannot be reached" : string.IsNullOrEmpty(accessToken) ? "The access token is empty" : null;
    }

    public class ConnectOptions : Java.Lang.Object
    {
        internal string AccessToken { get; private set; }
        internal IDictionary<string, string> Params { get; private set; } = new Dictionary<string, string>();

        /// <summary>No media flows here, so DSCP, ICE and codec choices are taken and have no effect.</summary>
        public class Builder
        {
            readonly ConnectOptions options = new ConnectOptions();

            public Builder(string accessToken) { options.AccessToken = accessToken; }

            public Builder EnableDscp(bool enable) => this;
            public Builder EnableIceGatheringOnAnyAddressPorts(bool enable) => this;
            public Builder IceOptions(IceOptions iceOptions) => this;
            public Builder PreferAudioCodecs(IList<AudioCodec> codecs) => this;

            public Builder Params(IDictionary<string, string> parameters)
            {
                options.Params = new Dictionary<string, string>(parameters);
                return this;
            }

            /// <summary>
            /// Build hands back the single instance this builder holds, so a Params call after
            /// Build changes options already built; the SDK's builder makes a new ConnectOptions
            /// each time.
            /// </summary>
            public ConnectOptions Build() => options;
        }
    }

    public class IceOptions : Java.Lang.Object
    {
        public class Builder
        {
            /// <summary>
            /// The servers and the transport policy are discarded, and Build returns an empty
            /// IceOptions.
            /// </summary>
            public Builder IceServers(ICollection<IceServer> servers) => this;
            public Builder IceTransportPolicy(IceTransportPolicy policy) => this;
            public IceOptions Build() => new IceOptions();
        }
    }

    public class IceServer : Java.Lang.Object
    {
        public IceServer(string url, string username, string password) { }
    }

    public abstract class AudioCodec : Java.Lang.Object { }

    public class OpusCodec : AudioCodec
    {
        /// <summary>
        /// The bitrate is not kept, unlike the SDK's codec, which carries it into the call.
        /// </summary>
        public OpusCodec(int maxAverageBitrate) { }
    }

    public class PcmuCodec : AudioCodec { }

    public class VoiceException : Java.Lang.Exception
    {
        public VoiceException(int errorCode, string message, string explanation) : base(message)
        {
            ErrorCode = errorCode;
            Explanation = explanation;
        }

        public int ErrorCode { get; }
        public string Explanation { get; }
    }

    public class CallException : VoiceException
    {
        public CallException(int errorCode, string message, string explanation) : base(errorCode, message, explanation) { }
    }

    public class RegistrationException : VoiceException
    {
        public RegistrationException(int errorCode, string message, string explanation) : base(errorCode, message, explanation) { }
    }
}
