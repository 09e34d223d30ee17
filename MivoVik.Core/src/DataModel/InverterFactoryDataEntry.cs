/*
 * One factory register entry, keeping both the address ("reg") and the value ("val") as text.
 */
using Newtonsoft.Json;

namespace MivoVik.Core.DataModel
{
    public class InverterFactoryDataEntry
    {
        [JsonProperty(PropertyName = "reg")]
        public string RegisterAddress { get; set; }


        [JsonProperty(PropertyName = "val")]
        public string Value { get; set; }
    }
}
