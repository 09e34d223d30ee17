/*
 * Codec choices for a call. Each subclass supplies a fixed name, and NativeClassExtensions maps
 * OpusCodec (with its bitrate) and PcmuCodec to native codecs.
 */
#pragma warning disable CA1416
#nullable enable


namespace Twilio.Voice.Xamarin
{
    public abstract class AudioCodec
    {
        public abstract string Name { get; }
    }

    public class OpusCodec : AudioCodec
    {
        public int MaxAverageBitrate { get; set; }

        public override string Name => "OPUS";

        public OpusCodec(int maxAverageBitrate)
        {
            MaxAverageBitrate = maxAverageBitrate;
        }
    }

    public class PcmuCodec : AudioCodec
    {
        public override string Name => "PCMU";
    }
}
