/*
 * Turns the native registration callback into .NET events. Success raises Registered with the
 * access and FCM tokens, and failure raises Error with the exception and the same tokens.
 * RegistrationErrorEventArgs derives from RegistrationEventArgs, so a handler of either event can
 * read the tokens, and the unregistration listener reuses both types.
 */
using System;

#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin.Platforms.Android
{
    /// <summary>
    /// Receives the outcome of Voice.Register and raises it as Registered or Error.
    /// </summary>
    public class RegistrationListener : Java.Lang.Object, Com.Twilio.Voice.IRegistrationListener
    {
        public event EventHandler<RegistrationErrorEventArgs>? Error;
        public event EventHandler<RegistrationEventArgs>? Registered;

        public void OnError(Com.Twilio.Voice.RegistrationException? registrationException, string? accessToken, string? fcmToken)
        {
            // The ! operators only quiet the compiler's nullable checks; a null from the native
            // side is stored in the args as it is, despite their non-nullable properties.
            Error?.Invoke(this, new RegistrationErrorEventArgs(registrationException!, accessToken!, fcmToken!));
        }

        public void OnRegistered(string? accessToken, string? fcmToken)
        {
            Registered?.Invoke(this, new RegistrationEventArgs(accessToken!, fcmToken!));
        }
    }

    /// <summary>
    /// The tokens a registration or unregistration was made with.
    /// </summary>
    public class RegistrationEventArgs : EventArgs
    {
        public string AccessToken { get; }
        public string FcmToken { get; }

        public RegistrationEventArgs(string accessToken, string fcmToken)
        {
            AccessToken = accessToken;
            FcmToken = fcmToken;
        }
    }

    public class RegistrationErrorEventArgs : RegistrationEventArgs
    {
        public Com.Twilio.Voice.RegistrationException RegistrationException { get; }

        public RegistrationErrorEventArgs(Com.Twilio.Voice.RegistrationException registrationException, string accessToken, string fcmToken)
            : base(accessToken, fcmToken)
        {
            RegistrationException = registrationException;
        }
    }
}
