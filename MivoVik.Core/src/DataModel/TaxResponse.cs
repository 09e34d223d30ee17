/*
 * Holds a tax amount as a decimal.
 */
namespace MivoVik.Core.DataModel
{
	public class TaxResponse
	{
		public decimal Tax { get; set; }
	}
}
