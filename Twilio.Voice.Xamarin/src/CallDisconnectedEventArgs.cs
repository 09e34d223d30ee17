#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin
{
    /// <summary>
    /// Raised on both graceful and error disconnects.
    /// </summary>
    public class CallDisconnectedEventArgs
    {
        /// <summary>
        ///     The terminated Call object.
        /// </summary>
        public Call Call { get; set; } = null!;

        /// <summary>
        ///     The CallException that terminated the Call. This value might be null until the call is
        ///     fully connected.
        /// </summary>

        public CallException? CallException { get; set; }
    }
}
