using System.Collections.Generic;
#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin
{
    /// <summary>
    /// Both collections hold common warning values copied when the event fires.
    /// </summary>
    public class CallQualityWarningsEventArgs
    {
        public CallQualityWarningsEventArgs()
        {
        }

        /// <summary>
        ///     The call that received the notification.
        /// </summary>
        public Call? Call { get; set; }

        /// <summary>
        ///     The current call quality warnings.
        /// </summary>
        public ICollection<CallQualityWarnings> CurrentWarnings { get; set; } = null!;

        /// <summary>
        ///     The previous call quality warnings.
        /// </summary>
        public ICollection<CallQualityWarnings> PreviousWarnings { get; set; } = null!;
    }
}
