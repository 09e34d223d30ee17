/*
 * Result of registering a command; testType is read from the JSON key "test type", which contains
 * a space.
 */
using Newtonsoft.Json;

namespace MivoVik.Core.DataModel
{
    public class CommandRegisterResult
    {
        public string id { get; set; }
        public bool success { get; set; }
        public string test { get; set; }

        [JsonProperty("test type")]
        public string testType { get; set; }
    }
}
