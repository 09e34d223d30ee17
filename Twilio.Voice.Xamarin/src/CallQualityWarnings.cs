#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin
{
    /// <summary>
    ///     Warnings the SDK raises while the network or the audio degrades a call.
    /// </summary>
    public enum CallQualityWarnings
    {
        HighRtt,
        HighJitter,
        HighPacketLoss,
        LowMos,
        ConstantAudioInputLevel
    }
}
