/*
 * Stores compressor data in a local SQLite database and writes trace output to a log file. The
 * constructor creates the four tables and fills in missing compressor models before any method can
 * run, and every query then goes through one shared async connection. CompressorInfo rows link a
 * serial number to a model, serial id and inverter id; runtime, milestone and contact rows are
 * stored and read alongside them. StartLog and StopLog work as a pair, adding and removing a trace
 * listener that writes to the file named by CurrentLogFilePath.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using NLog;
using SQLite;
using MivoVik.Core.DataModel;
using MivoVik.Core.Extensions;

namespace MivoVik.Core.Services
{
    public class LocalDataService : ILocalDataService
    {
        private IAppPreferenceService AppPreference { get;  set; }

        SQLiteAsyncConnection compressorDataDb;
        string currentLogFilePath;
        /// <summary>
        /// The name comes from the local time of the first read and is then kept, so later StartLog
        /// calls append to the same file for the life of the service.
        /// </summary>
        public string CurrentLogFilePath
        {
            get
            {
                if(string.IsNullOrEmpty(currentLogFilePath))
                {
                    currentLogFilePath = System.IO.Path.Combine(AppPreference.LogFolderPath, string.Format("{0:yyyy-MM-dd_HH.mm.ss}.log", DateTime.Now));
                }
                return currentLogFilePath;
            }
        }

        public LocalDataService(IAppPreferenceService preferenceService)
        {
            this.AppPreference = preferenceService;
            var localDbPath = AppPreference.GetLocalDatabasePath("CompressorData.db");
            compressorDataDb = new SQLiteAsyncConnection(localDbPath);
            // Each table is created synchronously, so no method can query a table before it
            // exists.
            compressorDataDb.CreateTableAsync<CompressorInfo>().Wait();
            compressorDataDb.CreateTableAsync<CompressorRuntimeData>().Wait();
            compressorDataDb.CreateTableAsync<CompressorMilestoneData>().Wait();
            compressorDataDb.CreateTableAsync<ContactInfo>().Wait();

            // Waited for like the tables, so no query sees a record without its model; it runs on
            // the thread pool, so the wait does not block its own continuations.
            Task.Run(UpgradeCompressorInfoForIntroducingModelField).Wait();
        }
        /// <summary>
        /// Records with a null or empty Model get "D"; UpdateAllAsync with true writes them all in
        /// one transaction.
        /// </summary>
        private async Task UpgradeCompressorInfoForIntroducingModelField()
        {
            var infoesWithoutModelField = await compressorDataDb.Table<CompressorInfo>().Where(info => info.Model == null || info.Model=="").ToArrayAsync();
            foreach(var info in infoesWithoutModelField)
            {
                info.Model = "D";
            }
            await compressorDataDb.UpdateAllAsync(infoesWithoutModelField, true);
        }

        public async Task<List<int>> GetAllSerialNumbers()
        {
            // Leaves out model "I" records and any serial number of zero or less.
            var results = await compressorDataDb.Table<CompressorInfo>().Where(ci => ci.Model != "I").ToListAsync();
            return results.Select(ci => ci.SerialNumber).Where(sn => sn > 0).ToList(); 
        }

        public async Task<List<int>> GetSerialNumbersByModel(string compressorModel)
        {
            var results = await compressorDataDb.Table<CompressorInfo>().Where(ci => ci.Model == compressorModel).ToListAsync();
            return results.Select(ci => ci.SerialNumber).Where(sn => sn > 0).ToList();
        }

        public async Task<string> GetSerialIdBySerialNumber(int serialNumber)
        {
            var compressorInfo = await compressorDataDb.Table<CompressorInfo>().Where(ci => ci.SerialNumber == serialNumber).FirstOrDefaultAsync();
            // Null when no record has this serial number.
            return compressorInfo?.SerialId; 
        }

        public async Task PutSerialId(int serialNumber, string serialId)
        {
            // Zero serial numbers and empty ids are ignored; a serial with no stored record only
            // has its runtime records updated.
            if (serialNumber == 0 || string.IsNullOrEmpty(serialId))
            {
                return;
            }
            // A missing record is skipped here, but the runtime records below are still updated,
            // one UpdateAsync each.
            var ci = await GetCompressorInfo(serialNumber);
            if (ci != null)
            {
                ci.SerialId = serialId;
                await compressorDataDb.UpdateAsync(ci);
            }
            var records = await compressorDataDb.Table<CompressorRuntimeData>().Where(crd => crd.SerialNumber == serialNumber).ToListAsync();
            foreach(var record in records)
            {
                record.SerialID = serialId;
                await compressorDataDb.UpdateAsync(record);
            }        
        }

        public async Task PutSerialIds(Dictionary<int, string> serialDictionary)
        {

            // Applied one entry at a time in dictionary order, with the same skipping rules as
            // PutSerialId.
            foreach (var serialNo in serialDictionary)
            {
                await PutSerialId(serialNo.Key, serialNo.Value);
            }
        }
        public async Task PutSerialNumber(int serialNumber, string compressorModel)
        {
            // Zero and negative serial numbers are ignored.
            if(serialNumber <= 0)
            {
                return;
            }
            // A stored record only gets the model, so its serial id and inverter id are kept.
            var ci = new CompressorInfo {Model = compressorModel, SerialNumber = serialNumber };
            // When OR IGNORE drops the insert because of a conflict, the UPDATE that follows still
            // sets the model.
            await compressorDataDb.InsertAsync(ci, "OR IGNORE");
            await compressorDataDb.ExecuteAsync("UPDATE CompressorInfo SET Model = ? WHERE SerialNumber = ?", compressorModel, serialNumber);
            
        }
        /// <summary>
        /// Null when no record has this serial number.
        /// </summary>
        public async Task<CompressorInfo> GetCompressorInfo(int serialNumber)
        {
            return await compressorDataDb.Table<CompressorInfo>().Where(info => info.SerialNumber == serialNumber).FirstOrDefaultAsync();
        }

        public async Task PutCompressorInfo(CompressorInfo compressorInfo)
        {
            // Replaces the whole stored row that matches the primary key, including its serial id
            // and inverter id.
            await compressorDataDb.InsertOrReplaceAsync(compressorInfo);
        }

        public async Task<int> GetInverterIdBySerialNumber(int serialNumber)
        {
            var ci = await compressorDataDb.Table<CompressorInfo>().Where(info => info.SerialNumber == serialNumber).FirstOrDefaultAsync();
            if (ci != null)
            {
                // A missing record and a stored id of 0 both come back as 0.
                return ci.InverterId; 
            }
            return 0;
        }

        public async Task PutInverterId(int serialNumber, int inverterId)
        {
            // Zero and a serial with no stored record are skipped.
            if (serialNumber == 0)
            {
                return;
            }
            var compInfo = await GetCompressorInfo(serialNumber);
            if (compInfo == null)
            {
                return;
            }
            compInfo.InverterId = inverterId;
            await compressorDataDb.UpdateAsync(compInfo);
        }
        public async Task<string> GetCompressorModel(int serialNumber)
        {
            var compInfo = await GetCompressorInfo(serialNumber);
            // Empty when the serial number has no record.
            return compInfo != null ? compInfo.Model : string.Empty;
        }
        public async Task AddRuntimeData(CompressorRuntimeData runtimeData) 
        {
            await compressorDataDb.InsertAsync(runtimeData);
        }
        public async Task UpdateRuntimeData(CompressorRuntimeData runtimeData)
        {
            await compressorDataDb.UpdateAsync(runtimeData);
        }
        public async Task<IEnumerable<CompressorRuntimeData>> GetAllNonSyncedRuntimeData()
        {
            return await compressorDataDb.Table<CompressorRuntimeData>().Where(crd => !crd.Synced).ToListAsync();
        }
        public async Task<CompressorRuntimeData> GetLatestRuntimeData(int serialNumber)
        {
            // Sorted as text by the database; with RecordTime in the yyyy-MM-dd HH:mm:ss form that
            // GetLatestCompressorHours parses, text order is time order.
            return await compressorDataDb.Table<CompressorRuntimeData>().Where(crd => crd.SerialNumber == serialNumber)
                .OrderByDescending(crd => crd.RecordTime)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Creates the log folder if needed, then opens the file for writing or appending. If
        /// opening fails, the error is logged and no listener is added. Each successful call adds
        /// another listener.
        /// </summary>
        public void StartLog()
        {
            var logFilePath = CurrentLogFilePath;
            var folderOfLogFile = System.IO.Path.GetDirectoryName(logFilePath);
            if(!System.IO.Directory.Exists(folderOfLogFile))
            {
                System.IO.Directory.CreateDirectory(folderOfLogFile);
            }
            var stream = default(System.IO.StreamWriter);
            if (!System.IO.File.Exists(logFilePath))
            {
                try { stream = System.IO.File.CreateText(CurrentLogFilePath); }
                catch(Exception ex)
                {
                    LogManager.GetCurrentClassLogger().Error(ex);
                }
            }
            else
            {
                try {
                    stream = System.IO.File.AppendText(logFilePath);
                }
                catch(Exception ex)
                {
                    LogManager.GetCurrentClassLogger().Debug(ex);
                }
            }
            if (stream != null)
            {
                var listener = new ScomTextWriterTraceListener(stream);
                // AutoFlush makes every trace write reach the file at once.
                Trace.AutoFlush = true;
                Trace.Listeners.Add(listener);
            }
            
        }

        /// <summary>
        /// Removes only the first listener of this type and closes its writer; if no listener is
        /// found, nothing happens.
        /// </summary>
        public void StopLog()
        {
            var listener = Trace.Listeners.Cast<TraceListener>().FirstOrDefault(tl => tl is ScomTextWriterTraceListener);
            if(listener != null)
            {
                var streamWriter = (listener as ScomTextWriterTraceListener).Writer;
                Trace.Listeners.Remove(listener);
                streamWriter.Close();
            }
        }

        public async Task PutCompressorMileStone(CompressorMilestoneData maxHourAllowedData)
        {
            await compressorDataDb.InsertOrReplaceAsync(maxHourAllowedData);
        }

        public async Task<CompressorMilestoneData> GetCompressorMilestone(int serialNumber)
        {
            return await compressorDataDb.Table<CompressorMilestoneData>().Where(data => data.SerialNumber == serialNumber).FirstOrDefaultAsync();
        }

        public async Task<int> GetLatestCompressorHours(int serialNumber)
        {
            // Negative hours are filtered out and sorting is done in memory by the parsed time, so
            // a RecordTime not in this exact form throws FormatException; with no matching rows
            // the result is 0.
            var result = (await compressorDataDb.Table<CompressorRuntimeData>().Where(crd => crd.SerialNumber == serialNumber && crd.CompressorHour >= 0).ToListAsync()).OrderByDescending(crd => DateTime.ParseExact(crd.RecordTime, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)).FirstOrDefault();
            return result == null ? 0 : result.CompressorHour;
        }

        
        
        public async Task<ContactInfo> PutPhoneNumber(string phoneNumber)
        {
            // Gathers the serial id of every serial number GetAllSerialNumbers returns;
            // string.Join writes a missing id as an empty entry between commas.
            var serialIds = await Task.WhenAll((await GetAllSerialNumbers()).Select(async s => await GetSerialIdBySerialNumber(s)));

            var contactInfo = new ContactInfo {SerialIds = string.Join(",", serialIds), PhoneNumber = phoneNumber };
            

            await compressorDataDb.InsertOrReplaceAsync(contactInfo);

            //if there are more than 3 stored phone numbers, delete the earliest one
            var allContacts = await compressorDataDb.Table<ContactInfo>().ToListAsync();
            // One deletion per call, so once the table holds three rows it stays at three.
            if (allContacts.Count > 3)
            {
                var oldestContact = allContacts.First();
                await compressorDataDb.DeleteAsync(oldestContact);
            }
            return contactInfo;
        }

        public async Task<List<string>> GetStoredPhoneNumbers()
        {
            var tbPhoneNumbers = (await compressorDataDb.Table<ContactInfo>().ToArrayAsync()).Select(ci => ci.PhoneNumber);
            // Reversed, so rows are listed in the opposite of the order the table returns them.
            return tbPhoneNumbers.Reverse().ToList();
        }
    }
}
