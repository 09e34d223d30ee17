/*
 * Milestone data received as JSON under the snake_case and camelCase keys given in the attributes.
 * SerialNumber is excluded from JSON but is the SQLite primary key. After deserializing it stays 0
 * until code assigns it, so it has to be set before the row is stored.
 */
using Newtonsoft.Json;
using SQLite;

namespace MivoVik.Core.DataModel
{
    public class CompressorMilestoneData
    {
        [JsonProperty("error_code")]
        public int ErrorCode { get; set; }

        [JsonProperty("owner")]
        public string OwnerCompany { get; set; }

        [JsonProperty("service_type")]
        public string ServiceType { get; set; }

        [JsonProperty("max_hours")]
        public int MaxHours { get; set; }

        [JsonProperty("serial_id")]
        public string SerialId { get; set; }

        [JsonProperty("service_year")]
        public int ServiceYear { get; set; }

        [JsonProperty("service_month")]
        public string ServiceMonth { get; set; }

        [JsonProperty("logRequested")]
        public bool LogRequested { get; set; }

        [JsonProperty("serviceRequiredBy")]
        public string ServiceRequiredBy { get; set; }

        [JsonIgnore]
        [PrimaryKey]
        public int SerialNumber { get; set; }
    }
}
