/*
 * Data shapes for an update check, mapped to snake_case JSON names by Newtonsoft.Json attributes.
 * UpdateInfo holds what a release offers: its platform, version, whether it is mandatory, a
 * download link, extra parameters and an MD5 for checking the file. AppVersionInfo holds the
 * platform and installed version fixed at construction, plus an optional serial.
 */
using Newtonsoft.Json;
using System;

namespace MivoVik.Core.Services
{
    public class UpdateInfo
    {
        [JsonProperty("platform")]
        public string Platform { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("mandatory")]
        public bool Mandatory { get; set; }

        [JsonProperty("download_url")]
        public string DownloadUrl { get; set; }

        [JsonProperty("extra_parameters")]
        public string ExtraParameters { get; set; }

        [JsonProperty("md5")]
        public string Md5 { get; set; }
    }

    public class AppVersionInfo
    {
        [JsonProperty("platform")]
        public string Platform { get; }

        [JsonProperty("installed_version")]
        public string InstalledVersion { get; }

        [JsonProperty("serial")]
        public string Serial { get; set; }

        /// <summary>
        /// Platform and InstalledVersion have no setters, so this constructor is the only place
        /// they are set; serial defaults to null.
        /// </summary>
        public AppVersionInfo(string platform, string installed_version, string serial = null)
        {
            Platform = platform;
            InstalledVersion = installed_version;
            Serial = serial;
        }
    }
}
