using System.Collections.Generic;

#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin
{
    /// <summary>
    /// Settings copied into a native ConnectOptions builder when passed to Voice.Connect.
    /// </summary>
    public class ConnectOptions
    {
        /// <summary>
        ///     Call Access Token, see <see cref="Voice.Connect(ConnectOptions)"/> for more details.
        /// </summary>
        public string AccessToken { get; set; } = null!;

        /// <summary>
        ///     Whether or not to mark media packets with Differentiated Services Code Point (DSCP).
        ///     Should be true if on a trusted network.
        /// </summary>
        public bool EnableDscp { get; set; }

        /// <summary>
        ///     Enable the gathering of additional ICE candidates on any address port. For more details see
        ///     https://webrtcglossary.com/ice/#how-does-ice-work.
        /// </summary>
        public bool EnableIceGatheringOnAnyAddressPorts { get; set; } = false;

        /// <summary>
        ///     ICE Options that will be used when gathering candidates and initializing the call.
        /// </summary>
        public IceOptions? IceOptions { get; set; }

        /// <summary>
        ///     Key/Value pairs that will be passed to your TwiML App. Note that these values can be spoofed by a malicious
        ///     client to pass arbitrary key/value pairs, so your signaling server or TwiML App must be prepared for spoofing.
        ///     Maximum of 20 param sets allowed.
        /// </summary>
        public Dictionary<string, string>? Params { get; set; }

        /// <summary>
        ///     Allows you to prefer a specific codec. If the browser and gateway both support the specified
        ///     codec, it will be used for the call. If not, Twilio's preferred codec will be used.
        ///     <br/>
        ///     <br/>Preferring a single codec will cause non-preferred codecs to be excluded from encoding. OPUS should be used
        ///     for calls on reliable networks and PCMU is more tolerant of higher latencies and packet loss.
        ///     <br/>
        ///     <br/> Android and iOS use OPUS by default. JavaScript uses OPUS and PCMU by default. Additional
        ///     information can be found here: https://www.twilio.com/docs/voice/voip-codecs
        ///     <br/>
        ///     <br/>
        ///     <br/><b>Maximum length: 2</b>
        /// </summary>
        public List<AudioCodec>? PreferAudioCodecs { get; set; }
    }
}
