/*
 * Snapshot of compressor readings, app state and device location sent as JSON with snake_case
 * names. Several readings share names with CompressorRuntimeData, but the JSON names differ
 * ("dc_voltage" here, "dcVoltage" there), so one type's JSON does not fill the other. The serial
 * is an int here, while the runtime record also carries a string serial.
 */
using Newtonsoft.Json;

namespace MivoVik.Core.DataModel
{
    public class SelfDiagnosticParameters
    {
        [JsonProperty(PropertyName = "serial")]
        public int SerialNumber { get; set; }

        [JsonProperty(PropertyName = "dc_voltage")]
        public float DcVoltage { get; set; }

        [JsonProperty(PropertyName = "temperature")]
        public float Temperature { get; set; }

        [JsonProperty(PropertyName = "pressure")]
        public float Pressure { get; set; }

        [JsonProperty(PropertyName = "pset")]
        public float PressureSet { get; set; }

        [JsonProperty(PropertyName = "frequency")]
        public float Frequency { get; set; }

        [JsonProperty(PropertyName = "amps")]
        public float Amps { get; set; }

        /// <summary>
        /// Flags for whether the app is connected and whether the compressor is running are sent as
        /// JSON booleans.
        /// </summary>
        [JsonProperty(PropertyName = "is_app_connected")]
        public bool IsAppConnected { get; set; }

        [JsonProperty(PropertyName = "is_compressor_on")]
        public bool IsCompressorOn { get; set; }

        [JsonProperty(PropertyName = "service_check_point")]
        public int ServiceCheckPoint { get; set; }

        [JsonProperty(PropertyName = "compressor_hour")]
        public int CompressorHour { get; set; }

        [JsonProperty(PropertyName = "app_version")]
        public string AppVersion { get; set; }

        /// <summary>
        /// Coordinates are doubles, unlike the float readings, keeping the device position's
        /// precision.
        /// </summary>
        [JsonProperty(PropertyName = "longitude")]
        public double Longitude { get; set; }

        [JsonProperty(PropertyName = "latitude")]
        public double Latitude { get; set; }
    }
}
