/*
 * Holds the app's fixed limits and the strings it builds requests and settings from. ServicePaths
 * composes every request address from a few settable hosts: most endpoints are a module prefix
 * plus an operation name appended to ServiceRoot. Because the endpoint members are computed
 * getters rather than stored values, changing a host at run time changes every address read after
 * that. ConfigKeys only supplies the names under which preferences are saved and read.
 */
namespace MivoVik.Core.Services
{
    public static class AppConstants
    {
        /// <summary>
        /// 1024 * 1024 * 100 = 104,857,600 bytes, that is 100 MiB. The product fits in an int
        /// before it is widened to long.
        /// </summary>
        public static readonly long MaxAttachmentFileSize = 1024 * 1024 * 100;
        public static readonly int MaxAttachmentCount = 10;
        public static string FeedbackReminderEmail => "feedback@mail.example";

        public static class ServicePaths
        {
            /// <summary>
            /// A compile-time constant. ServiceHost's initializer reads it once, so later changes
            /// to ServiceHost do not change Host.
            /// </summary>
            public const string Host = "service-host.example";
            /// <summary>
            /// Where the service, web, voice and status hosts are reached; a run can point them at
            /// another server.
            /// </summary>
            public static string ServiceHost { get; set; } = "https://" + Host;
            public static string WebHost { get; set; } = "https://service.example";
            public static string VoiceHost { get; set; } = "https://voice-host.example";
            public static string StatusHost { get; set; } = "status.example";
            /// <summary>
            /// Each operation is appended after mod=. For example, GetSalesTax expands to
            /// ServiceRoot + "customaction&amp;op=getSalesTax", giving the query parameters
            /// mod=customaction and op=getSalesTax under the same script path.
            /// </summary>
            public static string ServiceRoot => ServiceHost + "/api/v1/RestController.php?k=YOUR_API_KEY&mod=";
            public static string ModCustomAction => ServiceRoot + "customaction&op=";
            public static string ModCustomData => ServiceRoot + "customdata&op=";
            public static string GetInverterDefaultData => ModCustomAction + "getDefaultValues";
            public static string GetCompressorMaxHoursAllowed => ModCustomAction + "getHoursAllowed";
            public static string GetCompressorCommands => ModCustomAction + "getCompressorWithNoErrorDataBySerial";
            public static string RegisterUpdateResult => ModCustomAction + "setCompressorCommandStatusWithModbus";
            public static string RegisterMultipleUpdateResult => ModCustomAction + "setCompressorCommandStatusMulti";
            public static string GetServiceParts => ModCustomAction + "getServiceParts";
            public static string GetSalesTax => ModCustomAction + "getSalesTax";
            public static string AddQuote => ModCustomAction + "addQuote";
            public static string GetDirectory => ModCustomAction + "getDirectory";
            public static string SendFeedBack => ModCustomAction + "sendFeedback";
            public static string GetServiceTicket => ModCustomAction + "getServiceTicket";
            public static string VersionChecker => ModCustomAction + "scVersionChecker";
            public static string SetCompresorValuesForRoboserveMonitoring => ModCustomAction + "setCompresorValuesForRoboserveMonitoring";
            public static string SetInverterLocation => ModCustomAction + "setInverterLocation";
            public static string GetTransByCompressor => ModCustomData + "getTransByCompressor";
            /// <summary>
            /// Built from VoiceHost rather than ServiceRoot, so it carries no module or operation
            /// query and follows VoiceHost when that is reassigned.
            /// </summary>
            public static string GetTwilioVoiceToken => VoiceHost + "/twilio/sdk/_accessToken.php";
            public static string GetOrAssignSerial => ModCustomAction + "getOrAssignSerial";
            public static string Inverterized => ModCustomAction + "inverterized";
            /// <summary>
            /// Also outside the ServiceRoot pattern: a separate script directly under ServiceHost.
            /// </summary>
            public static string HookIncomingPushy =>
                ServiceHost + "/_hook_incoming_pushy.php";
        }

        /// <summary>
        /// Names of stored preferences, read and written through AppPreference. Renaming a value
        /// means settings saved under the old string are no longer found, and reads fall back to
        /// their defaults.
        /// </summary>
        public static class ConfigKeys
        {
            public const string KeySelectedDeviceName = "SelectedDeviceName";
            public const string KeySelectedDeviceAddress = "SelectedDeviceAddress";
            public const string KeySelectedDeviceType = "SelectedDeviceType";
            public const string KeyShowStopButton = "ShowStopButton";
            public const string KeyRegisterEmail = "RegisterEmail";
            public const string KeyConnectedSerials = "ConnectedSerials";
            public const string KeyCommandSyncInterval = "CommandSyncInterval";
            public const string KeyFileCollection = "FileCollection";
            public const string KeyPressureUnit = "PressureUnit";
            public const string KeyTempretureUnit = "TempretureUnit";
            public const string KeyAppLatestVersion = "AppLatestVersion";
            public const string KeyAppLatestVersionUrl = "AppLatestVersionUrl";
            public const string KeyAppLatestVersionMandatory = "AppLatestVersionMandatory";
            public const string KeyAppLatestVersionMd5 = "AppLatestVersionMd5";
            public const string KeyAppLatestVersionExtP = "AppLatestVersionExtP";
            public const string KeyAppLatestVersionPlatform = "AppLatestVersionPlatform";
            public const string KeyChatbotUrl = "ChatbotUrl";
        }
    }
}
