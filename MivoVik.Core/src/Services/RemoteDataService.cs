/*
 * Every method builds a request for one endpoint from AppConstants.ServicePaths and sends it
 * through the shared IProxyService with PostAsync, returning its typed reply. Most methods pass
 * their arguments as query parameters appended to the path. RegisterMultipleCommandResult,
 * GetSelfDiagnosticRedirectUrl, RegisterAllRuntimeData and Inverterized instead send an object
 * that PostAsync serializes as the JSON body. PostAsync returns default(T) when there is no
 * connection, the call fails or the reply is empty. So callers get null, false or 0 rather than an
 * exception, and GetCompressorMilestone and SetInverterLocation check for that before using the
 * reply.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivoVik.Core.DataModel;

namespace MivoVik.Core.Services
{
    public class RemoteDataService : IRemoteDataService
    {
        public RemoteDataService(IProxyService proxyService)
        {
            this.ProxyService = proxyService;
        }

        public IProxyService ProxyService { get; private set; }

        /// <summary>
        /// The byte slave address is written as a plain decimal number, so address 3 becomes it=3,
        /// and a failed call returns null.
        /// </summary>
        public async Task<InverterFactoryData> GetInverterFactoryData(byte slaveAddress, int voltageRange, float powerRange)
        {
            string url = $"{AppConstants.ServicePaths.GetInverterDefaultData}&it={slaveAddress}&vol={voltageRange}&sz={powerRange}";
            return await ProxyService.PostAsync<InverterFactoryData>(url);
        }

        public async Task<CompressorMilestoneData> GetCompressorMilestone(int serialNumber, int compressorHour, int inverterId, int maxHr, string blt = "-", string latitude="", string longitude="")
        {
            // Only blt is URL encoded; the latitude and longitude strings go in as given.
            string url = $"{AppConstants.ServicePaths.GetCompressorMaxHoursAllowed}&serialnum={serialNumber}&hour={compressorHour}&inverterId={inverterId}&maxHr={maxHr}&blt={System.Web.HttpUtility.UrlEncode(blt)}&lat={latitude}&long={longitude}";

            var result = await ProxyService.PostAsync<CompressorMilestoneData>(url);

            // The serial number is copied onto the result because the reply does not set it; a
            // failed call stays null.
            if (result != null)
                result.SerialNumber = serialNumber;

            return result;
        }

        /// <summary>
        /// The int is turned into its decimal text before delegating, so serial 1234 produces the
        /// same request as the string "1234".
        /// </summary>
        public async Task<List<CompressorRemoteCommand>> GetCompressorCommands(int serialNumber)
        {
            return await GetCompressorCommands(serialNumber.ToString());
        }

        /// <summary>
        /// The serial is appended to the query unencoded.
        /// </summary>
        public async Task<List<CompressorRemoteCommand>> GetCompressorCommands(string serial)
        {

            var url = AppConstants.ServicePaths.GetCompressorCommands + "&id=" + serial;

            // On failure this returns null rather than an empty list, so callers must check for
            // null before iterating.
            return await ProxyService.PostAsync<List<CompressorRemoteCommand>>(url);
        }

        public async Task<List<ServicePart>> GetServiceParts(int serialNumber, int maxHoursAllowed)
        {
            // Both values are integers, so they need no encoding; the reply list is null when the
            // call fails.
            string url = $"{AppConstants.ServicePaths.GetServiceParts}&serialnum={serialNumber}&maxhours={maxHoursAllowed}";
            return await ProxyService.PostAsync<List<ServicePart>>(url);
        }

        public async Task<CommandRegisterResult> RegisterCommandResult(CompressorRemoteCommand update)
        {
            // Serialization uses Json.NET default settings, so property names and nulls appear as
            // the command type defines them.
            var serialized = JsonConvert.SerializeObject(update);
            // The whole command is sent as JSON in the query string, so it must be URL encoded to
            // keep its quotes and ampersands intact.
            serialized = System.Net.WebUtility.UrlEncode(serialized);
            var url = AppConstants.ServicePaths.RegisterUpdateResult + "&data=" + serialized;
            return await ProxyService.PostAsync<CommandRegisterResult>(url);
        }

        public async Task<List<CommandRegisterResult>> RegisterMultipleCommandResult(List<CompressorRemoteCommand> update)
        {
            // The list travels as the JSON body rather than in the query, so it needs no URL
            // encoding and its size is not bound by the address.
            var url = AppConstants.ServicePaths.RegisterMultipleUpdateResult;
            return await ProxyService.PostAsync<List<CommandRegisterResult>>(url, update);
        }

        public async Task<SelfDiagnosticResponse> GetSelfDiagnosticRedirectUrl(SelfDiagnosticParameters parameters)
        {
            // The parameters object is serialized by PostAsync as the request body, and the reply
            // is null when the call fails.
            return await ProxyService.PostAsync<SelfDiagnosticResponse>(AppConstants.ServicePaths.GetServiceTicket, parameters);
        }

        /// <summary>
        /// PostAsync returns 0 for a failed or empty reply, the same value as a server reply of 0.
        /// </summary>
        public Task<int> RegisterAllRuntimeData(IEnumerable<CompressorRuntimeData> datas)
        {
         return   ProxyService.PostAsync<int>(AppConstants.ServicePaths.SetCompresorValuesForRoboserveMonitoring, datas);
        }

        public async Task<bool> SetInverterLocation(int serialNumber, string latitude, string longitude)
        {
            // The coordinates are appended exactly as passed, so callers supply them already
            // formatted for the query.
            var url = $"{AppConstants.ServicePaths.SetInverterLocation}&serial_num={serialNumber}&lat={latitude}&long={longitude}";

            var result = await ProxyService.PostAsync<SetInverterLocationResponse>(url);

            // A null result is logged as the JSON text null, which marks a failed or empty reply
            // in the log.
            NLog.LogManager.GetCurrentClassLogger().Debug("SetInverterLocation result: ");
            NLog.LogManager.GetCurrentClassLogger().Debug(JsonConvert.SerializeObject(result));

            // A failed or empty reply counts as false.
            return result != null && result.Success;
        }

        public async Task<string> GetTwilioVoiceToken()
        {
            var url = AppConstants.ServicePaths.GetTwilioVoiceToken;

            // Asking for a string makes PostAsync return the reply body raw instead of parsing it
            // as JSON, and it returns null on failure.
            return await ProxyService.PostAsync<string>(url);
        }

        public async Task<GetOrAssignSerialResponse> GetOrAssignSerial(int serialNumber, string invoiceNumber)
        {
            // Zero means no serial number, and the parameter is then sent empty so the server can
            // assign one from the invoice.
            string serial = serialNumber == 0 ? null : serialNumber + "";
            // With serial 0 the null string concatenates as empty, giving "&serialnum=&invoice=",
            // and an invoice of "A 1" is encoded as "A+1".
            var url = AppConstants.ServicePaths.GetOrAssignSerial + "&serialnum=" + serial + "&invoice=" + System.Net.WebUtility.UrlEncode(invoiceNumber);

            return await ProxyService.PostAsync<GetOrAssignSerialResponse>(url);
        }

        /// <summary>
        /// The returned task completes when the post does; the string reply is discarded, so
        /// callers learn nothing of success or failure.
        /// </summary>
        public Task Inverterized( InverterizedData data)
        {
            var url = AppConstants.ServicePaths.Inverterized;

            return ProxyService.PostAsync<string>(url, data);
        }

        /// <summary>
        /// string.Join throws ArgumentNullException if serialIDs is null, and two IDs "A" and "B"
        /// are sent as "A,B"; the token and platform go in unencoded.
        /// </summary>
        public Task RegisterPushyToken(string deviceToken, string platform, string[] serialIDs)
        {
            // The hook path takes the query with "?", unlike the other paths here, which append
            // with "&".
            var url = AppConstants.ServicePaths.HookIncomingPushy + "?deviceToken=" + deviceToken + "&platform=" + platform + "&serialID=" + string.Join(",", serialIDs);
            return ProxyService.PostAsync<string>(url);
        }

        /// <summary>
        /// Sample JSON replies kept as constants; nothing in these methods reads them.
        /// </summary>
        class TestData
        {
            public const string GetHoursAllowed = "{\"success\":false, \"owner\":\"1ede65d1\",\"serviceRequiredBy\":null,\"max_hours\":500,\"service_year\":2024,\"service_month\":10,\"service_type\":null,\"serial_id\":\"5jq9L0bi\",\"error_code\":0,\"calibrate\":false,\"logRequested\":false}";
            
            public const string GetOrAssignSerialResponse = "{\"contacts\":[{\"contactID\":\"1\",\"name\":\"John Doe\",\"email\":\"john@example.com\",\"phone\":\"123-456-7890\"},{\"contactID\":\"2\",\"name\":\"Jane Smith\",\"email\":\"jane@example.com\",\"phone\":\"987-654-3210\"}],\"serials\":[{\"serial\":\"123456\",\"status\":\"Initializing\",\"make\":\"CompAir\",\"model\":\"L75RS\",\"askMakeAndModel\":true,\"requiresCompressorNameplatePicture\":true,\"requiresMainMotorNameplatePicture\":true,\"requiresFanMotorNameplatePicture\":true,\"requiresControlSolenoidNameplatePicture\":true},{\"serial\":\"789012\",\"status\":\"Inverterized\",\"make\":\"ACME\",\"model\":\"XYZ100\",\"askMakeAndModel\":false,\"requiresCompressorNameplatePicture\":false,\"requiresMainMotorNameplatePicture\":false,\"requiresFanMotorNameplatePicture\":false,\"requiresControlSolenoidNameplatePicture\":false}],\"availableModels\":[{\"make\":\"CompAir\",\"model\":\"L75RS\"},{\"make\":\"ACME\",\"model\":\"XYZ100\"}],\"compressorDesignedHP\":[5,7,10],\"requireVoltageAfter\":[\"220V\",\"240V\"],\"motorRatedVoltage\":[\"220V 3Phz\",\"440V 3Phz\"],\"motorRatedFrequency\":[\"50 Hz\",\"60 Hz\"],\"motorProtection\":[\"Enclosed\",\"Open\"],\"motorServiceFactor\":[1.1,1.2],\"fanRatedVoltage\":[\"220V 3Phz\",\"240V 3Phz\"],\"fanRatedFrequency\":[\"50 Hz\",\"60 Hz\"]}";
        }
    }
}
