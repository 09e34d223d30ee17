/*
 * SQLite row keyed by phone number, holding its serial ids as one string.
 */
using SQLite;

namespace MivoVik.Core.DataModel
{
    public class ContactInfo
    {
        [PrimaryKey]
        public string PhoneNumber { get; set; }

        public string SerialIds { get; set; }
    }
}
