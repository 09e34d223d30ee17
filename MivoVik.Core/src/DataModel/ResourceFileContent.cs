/*
 * Server description of a resource's content, including the MD5 used to check a downloaded file.
 */
using Newtonsoft.Json;

namespace MivoVik.Core.DataModel
{
    public class ResourceFileContent
    {
        [JsonProperty(PropertyName = "filename")]
        public string FileName { get; set; }

        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }

        [JsonProperty(PropertyName = "md5")]
        public string Md5 { get; set; }
    }
}
