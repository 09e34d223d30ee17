/*
 * Carries no state or behavior; it has only a public parameterless constructor.
 */
#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin
{
    public class CallInvite
    {
        public CallInvite()
        {
        }
    }
}
