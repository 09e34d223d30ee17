using System;
#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin
{
    /// <summary>
    /// Call is set by the wrapper, but the property type still allows null.
    /// </summary>
    public class CallConnectFailureEventArgs
    {
        /// <summary>
        ///     The Call object. This Call will be in disconnected state.
        /// </summary>

        public Call? Call { get; set; } = null;

        /// <summary>
        ///     The CallException that terminated the Call.
        /// </summary>

        public CallException? Exception { get; set; }
    }
}
