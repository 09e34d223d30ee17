/*
 * Exception for a failed push registration or unregistration, holding the native error code,
 * message and explanation. Voice.Initialize builds one for each RegisterFailed and
 * UnregisterFailed event.
 */
using System;
#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin
{
    public class RegistrationException : Exception
    {
        /// <summary>
        /// Named codes to compare with ErrorCode; the class does not check ErrorCode against them.
        /// </summary>
        public const int ExceptionConflict = 31409;
        public const int ExceptionRegistrationError = 31301;
        public const int ExceptionTooManyRequest = 31429;
        public const int ExceptionUnsupportedCancelMessageError = 31302;
        public const int ExceptionUpgradeRequired = 31426;
        public int ErrorCode { get; }
        /// <summary>
        /// Hides the base Message; unlike CallException, the base constructor is not given the text.
        /// </summary>
        public new string Message { get; }
        public string Explanation { get; }

        public RegistrationException(int errorCode, string errorMessage, string explanation) : base()
        {
            ErrorCode = errorCode;
            Message = errorMessage;
            Explanation = explanation;
        }
    }
}
