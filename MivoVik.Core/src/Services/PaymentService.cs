using System.Globalization;
using System.Net;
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
                                       AppConstants.ServicePaths.AddQuote, serialNumber, WebUtility.UrlEncode(poNumber), servicePart);

            // The typed values are URL-encoded, so an ampersand or space in them stays in its value.
            url = url + "&email=" + WebUtility.UrlEncode(email) + "&shipto=" + WebUtility.UrlEncode(shipto) + "&billto=" + WebUtility.UrlEncode(billto);

            return await ProxyService.PostAsync<AddQuoteResponse>(url);
        }

        public async Task<TaxResponse> GetSalesTax(string id, bool isCustomer)
        {
            string url = string.Format("{0}&id={1}&customer={2}", AppConstants.ServicePaths.GetSalesTax, id, isCustomer);
            var result = await ProxyService.PostAsync<string>(url);
            // The reply body is a bare decimal with a dot; an empty or null reply, which PostAsync
            // returns on any failure, gives null.
            return decimal.TryParse(result, NumberStyles.Number, CultureInfo.InvariantCulture, out var tax) ? new TaxResponse { Tax = tax } : null;
        }

        public async Task<TransportationDataResponse> GetTransportationData(int serialNumber)
        {
            string url = $"{AppConstants.ServicePaths.GetTransByCompressor}&serial={serialNumber}";

            return await ProxyService.PostAsync<TransportationDataResponse>(url);
        }
    }
}
