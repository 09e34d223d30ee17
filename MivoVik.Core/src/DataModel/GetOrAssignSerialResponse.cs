/*
 * Server reply for looking up or assigning compressor serials, deserialized from JSON. It carries
 * an error code, the serials with per-serial flags for which make, model and nameplate pictures to
 * collect, the contacts, and lists of allowed values for form choices. Any list missing from the
 * JSON stays null, so callers must check before use.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MivoVik.Core.DataModel
{
    public class GetOrAssignSerialResponse
    {
        /// <summary>
        /// The setter is internal, but the JsonProperty attribute still lets Newtonsoft fill it
        /// during deserialization; code outside the assembly can only read it.
        /// </summary>
        [JsonProperty(PropertyName = "error_code")]
        public int ErrorCode { get; internal set; }

        [JsonProperty(PropertyName = "model")]
        public string Model { get; internal set; }

        [JsonProperty(PropertyName = "contacts")]
        public List<Contact> Contacts { get; set; }

        /// <summary>
        /// One entry per serial the server returned, each with its own status and capture
        /// requirements.
        /// </summary>
        [JsonProperty(PropertyName = "serials")]
        public List<Serial> Serials { get; set; }

        /// <summary>
        /// Make and model pairs the user may pick from when a serial asks for them.
        /// </summary>
        [JsonProperty(PropertyName = "availableModels")]
        public List<MakeModel> AvailableModels { get; set; }

        /// <summary>
        /// Option lists differ in element type: horsepower is int, service factor is double, the
        /// rest are strings, so JSON values of another shape fail to deserialize.
        /// </summary>
        [JsonProperty(PropertyName = "compressorDesignedHP")]
        public List<int> CompressorDesignedHP { get; set; }

        [JsonProperty(PropertyName = "requireVoltageAfter")]
        public List<string> RequireVoltageAfter { get; set; }

        [JsonProperty(PropertyName = "motorRatedVoltage")]
        public List<string> MotorRatedVoltage { get; set; }

        [JsonProperty(PropertyName = "motorRatedFrequency")]
        public List<string> MotorRatedFrequency { get; set; }

        [JsonProperty(PropertyName = "motorProtection")]
        public List<string> MotorProtection { get; set; }

        [JsonProperty(PropertyName = "motorServiceFactor")]
        public List<double> MotorServiceFactor { get; set; }

        [JsonProperty(PropertyName = "fanRatedVoltage")]
        public List<string> FanRatedVoltage { get; set; }

        [JsonProperty(PropertyName = "fanRatedFrequency")]
        public List<string> FanRatedFrequency { get; set; }

        /// <summary>
        /// A contact entry from the reply, with all fields as strings.
        /// </summary>
        public class Contact
        {
            [JsonProperty(PropertyName = "contactID")]
            public string ContactID { get; set; }

            [JsonProperty(PropertyName = "name")]
            public string Name { get; set; }

            [JsonProperty(PropertyName = "email")]
            public string Email { get; set; }

            [JsonProperty(PropertyName = "phone")]
            public string Phone { get; set; }
        }

        public class Serial
        {
            [JsonProperty(PropertyName = "serial")]
            public string SerialNumber { get; set; }

            [JsonProperty(PropertyName = "status")]
            public string Status { get; set; }

            [JsonProperty(PropertyName = "make")]
            public string Make { get; set; }

            [JsonProperty(PropertyName = "model")]
            public string Model { get; set; }

            /// <summary>
            /// When true, the client is expected to ask the user for make and model, not trust the
            /// given ones.
            /// </summary>
            [JsonProperty(PropertyName = "askMakeAndModel")]
            public bool AskMakeAndModel { get; set; }

            /// <summary>
            /// These four flags each say whether a photo of one nameplate is required for this
            /// serial.
            /// </summary>
            [JsonProperty(PropertyName = "requiresCompressorNameplatePicture")]
            public bool RequiresCompressorNameplatePicture { get; set; }

            [JsonProperty(PropertyName = "requiresMainMotorNameplatePicture")]
            public bool RequiresMainMotorNameplatePicture { get; set; }

            [JsonProperty(PropertyName = "requiresFanMotorNameplatePicture")]
            public bool RequiresFanMotorNameplatePicture { get; set; }

            [JsonProperty(PropertyName = "requiresControlSolenoidNameplatePicture")]
            public bool RequiresControlSolenoidNameplatePicture { get; set; }
        }

        /// <summary>
        /// A selectable make and model pair.
        /// </summary>
        public class MakeModel
        {
            [JsonProperty(PropertyName = "make")]
            public string Make { get; set; }

            [JsonProperty(PropertyName = "model")]
            public string Model { get; set; }
        }
    }
}
