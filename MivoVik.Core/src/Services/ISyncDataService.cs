/*
 * Declares syncing between the local and remote stores. It offers a polling loop that runs until
 * its cancellation token is signalled, a single pass, and milestone and command fetches per serial
 * number. It also offers executed and pending command counts, a check that all data is synced, and
 * events for commands added or registered.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MivoVik.Core.DataModel;

namespace MivoVik.Core.Services
{
    public interface ISyncDataService
    {
        event EventHandler<CommandChangedNotifyArgs> CommandsAdded;
        event EventHandler<CommandChangedNotifyArgs> CommandsRegistered;
        /// <summary>
        /// Seconds between two sync passes.
        /// </summary>
        int SyncInterval { get; set; }
        Task PollSyncDatabase(CancellationToken cancellationToken);
        Task SyncDatabase();
        Task<CompressorMilestoneData> FetchMilestone(int serialNumber);
        Task<List<CompressorRemoteCommand>> FetchCommands(int serialNumber);
        Task RegisterCommand(int serialNumber, CompressorRemoteCommand command);
        Task<int> GetNonExecutedCount(int serialNumber);
        Task<int> GetExecutedCount(int serialNumber);
        Task<bool> IsAllDataSynced();
        Task SetInverterLocationsAsync();
    }
}
