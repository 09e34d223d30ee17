/*
 * Runs a periodic sync between each compressor serial known locally and the remote service. A
 * polling loop registers three watchdog items and then runs one pass after another. Each pass
 * fetches milestones, submits executed command results, fetches new commands and uploads unsynced
 * runtime data, and refreshes the matching watch item after each step that completes. Commands
 * live in one cached local database per serial, named commands_ plus the serial number, and the
 * public query and update methods share those databases with the sync pass. Command changes are
 * announced through CommandsAdded and CommandsRegistered, each carrying the serial's executed and
 * non-executed counts at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross;
using NLog;
using MivoVik.Core.DataModel;

using Xamarin.Essentials;

namespace MivoVik.Core.Services
{
    public class SyncDataService : ISyncDataService
    {
        IAppPreferenceService AppPreference;
        IRemoteDataService RemoteDataService;
        ILocalDataService LocalDataService;
        private readonly IWatchDogService WatchDogService;
        private readonly IUserService UserService;
        private readonly IPushyService pushyService;
        private bool isFetchingMilestone;
        /// <summary>
        /// Raised once for each command stored from the server, right after that command is added,
        /// with counts read again from the serial's database.
        /// </summary>
        public event EventHandler<CommandChangedNotifyArgs> CommandsAdded;
        /// <summary>
        /// Raised after a local command update in RegisterCommand, and again once for each command
        /// deleted after the server returned its result.
        /// </summary>
        public event EventHandler<CommandChangedNotifyArgs> CommandsRegistered;

        /// <summary>
        /// Read again before every wait, so a change takes effect from the next pause; a value of 0
        /// starts the next pass without waiting.
        /// </summary>
        public int SyncInterval { get; set; }

        // cache databases by name.
        Dictionary<string, CompressorCommandDatabase> Databases = new Dictionary<string, CompressorCommandDatabase>();

        /// <summary>
        /// Starting the watchdog here means its one-minute check loop runs before PollSyncDatabase
        /// has added any item; with no items it only waits.
        /// </summary>
        public SyncDataService(
            IAppPreferenceService appPreference,   
            IRemoteDataService dataService,
            ILocalDataService compressorDataService,
            IWatchDogService watchDogService,
            IUserService userService,
            IPushyService pushyService)
        {
            AppPreference = appPreference;
            RemoteDataService = dataService;
            LocalDataService = compressorDataService;
            WatchDogService = watchDogService;
            UserService = userService;
            this.pushyService = pushyService;
            // The watch items are this service's own, so the watchdog runs from here.
            WatchDogService.StartWatchDog();
        }

        /// <summary>
        /// Returns null when no preference service was supplied, and that null path is passed
        /// straight to CompressorCommandDatabase.
        /// </summary>
        string GetDbPath(string dbName)
        {
            return AppPreference?.GetLocalDatabasePath(dbName);
        }

        CompressorCommandDatabase GetCommandDatabase(string dbName)
        {
            // Databases are cached per name so every caller for a serial shares one
            // CompressorCommandDatabase instance. The sync pass and the monitoring loop can ask
            // for the same name at once, so the dictionary is locked.
            lock (Databases)
            {
                if (Databases.ContainsKey(dbName)) return Databases[dbName];
                // Created only on a cache miss, so each serial's database is opened at most once
                // for the service's lifetime and is never removed.
                var db = new CompressorCommandDatabase(GetDbPath(dbName));
                Databases.Add(dbName, db);
                return db;
            }
        }

        /// <summary>
        /// Runs two separate count queries, so a change that lands between them can leave the pair
        /// out of step.
        /// </summary>
        private async Task<CommandChangedNotifyArgs> GetCommandChangedNotifyArgs(int serialNumber)
        {
            var nonExecCount = await GetNonExecutedCount(serialNumber);
            var executedCount = await GetExecutedCount(serialNumber);
            return new CommandChangedNotifyArgs()
            {
                SerialNumber = serialNumber,
                ExecutedCount = executedCount,
                NonExecutedCount = nonExecCount
            };
        }

        public async Task PollSyncDatabase(CancellationToken cancellationToken)
        {
            // Setup WatchDog
            Action<string> onExpired = (string message) => {
                UserService.SubmitFeedback(AppConstants.FeedbackReminderEmail,
                    "Task execution expried",
                    message,
                    "WatchDog",
                    null);
            };
            // Each item expires after 10 minutes (600000 ms) without UpdateWatchItem; a step that
            // keeps throwing never refreshes its item, so feedback goes out about every 10 minutes
            // while it keeps failing.
            submitCommandResultsToServerToken = WatchDogService.AddWatchItem(
                "SubmitCommandResultsToServer",
                TimeSpan.FromMinutes(10).TotalMilliseconds,
                onExpired);
            getCommandResultsToServerToken = WatchDogService.AddWatchItem(
                "GetCommandResultsToServer",
                TimeSpan.FromMinutes(10).TotalMilliseconds,
                onExpired);
            submitRoboServeToken = WatchDogService.AddWatchItem(
                "SubmitRoboServeToken",
                TimeSpan.FromMinutes(10).TotalMilliseconds,
                onExpired);

            // The cancellation check comes after the wait, so at least one pass runs even if the
            // token is already cancelled.
            do
            {
                try
                {
                    await SyncDatabase();
                }
                catch (Exception e)
                {
                    // A step that throws ends the rest of this pass; the later steps wait for the
                    // next pass.
                    LogManager.GetCurrentClassLogger().Debug(e);
                }
                // SyncInterval is in seconds, so 30 waits 30000 ms. A cancelled wait ends the loop
                // without throwing, so the watch items are removed below.
                await Task.Delay(SyncInterval * 1000, cancellationToken).ContinueWith(t => { });

            } while (!cancellationToken.IsCancellationRequested);

            // Reached only after cancellation; removing the items stops expiry reports once
            // polling has stopped.
            WatchDogService.RemoveWatchItem(submitCommandResultsToServerToken);
            WatchDogService.RemoveWatchItem(getCommandResultsToServerToken);
            WatchDogService.RemoveWatchItem(submitRoboServeToken);
        }

        /// <summary>
        /// Milestones come first so each serial's SerialId is stored before the device token is
        /// registered. Results are submitted before new commands are fetched, so a serial whose
        /// batch is fully executed can be cleared and refilled in the same pass.
        /// </summary>
        public async Task SyncDatabase()
        {
            await FetchCompressorMilestonesFromServer();
            await RegisterAllCommandsToServer();
            await FetchAllCommandsFromServer();
            await PushAllNoneSyncedRuntimeData();
        }

        /// <summary>
        /// Set by PollSyncDatabase and read by the sync steps to refresh their own watch items.
        /// </summary>
        Guid submitCommandResultsToServerToken;
        Guid getCommandResultsToServerToken;
        Guid submitRoboServeToken;

        private async Task FetchCompressorMilestonesFromServer()
        {
            var serialList = await LocalDataService.GetAllSerialNumbers();
            // Serials are handled one at a time; a failure for one serial is logged and the loop
            // moves on.
            foreach (var serial in serialList)
            {
                try
                {
                    var milestone = await FetchMilestone(serial);
                    // A milestone asking for logs triggers a feedback submission whose content is
                    // the current UTC time; that call is not awaited.
                    if (milestone != null && milestone.LogRequested)
                    {
                        UserService.SubmitFeedback(
                            AppConstants.FeedbackReminderEmail, 
                            "Log requested by DalriRia", 
                            $"{DateTime.UtcNow:u}",
                            "DalriRiaAdmin",
                            null);
                    }
                }
                catch (Exception e)
                {
                    LogManager.GetCurrentClassLogger().Debug(e);
                }
            }

            // Runs once after all serials, whether or not any milestone succeeded; a failure is
            // logged at Error and does not stop the pass.
            try
            {
                await pushyService.RegisterDeviceTokenWithSerialIds();
            }
            catch(Exception e)
            {
                LogManager.GetCurrentClassLogger().Error(e);
            }
        }

        /// <summary>
        /// Tries up to 3 times, reading the local data and the location again on each try, with no
        /// pause between tries.
        /// </summary>
        public async Task<CompressorMilestoneData> FetchMilestone(int serialNumber)
        {
            for (int i = 0; i < 3; ++i)
            {
                LogManager.GetCurrentClassLogger().Debug($"Fetching compressor milestone... ({serialNumber})");
                int compressorHours = await LocalDataService.GetLatestCompressorHours(serialNumber);
                int inverterId = await LocalDataService.GetInverterIdBySerialNumber(serialNumber);

                var latestRuntimeData = await LocalDataService.GetLatestRuntimeData(serialNumber);

                // An inverter ID of 0 is only logged; the request still goes out with it.
                if (inverterId == 0) { LogManager.GetCurrentClassLogger().Warn($"Inverter ID is not valid {serialNumber}"); }
                // Missing runtime data ends the call with null at once, without using the
                // remaining tries.
                if (latestRuntimeData == null)
                {
                    LogManager.GetCurrentClassLogger().Debug($"Failed to retrive latest runtime data for {serialNumber}");
                    return null;
                }

                // If the location cannot be read, the error is logged and the milestone request
                // goes out with null latitude and longitude.
                Location location = null;
                try
                {
                    location = await Geolocation.GetLocationAsync();
                }
                catch (Exception e)
                {
                    LogManager.GetCurrentClassLogger().Error(e);
                }

                var mileStone = await RemoteDataService.GetCompressorMilestone(
                    serialNumber,
                    compressorHours,
                    inverterId,
                    latestRuntimeData.CheckPoint,
                    latestRuntimeData.ConnectorName,
                    location?.Latitude.ToString(),
                    location?.Longitude.ToString());

                // A null reply uses up one try; after the third failed try, the method returns
                // null below.
                if (mileStone == null) { LogManager.GetCurrentClassLogger().Debug($"Failed... {i}"); continue; }
                LogManager.GetCurrentClassLogger().Debug("Success.");
                // Stores the milestone and the SerialId it carries for this serial before
                // returning it.
                await LocalDataService.PutCompressorMileStone(mileStone);
                await LocalDataService.PutSerialId(serialNumber, mileStone.SerialId);
                return mileStone;
            }
            return null;
        }

        private async Task PushAllNoneSyncedRuntimeData()
        {
            var lds = Mvx.IoCProvider.Resolve<ILocalDataService>();
            var rds = Mvx.IoCProvider.Resolve<IRemoteDataService>();

            var nonSynced = (await lds.GetAllNonSyncedRuntimeData()).ToArray();
            if (nonSynced?.Length > 0)
            {
                var rowAffected = await rds.RegisterAllRuntimeData(nonSynced);
                // Rows are marked synced only when the server's affected count equals the number
                // sent. For example, if 5 rows are sent and the count is 4, none are marked and
                // all 5 are sent again next pass.
                if (rowAffected == nonSynced.Length)
                {
                    foreach (var ns in nonSynced)
                    {
                        ns.Synced = true;
                        await lds.UpdateRuntimeData(ns);
                    }
                }
            }

            // Refreshed even when nothing was sent, so a sync that is working but has nothing to
            // send keeps this item from expiring.
            WatchDogService.UpdateWatchItem(submitRoboServeToken);
        }

        private async Task RegisterAllCommandsToServer()
        {
            IEnumerable<int> serialList = await LocalDataService.GetAllSerialNumbers();
            // All serials are registered at the same time. An exception outside a serial's own try
            // faults WhenAll and skips the watch item update below.
            await Task.WhenAll(serialList.Select((serial) =>
            {
                return RegisterCommandGroupToServer(serial);
            }));
            WatchDogService.UpdateWatchItem(submitCommandResultsToServerToken);
        }

        private async Task RegisterCommandGroupToServer(int serialNumber)
        {
            var db = GetCommandDatabase($"commands_{serialNumber}");
            var unfinished = await db.GetNonExecutedCommandsCount();
            // A serial's results are held back while any of its commands is still unexecuted, so
            // the server receives a batch only after all of it has run.
            if (unfinished > 0) return;

            //Submit all executed commands
            var commands = await db.GetExecutedCommands();
            if (commands != null && commands.Count > 0)
            {
                try
                {
                    var responses = await RemoteDataService.RegisterMultipleCommandResult(commands);
                    if (responses != null)
                    {
                        // Only commands named by ID in the response are deleted. Response IDs with
                        // no matching command are ignored, and commands with no response stay to
                        // be sent again next pass.
                        foreach (var result in responses)
                        {
                            var command = commands.FirstOrDefault((c) => c.ID == result.id);
                            if (command != null)
                            {
                                await db.DeleteCommand(command);
                                // Counts are read again after each deletion, so CommandsRegistered
                                // fires once for each removed command.
                                var changeArgs = await GetCommandChangedNotifyArgs(serialNumber);
                                CommandsRegistered?.Invoke(this, changeArgs);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Network or database errors for this serial are logged, and its executed
                    // commands stay in place to be sent next pass.
                    LogManager.GetCurrentClassLogger().Debug(e);
                }
            }
        }

        private async Task FetchAllCommandsFromServer()
        {
            var serialList = await LocalDataService.GetAllSerialNumbers();
            await Task.WhenAll(serialList.Select((serial) => { return FetchCommandsFromServer(serial); }));

            // Refreshed only when no serial's fetch let an exception escape.
            WatchDogService.UpdateWatchItem(getCommandResultsToServerToken);
        }

        private async Task FetchCommandsFromServer(int serialNumber)
        {
            var db = GetCommandDatabase($"commands_{serialNumber}");
            var unfinished = await db.GetNonExecutedCommandsCount();
            // A serial that still has pending commands gets no new ones until all of them are
            // executed, so fetched batches do not pile up.
            if ( unfinished > 0 ) return;
            LogManager.GetCurrentClassLogger().Debug($"Fetching commands for serial: {serialNumber}");
            List<CompressorRemoteCommand> commands = null;
            // Any failure here is swallowed without logging and leaves commands null, so nothing
            // is added.
            try
            {
                commands = await RemoteDataService.GetCompressorCommands(serialNumber);
            }
            catch { }

            if (commands != null)
            {
                foreach (var comm in commands)
                {
                    // Each command is stored and announced on its own, so listeners see the counts
                    // change one command at a time.
                    await db.AddCommand(comm);
                    var changeArgs = await GetCommandChangedNotifyArgs(serialNumber);
                    CommandsAdded?.Invoke(this, changeArgs);
                }
            }
        }

        /// <summary>
        /// Returns only the serial's unexecuted commands, which are the ones the sync pass waits on
        /// before it submits results.
        /// </summary>
        public async Task<List<CompressorRemoteCommand>> FetchCommands(int serialNumber)
        {
            return await GetCommandDatabase($"commands_{serialNumber}").GetNonExecutedCommands();
        }

        public async Task RegisterCommand(int serialNumber, CompressorRemoteCommand command)
        {
            // Updates the stored command in place; once every command of the serial is executed,
            // the next pass submits them.
            await GetCommandDatabase($"commands_{serialNumber}").UpdateCommand(command);
            var changeArgs = await GetCommandChangedNotifyArgs(serialNumber);
            CommandsRegistered?.Invoke(this, changeArgs);
        }

        public async Task<int> GetNonExecutedCount(int serialNumber)
        {
            return await GetCommandDatabase($"commands_{serialNumber}").GetNonExecutedCommandsCount();
        }

        public async Task<int> GetExecutedCount(int serialNumber)
        {
            return await GetCommandDatabase($"commands_{serialNumber}").GetExecutedCommandsCount();
        }

        public async Task<bool> IsAllDataSynced()
        {
            // Reads the same set of non-synced rows that PushAllNoneSyncedRuntimeData uploads, so
            // true means no runtime rows are waiting.
            var notsynced = (await Mvx.IoCProvider.Resolve<ILocalDataService>().GetAllNonSyncedRuntimeData()).ToArray();
            return notsynced == null || notsynced.Length == 0;
        }

        public async Task SetInverterLocationsAsync()
        {
            // Only iOS and Android continue; other platforms log a message and return.
            if(Xamarin.Essentials.DeviceInfo.Platform != DevicePlatform.iOS && Xamarin.Essentials.DeviceInfo.Platform != DevicePlatform.Android)
            {
                LogManager.GetCurrentClassLogger().Info("Location function is not supported on this platform.");
                return;
            }

            var lds = Mvx.IoCProvider.Resolve<ILocalDataService>();
            var remoteData = Mvx.IoCProvider.Resolve<IRemoteDataService>();

            var serialNumbers = await lds.GetAllSerialNumbers();
            if(serialNumbers == null || serialNumbers.Count == 0)
            {
                LogManager.GetCurrentClassLogger().Info("No serial numbers found.");
                return;
            }

            foreach (var serialNumber in serialNumbers)
            {
                try
                {
                    // A fresh location is read for each serial, and a failure for one serial is
                    // logged without stopping the others.
                    var location = await Geolocation.GetLocationAsync();
                    await remoteData.SetInverterLocation(
                        serialNumber,
                        location.Latitude.ToString(),
                        location.Longitude.ToString());
                }
                catch(FeatureNotEnabledException e)
                {
                    // When location services are turned off, the message and the stack trace are
                    // logged as two separate entries.
                    LogManager.GetCurrentClassLogger().Error(e.Message);
                    LogManager.GetCurrentClassLogger().Error(e.StackTrace);
                }
                catch(Exception e)
                {
                    LogManager.GetCurrentClassLogger().Error(e);
                }
            }
        }
    }
}
