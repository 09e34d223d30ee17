#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin
{
    /// <summary>
    ///     Parts of the SDK whose log level can be set on their own.
    /// </summary>
    public enum LogModule
    {
        Core,
        Platform,
        Signaling,
        Webrtc
    }
}
