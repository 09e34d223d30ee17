/*
 * Reply to a self-diagnostic upload, giving a ticket link and its creation date as strings.
 */
using Newtonsoft.Json;

namespace MivoVik.Core.DataModel
{
    public class SelfDiagnosticResponse
    {
        [JsonProperty(PropertyName = "ticket_url")]
        public string TicketUrl { get; set; }

        [JsonProperty(PropertyName = "date_created")]
        public string CreateDate { get; set; }
    }
}
