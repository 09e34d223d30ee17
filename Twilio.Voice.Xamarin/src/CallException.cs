/*
 * Exception for call failures, built from a native voice error. It keeps the numeric error code,
 * the message and an explanation. Call's event handlers create one when the native exception is a
 * VoiceException. The named constants are codes that ErrorCode can be compared with.
 */
using System;
#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin
{
    public class CallException : Exception
    {
        /// <summary>
        /// Compare these against ErrorCode, for example ErrorCode == ExceptionConnectionError.
        /// Nothing in the class checks that ErrorCode is one of them.
        /// </summary>
        public const int ExceptionAddressIncompleteError = 31484;
        public const int ExceptionAuthorizationError = 31201;
        public const int ExceptionBusyEverywhereError = 31600;
        public const int ExceptionBusyHereError = 31486;
        public const int ExceptionCallCancelled = 31008;
        public const int ExceptionCallOrTransactionDoesNotExistError = 31481;
        public const int ExceptionClientLocalMediaDescription = 53400;
        public const int ExceptionClientRemoteMediaDescription = 53402;
        public const int ExceptionConnectionError = 31005;
        public const int ExceptionDeclineError = 31603;
        public const int ExceptionDnsResolution = 31530;
        public const int ExceptionDoesNotExistAnywhereError = 31604;
        public const int ExceptionInvalidApplicationSid = 21218;
        public const int ExceptionMalformedRequest = 31100;
        public const int ExceptionMediaConnectionFailed = 53405;
        public const int ExceptionMediaDtlsTransportFailed = 53407;
        public const int ExceptionNoSupportedCodec = 53404;
        public const int ExceptionRequestTerminatedError = 31487;
        public const int ExceptionServerLocalMediaDescription = 53401;
        public const int ExceptionServerRemoteMediaDescription = 53403;
        public const int ExceptionSignalingConnectionDisconnected = 53001;
        public const int ExceptionTemporarilyUnavailableError = 31480;
        public const int ExceptionTransportError = 31009;


        /// <summary>
        /// Public setters let any holder change the code, message and explanation after
        /// construction. Setting Message does not change the base Exception.Message, which keeps
        /// the text given to the constructor.
        /// </summary>
        public int ErrorCode { get; set; }
        /// <summary>
        /// Hides Exception.Message with the same text, which the base constructor is given too.
        /// </summary>
        public new string Message { get; set; }
        public string Explanation { get; set; }

        /// <summary>
        /// The base constructor gets the message as well, so a base Exception reference reads it.
        /// </summary>
        public CallException(int errorCode, string errorMessage, string explanation) : base(errorMessage)
        {
            ErrorCode = errorCode;
            Message = errorMessage;
            Explanation = explanation;
        }
    }
}
