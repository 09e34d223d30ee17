/*
 * Declares the local store, keyed mostly by compressor serial number: serial IDs, models, inverter
 * IDs, compressor info, runtime data that may or may not be synced yet, milestones, and stored
 * phone numbers. It also declares a log file that StartLog and StopLog begin and end.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MivoVik.Core.DataModel;

namespace MivoVik.Core.Services
{
    public interface ILocalDataService
    {
        string CurrentLogFilePath { get; }
        Task<List<int>> GetAllSerialNumbers();
        Task<List<int>> GetSerialNumbersByModel(string compressorModel);
        Task<string> GetSerialIdBySerialNumber(int serialNumber);
        Task PutSerialId(int serialNumber, string serialId);
        /// <summary>
        /// The batch form of PutSerialId, mapping each serial number to its serial ID.
        /// </summary>
        Task PutSerialIds(Dictionary<int, string> serialDictionary);
        Task PutSerialNumber(int serialNumber, string compressorModel);
        Task<CompressorInfo> GetCompressorInfo(int serialNumber);
        Task PutCompressorInfo(CompressorInfo compressorInfo);
        Task<int> GetInverterIdBySerialNumber(int serialNumber);
        Task PutInverterId(int serialNumber, int inverterId);
        Task<string> GetCompressorModel(int serialNumber);
        Task AddRuntimeData(CompressorRuntimeData runtimeData);
        Task UpdateRuntimeData(CompressorRuntimeData runtimeData);
        /// <summary>
        /// Runtime data is first added, can later be updated, and is listed here while not yet
        /// synced.
        /// </summary>
        Task<IEnumerable<CompressorRuntimeData>> GetAllNonSyncedRuntimeData();
        Task<CompressorRuntimeData> GetLatestRuntimeData(int serialNumber);
        void StartLog();
        void StopLog();
        Task PutCompressorMileStone(CompressorMilestoneData maxHourAllowedData);
        Task<CompressorMilestoneData> GetCompressorMilestone(int serialNumber);
        Task<int> GetLatestCompressorHours(int serialNumber);
        /// <summary>
        /// PutPhoneNumber returns a ContactInfo for the number, while GetStoredPhoneNumbers returns
        /// only the numbers as text.
        /// </summary>
        Task<ContactInfo> PutPhoneNumber(string phoneNumber);
        Task<List<string>> GetStoredPhoneNumbers();
    }
}
