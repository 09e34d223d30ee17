/*
 * Carries the reply to adding a quote: result and message strings, decimal amounts (item total,
 * shipping, tax percentage, subtotal, total), ponum, payment-page fields and customer identifiers.
 * It holds no logic; every member is a plain settable property.
 */
namespace MivoVik.Core.DataModel
{
    public class AddQuoteResponse
    {
        public string result { get; set; }
        public string msg { get; set; }
        public decimal itemtotal { get; set; }
        public decimal shipping { get; set; }
        public decimal tax_percentage { get; set; }
        public decimal subtotal { get; set; }
        public decimal total { get; set; }
        public string ponum { get; set; }
        public string PaymentPage { get; set; }
        public string PaymentCheck { get; set; }
        public string GetPaymentPage { get; set; }

        public string headingid { get; set; }

        public string customerid { get; set; }
        public string Company_Name { get; set; }
    }
}
