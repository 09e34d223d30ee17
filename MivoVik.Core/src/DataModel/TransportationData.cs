using System.Collections.Generic;

namespace MivoVik.Core.DataModel
{
	/// <summary>
	/// A record type with its list of transportation details.
	/// </summary>
	public class TransportationData
    {
		public int RecordType { get; set; }

		public List<TransportationDetail> TransportationDetails { get; set; }
    }
}
