/*
 * Factory register settings for an inverter: an error code and the list of register and value
 * pairs from "vals".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MivoVik.Core.DataModel
{
    public class InverterFactoryData
    {
        [JsonProperty(PropertyName = "error_code")]
        public int ErrorCode { get; set; }

        [JsonProperty(PropertyName = "vals")]
        public List<InverterFactoryDataEntry> Values { get; set; }
    }
}
