using System;
using System.Collections.Generic;
using System.Threading;

namespace MivoVik.Forms.Droid.Hal
{
    /// <summary>
    /// Reads an open line in the background and keeps what arrives, so that the bytes waiting can be counted
    /// before they are read.
    /// </summary>
    internal class LineReceiver
    {
        private readonly Queue<byte> received = new Queue<byte>();
        private volatile bool open = true;

        /// <param name="read">Waits for bytes and reads them into the buffer: their count, or 0 or less at the end of the line.</param>
        /// <param name="ended">Called when the line ends or fails while still open.</param>
        public LineReceiver(Func<byte[], int> read, Action ended)
        {
            new Thread(() =>
            {
                var buffer = new byte[256];
                try
                {
                    for (int n; open && (n = read(buffer)) > 0;)
                    {
                        lock (received)
                        {
                            for (int i = 0; i < n; i++)
                            {
                                received.Enqueue(buffer[i]);
                            }
                            Monitor.PulseAll(received);
                        }
                    }
                }
                catch (Exception)
                {
                    // the line was closed under the read, or broke
                }
                if (open)
                {
                    ended();
                }
            }) { IsBackground = true }.Start();
        }

        public int Count
        {
            get { lock (received) return received.Count; }
        }

        /// <summary>
        /// The next byte; waits up to a second for one to arrive.
        /// </summary>
        public byte Take()
        {
            lock (received)
            {
                if (received.Count == 0)
                {
                    Monitor.Wait(received, 1000);
                }
                return received.Count > 0 ? received.Dequeue() : throw new TimeoutException("Nothing received on the line");
            }
        }

        /// <summary>
        /// Stops reading; the line itself is closed by its owner.
        /// </summary>
        public void Close()
        {
            open = false;
        }
    }
}
