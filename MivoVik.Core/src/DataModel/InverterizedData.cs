/*
 * Upload payload for an inverter: the serial, make, model and a JPEG image carried as base64 text
 * under "jpg".
 */
using Newtonsoft.Json;

namespace MivoVik.Core.DataModel
{
    public class InverterizedData
    {
        /// <summary>
        /// Sets all four values at once; this is the only constructor, so every instance is built
        /// with them.
        /// </summary>
        public InverterizedData(int serial, string make, string model, string jpgBase64)
        {
            SerialNumber = serial;
            Make = make;
            Model = model;
            JpgBase64 = jpgBase64;
        }

        [JsonProperty(PropertyName = "serial")]
        public int SerialNumber { get; set; }


        [JsonProperty(PropertyName = "make")]
        public string Make { get; set; }


        [JsonProperty(PropertyName = "model")]
        public string Model { get; set; }

        [JsonProperty(PropertyName = "jpg")]
        public string JpgBase64 { get; set; }
    }
}
