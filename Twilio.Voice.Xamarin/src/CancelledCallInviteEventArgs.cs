/*
 * Event data for Voice.CallInviteCancelled. It has no fields, only a parameterless constructor.
 */
#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin
{
    public class CancelledCallInviteEventArgs
    {
        public CancelledCallInviteEventArgs()
        {
        }
    }
}
