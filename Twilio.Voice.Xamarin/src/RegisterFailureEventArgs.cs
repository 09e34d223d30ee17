/*
 * Event data for Voice.RegisterFailed: the wrapped registration error plus the access and push
 * tokens that the native listener reported.
 */
#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin
{
    public class RegisterFailureEventArgs
    {
        public RegistrationException RegistrationException { get; set; } = null!;
        public string AccessToken { get; set; } = null!;
        public string PushToken { get; set; } = null!;

        public RegisterFailureEventArgs()
        {
        }
    }
}
