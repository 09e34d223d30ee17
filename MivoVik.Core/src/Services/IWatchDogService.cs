/*
 * Declares named watch items, each identified by the Guid that AddWatchItem returns, which
 * UpdateWatchItem refreshes and RemoveWatchItem drops.
 */
using System;

namespace MivoVik.Core.Services
{
    public interface IWatchDogService
    {
        /// <summary>
        /// timeout is in milliseconds.
        /// </summary>
        Guid AddWatchItem(string name, double timeout, Action<string> onExperied = null);
        void RemoveWatchItem(Guid token);
        void UpdateWatchItem(Guid token);
        void StartWatchDog();
        void StopWatchDog();
    }
}
