#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin
{
    /// <summary>
    /// Always carries the wrapper that raised the event.
    /// </summary>
    public class CallConnectedEventArgs
    {
        /// <summary>
        ///     The active Call object.
        /// </summary>
        public Call Call { get; set; } = null!;
    }
}
