/*
 * Static entry point to the native voice SDK. It forwards log settings and version reads, places
 * outgoing calls, and registers or unregisters for incoming-call push messages. Initialize must
 * run before registration, because it creates the two listeners that Register and Unregister hand
 * to the native calls and that turn native results into the public events. Register and Unregister
 * also need RegistrationChannel set to something other than Unset. Each Connect builds its own
 * CallListener, so every Call receives only its own native callbacks.
 */
using System;
using System.Runtime.CompilerServices;
using Twilio.Voice.Xamarin.Platforms.Android;
using Twilio.Voice.Xamarin.Platforms.Android.Extensions;

#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin
{
    public static class Voice
    {
        #region events
        public static event EventHandler<CallInviteEventArgs>? CallInviteReceived;
        public static event EventHandler<CancelledCallInviteEventArgs>? CallInviteCancelled;
        public static event EventHandler<RegisterSucceedEventArgs>? RegisterSucceeded;
        public static event EventHandler<RegisterFailureEventArgs>? RegisterFailed;
        public static event EventHandler<UnregisterSucceedEventArgs>? UnregisterSucceeded;
        public static event EventHandler<UnregisterFailureEventArgs>? UnregisterFailed;
        #endregion

        #region private fields
        /// <summary>
        /// Null until Initialize runs; calling Initialize again replaces both listeners with new
        /// ones.
        /// </summary>
        private static RegistrationListener registrationListener = null!;
        private static UnregistrationListener unregistrationListener = null!;
        #endregion

        #region public properties
        public static string Version => GetVersion();
        /// <summary>
        /// Reads and writes go straight to the native SDK's global level, so nothing is cached
        /// here.
        /// </summary>
        public static LogLevel LogLevel { get => GetLogLevel(); set => SetLogLevel(value); }
        /// <summary>
        /// Unset by default, which makes Register and Unregister throw InvalidOperationException
        /// until a channel is assigned.
        /// </summary>
        public static RegistrationChannel RegistrationChannel { get; set; } = RegistrationChannel.Unset;
        #endregion

        #region public methods
        public static LogLevel GetModuleLogLevel(LogModule module)
        {
            return Com.Twilio.Voice.Voice.GetModuleLogLevel(module.ToNative()).ToCommon();
        }

        public static void SetModuleLogLevel(LogModule module, LogLevel logLevel)
        {
            Com.Twilio.Voice.Voice.SetModuleLogLevel(module.ToNative(), logLevel.ToNative());
        }

        /// <summary>
        /// Creates the listener first because the native connect and the Call wrapper both need the
        /// same instance: native callbacks fire on it, and the wrapper subscribes to its events.
        /// </summary>
        public static Call Connect(string accessToken)
        {
            var callListener = new CallListener();
            var native = Com.Twilio.Voice.Voice.Connect(Android.App.Application.Context, accessToken, callListener);
            return native.ToCommon(callListener);
        }

        /// <summary>
        /// Works like the token overload, but the options are converted by ToNative, which throws
        /// ArgumentNullException for null options.
        /// </summary>
        public static Call Connect(ConnectOptions options)
        {
            var callListener = new CallListener();
            var native = Com.Twilio.Voice.Voice.Connect(Android.App.Application.Context, options.ToNative(), callListener);
            return native.ToCommon(callListener);
        }

        public static void Register(string accessToken, string pushToken)
        {
            // Checked before the native call, so an unset channel never reaches
            // RegistrationChannel.ToNative or the SDK.
            if (RegistrationChannel == RegistrationChannel.Unset)
            {
                throw new InvalidOperationException("RegistrationChannel must be set before calling Register");
            }
            Com.Twilio.Voice.Voice.Register(accessToken, RegistrationChannel.ToNative(), pushToken, registrationListener);
        }

        public static void Unregister(string accessToken, string pushToken)
        {
            if (RegistrationChannel == RegistrationChannel.Unset)
            {
                throw new InvalidOperationException("RegistrationChannel must be set before calling Unregister");
            }
            Com.Twilio.Voice.Voice.Unregister(accessToken, RegistrationChannel.ToNative(), pushToken, unregistrationListener);
        }

        /// <summary>
        ///     Initialization method for this plugin that needs to be called once before registering or
        ///     unregistering.<br />
        ///     This method creates the registration and unregistration listeners and forwards their results to the
        ///     <see cref="RegisterSucceeded"/>, <see cref="RegisterFailed"/>, <see cref="UnregisterSucceeded"/> and
        ///     <see cref="UnregisterFailed"/> events.
        /// </summary>
        public static void Initialize()
        {
            registrationListener = new RegistrationListener();
            // A native error is copied into a new RegistrationException and raised with the sender
            // the listener passed on. The native FcmToken becomes PushToken.
            registrationListener.Error += (sender, e) =>
            {
                RegisterFailed?.Invoke(sender, new RegisterFailureEventArgs
                {
                    AccessToken = e.AccessToken,
                    PushToken = e.FcmToken,
                    RegistrationException = new RegistrationException(
                        e.RegistrationException.ErrorCode,
                        e.RegistrationException.Message!,
                        e.RegistrationException.Explanation!
                    )
                });
            };
            registrationListener.Registered += (sender, e) =>
            {
                RegisterSucceeded?.Invoke(sender, new RegisterSucceedEventArgs
                {
                    AccessToken = e.AccessToken,
                    PushToken = e.FcmToken
                });
            };

            // Mirrors the registration listener: Unregister errors and successes become
            // UnregisterFailed and UnregisterSucceeded, with the same field mapping.
            unregistrationListener = new UnregistrationListener();
            unregistrationListener.Error += (sender, e) =>
            {
                UnregisterFailed?.Invoke(sender, new UnregisterFailureEventArgs
                {
                    RegistrationException = new RegistrationException(
                        e.RegistrationException.ErrorCode,
                        e.RegistrationException.Message!,
                        e.RegistrationException.Explanation!
                    ),
                    AccessToken = e.AccessToken,
                    PushToken = e.FcmToken
                });
            };
            unregistrationListener.Unregistered += (sender, e) =>
            {
                UnregisterSucceeded?.Invoke(sender, new UnregisterSucceedEventArgs
                {
                    AccessToken = e.AccessToken,
                    PushToken = e.FcmToken
                });
            };
        }

        #endregion

        #region private methods

        private static LogLevel GetLogLevel()
        {
            return Com.Twilio.Voice.Voice.LogLevel.ToCommon();
        }

        private static void SetLogLevel(LogLevel level)
        {
            Com.Twilio.Voice.Voice.LogLevel = level.ToNative();
        }

        private static string GetVersion()
        {
            // Read from the native SDK on each access of Version.
            return Com.Twilio.Voice.Voice.Version;
        }

        #endregion
    }
}
