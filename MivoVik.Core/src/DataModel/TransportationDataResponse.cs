/*
 * Wraps the list of transportation records.
 */
using System.Collections.Generic;

namespace MivoVik.Core.DataModel
{
	public class TransportationDataResponse
	{
		public List<TransportationData> TransportationDatas { get; set; }
	}
}
