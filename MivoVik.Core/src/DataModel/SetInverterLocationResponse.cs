/*
 * Reply to setting an inverter's location: a success flag and an error code kept as a string.
 */
using Newtonsoft.Json;

namespace MivoVik.Core.DataModel
{
    public class SetInverterLocationResponse
    {
        [JsonProperty(PropertyName = "success")]
        public bool Success { get; set; }

        [JsonProperty(PropertyName = "error_code")]
        public string Error { get; set; }

    }
}
