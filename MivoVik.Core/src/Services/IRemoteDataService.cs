/*
 * Declares the server calls: factory data for a drive, milestones, remote commands and their
 * results, service parts, a self-diagnostic redirect, uploading runtime data, drive location, a
 * voice token, serial assignment, inverterized data and push token registration.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MivoVik.Core.DataModel;

namespace MivoVik.Core.Services
{
    public interface IRemoteDataService
    {
        Task<InverterFactoryData> GetInverterFactoryData(byte slaveAddress, int voltageRange, float powerRange);
        /// <summary>
        /// blt, latitude and longitude are optional and may be left out.
        /// </summary>
        Task<CompressorMilestoneData> GetCompressorMilestone(int serialNumber, int compressorHour, int inverterId, int maxHr, string blt = "-", string latitude = "", string longitude = "");
        /// <summary>
        /// Commands can be fetched either by numeric serial number or by serial text.
        /// </summary>
        Task<List<CompressorRemoteCommand>> GetCompressorCommands(int serialNumber);
        Task<List<CompressorRemoteCommand>> GetCompressorCommands(string serial);
        Task<List<ServicePart>> GetServiceParts(int serialNumber, int maxHoursAllowed);
        Task<CommandRegisterResult> RegisterCommandResult(CompressorRemoteCommand update);
        Task<List<CommandRegisterResult>> RegisterMultipleCommandResult(List<CompressorRemoteCommand> update);
        Task<SelfDiagnosticResponse> GetSelfDiagnosticRedirectUrl(SelfDiagnosticParameters parameters);
        Task<int> RegisterAllRuntimeData(IEnumerable<CompressorRuntimeData> datas);
        Task<bool> SetInverterLocation(int serialNumber, string latitude, string longitude);
        Task<string> GetTwilioVoiceToken();
        /// <summary>
        /// Both arguments are optional, so this can be called with a serial number, an invoice
        /// number, or neither.
        /// </summary>
        Task<GetOrAssignSerialResponse> GetOrAssignSerial(int serialNumber = 0, string invoiceNumber = null);
        Task Inverterized(InverterizedData data);
        Task RegisterPushyToken(string deviceToken, string platform, string[] serialIDs);
    }
}
