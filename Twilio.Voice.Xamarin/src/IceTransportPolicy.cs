#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin
{
    /// <summary>
    ///     Which ICE candidates a call may use.
    /// </summary>
    public enum IceTransportPolicy
    {
        /// <summary>
        ///     Every candidate type, direct and relayed.
        /// </summary>
        All,

        /// <summary>
        ///     Only candidates relayed through TURN servers.
        /// </summary>
        Relay
    }
}
