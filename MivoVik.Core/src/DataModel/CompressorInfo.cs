/*
 * SQLite row keyed by SerialNumber, so one row is stored per serial number.
 */
using SQLite;

namespace MivoVik.Core.DataModel
{
    public class CompressorInfo
    {
        [PrimaryKey]
        public int SerialNumber { get; set; }

        public string SerialId { get; set; }

        public int InverterId { get; set; }

        public string Model { get; set; }
    }
}
