using System.Collections.Generic;

#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin
{
    /// <summary>
    /// Both setters are internal, so code outside this assembly cannot change these values.
    /// </summary>
    public class IceOptions
    {
        /// <summary>
        ///     The Ice servers that the SDK should use for ICE negotiation. Leave this empty to use the Twilio ICE servers.
        /// </summary>
        public ICollection<IceServer>? IceServers { get; internal set; } = null;

        /// <summary>
        ///     The TURN transport types the SDK should use. Defaults to IceTransportType.All
        /// </summary>
        public IceTransportPolicy IceTransportPolicy { get; internal set; } = IceTransportPolicy.All;
    }
}
