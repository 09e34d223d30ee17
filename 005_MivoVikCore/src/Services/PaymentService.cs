using System.Threading.Tasks;
using MivoVik.Core.DataModel;

namespace MivoVik.Core.Services
{
    public class PaymentService : IPaymentService
    {
        public PaymentService(IProxyService proxyService)
        {
            this.ProxyService = proxyService;
        }

        public IProxyService ProxyService { get; private set; }

        /// <summary>
        /// Returns null when the post fails or the reply is empty.
        /// </summary>
        public async Task<AddQuoteResponse> AddQuote(int serialNumber, string poNumber, string servicePart, string email, string shipto, string billto)
        {
            string url = string.Format("{0}&serialnum={1}&ponum={2}&servicepart={3}",
                                       AppConstants.ServicePaths.AddQuote, serialNumber, poNumber, servicePart);

            // These three values are appended without URL encoding, so an ampersand or space in
            // any of them changes the query.
            url = url + "&email=" + email + "&shipto=" + shipto + "&billto=" + billto;

            return await ProxyService.PostAsync<AddQuoteResponse>(url);
        }

        public async Task<TaxResponse> GetSalesTax(string id, bool isCustomer)
        {
            string url = string.Format("{0}&id={1}&customer={2}", AppConstants.ServicePaths.GetSalesTax, id, isCustomer);
            var result = await ProxyService.PostAsync<string>(url);
            // The reply body is parsed as a bare decimal with the device culture; an empty or null
            // reply, which PostAsync returns on any failure, throws here.
            return new TaxResponse { Tax = decimal.Parse(result) };
        }

        public async Task<TransportationDataResponse> GetTransportationData(int serialNumber)
        {
            string url = $"{AppConstants.ServicePaths.GetTransByCompressor}&serial={serialNumber}";

            return await ProxyService.PostAsync<TransportationDataResponse>(url);
        }
    }
}
