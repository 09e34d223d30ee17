/*
 * Feedback message body serialized to JSON, with its recipients, subject, content and source held
 * as plain strings.
 */
using Newtonsoft.Json;

namespace MivoVik.Core.DataModel
{
    public class FeedbackData
    {
        [JsonProperty(PropertyName = "emails")]
        public string Emails{ get; set; }

        [JsonProperty(PropertyName = "subject")]
        public string Subject { get; set; }

        [JsonProperty(PropertyName = "content")]
        public string Content { get; set; }

        [JsonProperty(PropertyName = "source")]
        public string Source { get; set; }

        /// <summary>
        /// Marked obsolete, so code that sets it gets a warning, but it still carries the
        /// "fileName" JSON name.
        /// </summary>
        [JsonProperty(PropertyName = "fileName")]
        [System.Obsolete]
        public string FileName { get; set; }
    }
}
