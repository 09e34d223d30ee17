#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin
{
    /// <summary>
    ///     The push channel incoming calls are delivered through.
    /// </summary>
    public enum RegistrationChannel
    {
        /// <summary>
        ///     No channel chosen; Register and Unregister refuse to run with it.
        /// </summary>
        Unset,

        /// <summary>
        ///     Firebase Cloud Messaging; the push token is the FCM token.
        /// </summary>
        Fcm
    }
}
