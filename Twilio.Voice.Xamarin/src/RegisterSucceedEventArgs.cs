/*
 * Event data for Voice.RegisterSucceeded: the access token and push token that the native listener
 * reported.
 */
#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin
{
    public class RegisterSucceedEventArgs
    {
        public string AccessToken { get; set; } = null!;
        public string PushToken { get; set; } = null!;

        public RegisterSucceedEventArgs()
        {
        }
    }
}
