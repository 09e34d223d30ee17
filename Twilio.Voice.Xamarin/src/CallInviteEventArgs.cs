/*
 * Event data for Voice.CallInviteReceived. It has no fields, only a parameterless constructor.
 */
#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin
{
    public class CallInviteEventArgs
    {
        public CallInviteEventArgs()
        {
        }
    }
}
