/*
 * Runs one async event on every subscribed handler and waits for all of them, and adds a trace
 * listener that stamps each written message with the local time.
 */
namespace MivoVik.Core.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    public static class AsyncEventHandlerExtensions
    {
		public static IEnumerable<AsyncEventHandler<TEventArgs>> GetHandlers<TEventArgs>(this AsyncEventHandler<TEventArgs> handler) where TEventArgs : EventArgs =>
			handler.GetInvocationList().Cast<AsyncEventHandler<TEventArgs>>();

		/// <summary>
		/// Each handler is called to get its task before WhenAll awaits them together, so none
		/// waits for another to finish. A fault in any of them surfaces from the returned task. The
		/// handler must not be null, because GetInvocationList is called on it.
		/// </summary>
		public static Task InvokeAllAsync<TEventArgs>(this AsyncEventHandler<TEventArgs> handler, object sender, TEventArgs e) where TEventArgs : EventArgs =>
			Task.WhenAll(handler.GetHandlers().Select(handleAsync => handleAsync(sender, e)));
    }

    /// <summary>
    /// Class ScomTextWriterTraceListener
    /// </summary>    
    public class ScomTextWriterTraceListener : System.Diagnostics.TextWriterTraceListener
    {
        public ScomTextWriterTraceListener(System.IO.TextWriter writer) : base (writer)
        { }
        /// <summary>
        /// Writes the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        public override void Write(string message)
        {
            // DateTime.Now gives local time in the current culture's format, so the prefix looks
            // like "[<time>]: " and may differ between machines.
            base.Write(string.Format("[{0}]: ", System.DateTime.Now) + message);
        }
    }

}
