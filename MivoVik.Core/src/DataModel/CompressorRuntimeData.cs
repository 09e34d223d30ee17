/*
 * One compressor reading held as a SQLite row and uploaded as JSON. Local-only fields are marked
 * JsonIgnore: the auto-increment row ID, the numeric SerialNumber, the Synced flag and
 * ConnectorName. Only the reading and its serialID string reach the payload.
 */
using Newtonsoft.Json;
using SQLite;

namespace MivoVik.Core.DataModel
{
    public class CompressorRuntimeData
    {
        /// <summary>
        /// The key is assigned by SQLite on insert and never sent, so the server cannot use it to
        /// match rows.
        /// </summary>
        [JsonIgnore, PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        [JsonProperty(PropertyName = "serialID")]
        public string SerialID { get; set; }

        /// <summary>
        /// A numeric serial kept beside SerialID for local use; only the string form goes into
        /// JSON.
        /// </summary>
        [JsonIgnore]
        public int SerialNumber { get; set; }

        [JsonProperty(PropertyName = "recTime")]
        public string RecordTime { get; set; }

        [JsonProperty(PropertyName = "checkPoint")]
        public int CheckPoint { get; set; }

        [JsonProperty(PropertyName = "compressorHour")]
        public int CompressorHour { get; set; }

        [JsonProperty(PropertyName = "frequency")]
        public float Frequency { get; set; }

        [JsonProperty(PropertyName = "frequency_mom")]
        public float FrequencyMomentary { get; set; }

        [JsonProperty(PropertyName = "amps")]
        public float Amps { get; set; }

        [JsonProperty(PropertyName = "pressure")]
        public float Pressure { get; set; }

        [JsonProperty(PropertyName = "temperature")]
        public float Temperature { get; set; }

        [JsonProperty(PropertyName = "dcVoltage")]
        public float DcVoltage { get; set; }

        [JsonProperty(PropertyName = "start_")]
        public int Start { get; set; }

        [JsonProperty(PropertyName = "errorStatus")]
        public int ErrorStatus { get; set; }

        [JsonProperty(PropertyName = "compressorStatus")]
        public int CompressorStatus { get; set; }

        [JsonProperty(PropertyName = "errorCode")]
        public int ErrorCode { get; set; }

        [JsonProperty(PropertyName = "pset")]
        public float PressureSet { get; set; }

        /// <summary>
        /// Kept in the table to record whether this row has been uploaded; left out of the JSON so
        /// the server never sees it.
        /// </summary>
        [JsonIgnore]
        public bool Synced { get; set; }

        [JsonIgnore]
        public string ConnectorName { get; set; }
    }
}
