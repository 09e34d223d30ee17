#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin
{
    /// <summary>
    /// Call is always set by the wrapper, although it is declared nullable.
    /// </summary>
    public class CallReconnectedEventArgs
    {
        /// <summary>
        ///     The current active call object.
        /// </summary>
        public Call? Call { get; set; } 
    }
}
