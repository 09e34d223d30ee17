using System;
#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin
{
    /// <summary>
    /// Call is always set, and Exception may be null.
    /// </summary>
    public class CallReconnectingEventArgs
    {
        /// <summary>
        ///     The Call object that is in reconnecting state.
        /// </summary>
        public Call Call { get; set; } = null!;

        /// <summary>
        ///     The CallException that terminated the Call.
        /// </summary>

        public CallException? Exception { get; set; }
    }
}
