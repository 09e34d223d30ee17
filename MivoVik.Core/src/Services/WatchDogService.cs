/*
 * Keeps named timers, keyed by Guid, that callers must refresh before their timeout passes, and
 * runs a background loop that checks them once a minute. When an item is found expired, its
 * callback runs with the item's name and last update time, and then its clock is reset. A stalled
 * task is therefore reported again after each timeout period. Adding, updating, removing and
 * checking all take the same lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using NLog;

namespace MivoVik.Core.Services
{
    public class WatchDogService : IWatchDogService
    {
        object watchItemsLock = new object();
        Dictionary<Guid, WatchItem> watchItems = new Dictionary<Guid, WatchItem>();
        CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Tracks one watched task; its age is measured against the local DateTime.Now.
        /// </summary>
        internal class WatchItem
        {
            internal Guid Token { get; set; }
            internal double Timeout { get; set; }
            public string Name { get; }
            internal Action<string> OnExperied { get; private set; }
            internal DateTime LastUpdated { get; private set; }

            /// <summary>
            /// True once the elapsed time reaches Timeout in milliseconds; with a timeout of
            /// 600000, an item last updated 10 minutes ago counts as expired.
            /// </summary>
            internal bool IsExperied 
            {
                get
                {
                    return (DateTime.Now - LastUpdated).TotalMilliseconds >= Timeout;
                }
            }

            /// <summary>
            /// The clock starts at construction, so a new item expires one full timeout after it is
            /// added.
            /// </summary>
            public WatchItem(string name, double timeout, Action<string> onExperied)
            {
                Token = Guid.NewGuid();
                Timeout = timeout;
                Name = name;
                OnExperied = onExperied;
                Update();
            }

            public void Update()
            {
                LastUpdated = DateTime.Now;
            }
        }

        public Guid AddWatchItem(string name, double timeout, Action<string> onExperied = null)
        {
            var item = new WatchItem(name, timeout, onExperied);
            lock(watchItemsLock)
            {
                // Tokens come from Guid.NewGuid, so the same name can be added more than once as
                // separate items.
                watchItems.Add(item.Token, item);
            }
            return item.Token;
        }

        public void RemoveWatchItem(Guid token)
        {
            lock (watchItemsLock)
            {
                // Unknown tokens are ignored here and in UpdateWatchItem, so removing an item
                // twice or refreshing a removed item does nothing.
                if (watchItems.ContainsKey(token))
                {
                    watchItems.Remove(token);
                }
            }
        }

        public void UpdateWatchItem(Guid token)
        {
            lock (watchItemsLock)
            {
                if (watchItems.ContainsKey(token))
                {
                    watchItems[token].Update();
                }
            }
        }

        public void StartWatchDog()
        {
            var logger = LogManager.GetCurrentClassLogger();
            var tf = new TaskFactory(cancellationTokenSource.Token);
            // StartNew with an async lambda returns once the loop reaches its first await; after
            // that the loop runs on its own.
            tf.StartNew(async () =>
            {
                while (!cancellationTokenSource.IsCancellationRequested)
                {
                    // Callbacks run inside this lock and while the dictionary is being enumerated.
                    // A callback that adds or removes items would break the enumeration, and other
                    // threads calling in wait until the callback returns.
                    lock (watchItemsLock)
                    {
                        foreach (var w in watchItems.Values)
                        {
                            if (w.IsExperied)
                            {
                                logger.Warn($"Item {w.Name}({w.Token}) has been expried.");
                                try 
                                {
                                    w.OnExperied?.Invoke($"Task name: {w.Name}\n" + $"Last run: {w.LastUpdated:u}");
                                    // Reached only if the callback does not throw; a throwing
                                    // callback leaves the item expired, so it runs again on the
                                    // next check a minute later.
                                    w.Update();
                                }
                                catch(Exception e)
                                {
                                    logger.Error($"Invoke OnExperied action failed.", e);
                                }
                            }
                        }
                    }
                    // The delay ignores the token, so StopWatchDog takes effect up to a minute
                    // later, and an expiry can be noticed up to a minute after it happens.
                    await Task.Delay(TimeSpan.FromMinutes(1));
                }
            });
        }

        public void StopWatchDog()
        {
            // The token source is never replaced, so once it is cancelled, StartWatchDog cannot
            // start the watchdog again.
            cancellationTokenSource.Cancel();
        }
    }
}
