/*
 * Declares the quote, sales tax and transportation requests, each returning its own response type;
 * AddQuote and GetTransportationData take the compressor serial number.
 */
using System.Threading.Tasks;
using MivoVik.Core.DataModel;

namespace MivoVik.Core.Services
{
    public interface IPaymentService
    {
        Task<AddQuoteResponse> AddQuote(int serialNumber, string poNumber, string servicePart, string email, string shipto, string billto);
        Task<TaxResponse> GetSalesTax(string id, bool isCustomer);
        Task<TransportationDataResponse> GetTransportationData(int serialNumber);
    }
}
