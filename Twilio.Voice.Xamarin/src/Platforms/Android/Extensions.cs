using System;

#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin.Platforms.Android.Extensions
{
    /// <summary>
    /// Converts between the wrapper's types and the native SDK's. The enums on both sides carry
    /// the same member names, so values are matched by name; a value with no native match (such
    /// as RegistrationChannel.Unset) throws ArgumentException.
    /// </summary>
    internal static class NativeConversions
    {
        public static Com.Twilio.Voice.LogLevel ToNative(this LogLevel level) => ByName<Com.Twilio.Voice.LogLevel>(level);

        public static LogLevel ToCommon(this Com.Twilio.Voice.LogLevel level) => ByName<LogLevel>(level);

        public static Com.Twilio.Voice.LogModule ToNative(this LogModule module) => ByName<Com.Twilio.Voice.LogModule>(module);

        public static Com.Twilio.Voice.Voice.RegistrationChannel ToNative(this RegistrationChannel channel) =>
            ByName<Com.Twilio.Voice.Voice.RegistrationChannel>(channel);

        public static Com.Twilio.Voice.IceTransportPolicy ToNative(this IceTransportPolicy policy) =>
            ByName<Com.Twilio.Voice.IceTransportPolicy>(policy);

        public static Com.Twilio.Voice.Call.Score ToNative(this Call.Score score) => ByName<Com.Twilio.Voice.Call.Score>(score);

        public static Com.Twilio.Voice.Call.Issue ToNative(this Call.Issue issue) => ByName<Com.Twilio.Voice.Call.Issue>(issue);

        public static Call.State ToCommon(this Com.Twilio.Voice.Call.State state) => ByName<Call.State>(state);

        public static CallQualityWarnings ToCommon(this Com.Twilio.Voice.Call.CallQualityWarning warning) => ByName<CallQualityWarnings>(warning);

        public static AudioDevice ToCommon(this Com.Twilio.Audioswitch.AudioDevice device) => new AudioDevice(device);

        public static Com.Twilio.Audioswitch.AudioDevice ToNative(this AudioDevice device) => device.NativeDevice;

        private static T ByName<T>(Enum value) where T : struct, Enum => Enum.Parse<T>(value.ToString());
    }
}
