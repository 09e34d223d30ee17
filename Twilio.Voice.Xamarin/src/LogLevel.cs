#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin
{
    /// <summary>
    ///     Log levels of the SDK, from the most to the least verbose; each level logs its own
    ///     messages and those of the levels after it.
    /// </summary>
    public enum LogLevel
    {
        All,
        Trace,
        Debug,
        Info,
        Warning,
        Error,
        Fatal,
        Off
    }
}
