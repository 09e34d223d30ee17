/*
 * Relays the native unregistration outcome as events built from the same args types as
 * RegistrationListener, so one error handler can be attached to both listeners. The tokens pass
 * through unchanged, null included.
 */
using System;

#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin.Platforms.Android
{
    /// <summary>
    /// Receives the outcome of Voice.Unregister and raises it as Unregistered or Error.
    /// </summary>
    public class UnregistrationListener : Java.Lang.Object, Com.Twilio.Voice.IUnregistrationListener
    {
        public event EventHandler<RegistrationErrorEventArgs>? Error;
        public event EventHandler<RegistrationEventArgs>? Unregistered;

        public void OnError(Com.Twilio.Voice.RegistrationException? registrationException, string? accessToken, string? fcmToken)
        {
            Error?.Invoke(this, new RegistrationErrorEventArgs(registrationException!, accessToken!, fcmToken!));
        }

        public void OnUnregistered(string? accessToken, string? fcmToken)
        {
            Unregistered?.Invoke(this, new RegistrationEventArgs(accessToken!, fcmToken!));
        }
    }
}
