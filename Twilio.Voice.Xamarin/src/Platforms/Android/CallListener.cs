/*
 * Adapts the native call listener interface to .NET events. The native SDK calls one On… method
 * per change in the call's state, and each wraps its arguments (the native call, plus an exception
 * or the two warning sets) in an args object and raises the matching event with this listener as
 * sender. An event with no subscribers drops that callback, so handlers have to be attached before
 * any callback can arrive.
 */
using System;
using System.Collections.Generic;

#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin.Platforms.Android
{
    /// <summary>
    /// Receives the native callbacks of one call and raises each as an event; the Call wrapper
    /// subscribes to them and re-raises them with itself as sender.
    /// </summary>
    public class CallListener : Java.Lang.Object, Com.Twilio.Voice.Call.IListener
    {
        #region events

        /// <summary>
        /// Connected, Ringing and Reconnected carry only the native call; the three events below
        /// also carry the native exception.
        /// </summary>
        public event EventHandler<CallEventArgs>? Connected;
        public event EventHandler<CallEventArgs>? Ringing;
        public event EventHandler<CallEventArgs>? Reconnected;
        public event EventHandler<CallExceptionEventArgs>? Disconnected;
        /// <summary>
        /// Reconnecting and ConnectFailure pass the native exception through unchanged, and it may
        /// be null, as the callback signatures allow.
        /// </summary>
        public event EventHandler<CallExceptionEventArgs>? Reconnecting;
        public event EventHandler<CallExceptionEventArgs>? ConnectFailure;
        public event EventHandler<CallQualityWarningsChangedEventArgs>? CallQualityWarningsChanged;

        #endregion events

        #region Com.Twilio.Voice.Call.IListener

        public void OnConnected(Com.Twilio.Voice.Call call)
        {
            Connected?.Invoke(this, new CallEventArgs(call));
        }

        public void OnRinging(Com.Twilio.Voice.Call call)
        {
            Ringing?.Invoke(this, new CallEventArgs(call));
        }

        public void OnReconnected(Com.Twilio.Voice.Call call)
        {
            Reconnected?.Invoke(this, new CallEventArgs(call));
        }

        /// <summary>
        /// The exception is null when the call ended without an error, e.g. by a hang-up.
        /// </summary>
        public void OnDisconnected(Com.Twilio.Voice.Call call, Com.Twilio.Voice.CallException? exception)
        {
            Disconnected?.Invoke(this, new CallExceptionEventArgs(call, exception));
        }

        public void OnReconnecting(Com.Twilio.Voice.Call call, Com.Twilio.Voice.CallException? exception)
        {
            Reconnecting?.Invoke(this, new CallExceptionEventArgs(call, exception));
        }

        public void OnConnectFailure(Com.Twilio.Voice.Call call, Com.Twilio.Voice.CallException? exception)
        {
            ConnectFailure?.Invoke(this, new CallExceptionEventArgs(call, exception));
        }

        public void OnCallQualityWarningsChanged(Com.Twilio.Voice.Call call,
            ISet<Com.Twilio.Voice.Call.CallQualityWarning> currentWarnings,
            ISet<Com.Twilio.Voice.Call.CallQualityWarning> previousWarnings)
        {
            // Each ISet<T> is also an ICollection<T>, so both sets go into the args as they are;
            // the args then hold the very set objects the native side passed.
            CallQualityWarningsChanged?.Invoke(this, new CallQualityWarningsChangedEventArgs(call, currentWarnings, previousWarnings));
        }

        #endregion Com.Twilio.Voice.Call.IListener
    }

    /// <summary>
    /// Base of all three args types, so any handler can read Call whichever event it listens to.
    /// </summary>
    public class CallEventArgs : EventArgs
    {
        public Com.Twilio.Voice.Call Call { get; }

        public CallEventArgs(Com.Twilio.Voice.Call call)
        {
            Call = call;
        }
    }

    public class CallExceptionEventArgs : CallEventArgs
    {
        public Com.Twilio.Voice.CallException? Exception { get; }

        public CallExceptionEventArgs(Com.Twilio.Voice.Call call, Com.Twilio.Voice.CallException? exception) : base(call)
        {
            Exception = exception;
        }
    }

    public class CallQualityWarningsChangedEventArgs : CallEventArgs
    {
        /// <summary>
        /// These hold native warning values; NativeConversions.ToCommon maps each one by name to
        /// the wrapper's CallQualityWarnings enum.
        /// </summary>
        public ICollection<Com.Twilio.Voice.Call.CallQualityWarning> CurrentWarnings { get; }
        public ICollection<Com.Twilio.Voice.Call.CallQualityWarning> PreviousWarnings { get; }

        public CallQualityWarningsChangedEventArgs(Com.Twilio.Voice.Call call,
            ICollection<Com.Twilio.Voice.Call.CallQualityWarning> currentWarnings,
            ICollection<Com.Twilio.Voice.Call.CallQualityWarning> previousWarnings) : base(call)
        {
            CurrentWarnings = currentWarnings;
            PreviousWarnings = previousWarnings;
        }
    }
}
