/*
 * Builds a quote order from service parts handed over in PaymentPageParameter and then opens a
 * payment page. Prepare copies the parts into ServiceParts and hooks each part's PriceChanged, so
 * SubTotal, Shipping and Total are re-announced whenever a price changes. SubmitOrder shows a
 * progress dialog and sends the serial, PO number, encoded part quantities, email and addresses
 * through the payment service. It then opens the returned payment page in the browser. The Str
 * properties supply labels looked up by their own property names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.WebBrowser;
using Newtonsoft.Json.Linq;
using NLog;
using MivoVik.Core.DataModel;
using MivoVik.Core.Services;

namespace MivoVik.Core.ViewModels
{
    public class PaymentViewModel : BaseViewModel<PaymentPageParameter>
    {
        ObservableCollection<ServicePart> serviceParts;
        string poNumber;
        string customerName;
        string customerEmail;
        string shipTo, billTo;
        ICommand submitCommand;

        IPaymentService PaymentService;
        public ObservableCollection<ServicePart> ServiceParts 
        { 
            get => serviceParts;
            private set => SetProperty(ref serviceParts, value); 
        }

        /// <summary>
        /// Set only in Prepare, from the navigation parameter.
        /// </summary>
        public int SerialNumber { get; private set; }

        public string PoNumber 
        { 
            get => poNumber;
            set => SetProperty(ref poNumber, value); 
        }
        public string CustomerName 
        { 
            get => customerName;
            set => SetProperty(ref customerName, value); 
        }
        public string CustomerEmail 
        { 
            get => customerEmail;
            set => SetProperty(ref customerEmail, value); 
        }
        public string ShipTo 
        { 
            get => shipTo;
            set => SetProperty(ref shipTo, value); 
        }
        public string BillTo 
        { 
            get => billTo;
            set => SetProperty(ref billTo, value); 
        }

        /// <summary>
        /// Reads ServiceParts, so Prepare must run first; before that the collection is null.
        /// </summary>
        public decimal SubTotal
        {
            get
            {
                return ServiceParts.Sum(r => (decimal)r.TotalPrice);
            }
        }

        public decimal Shipping
        {
            get
            {
                // Shipping is 8.5% of the subtotal. Example: a SubTotal of 200 gives Shipping
                // 17.000 and Total 217.000.
                return SubTotal * 0.085m;
            }
        }

        public decimal Total
        {
            get
            {
                return SubTotal + Shipping;
            }
        }

        public ICommand SubmitCommand
        {
            get
            {
                // Created on first read and reused after that.
                submitCommand ??= new MvxAsyncCommand(SubmitOrder);
                return submitCommand;
            }
        }

        public PaymentViewModel(IMvxNavigationService navigationService, IPaymentService paymentService)
            : base(navigationService)
        {
            PaymentService = paymentService;
        }

        public override void Prepare(PaymentPageParameter parameter)
        {
            // parameter.Data must not be null, because the ObservableCollection constructor throws
            // on a null source.
            ServiceParts = new ObservableCollection<ServicePart>(parameter.Data);
            foreach (var part in ServiceParts)
            {
                part.PriceChanged += (sender, e) =>
                {
                    // The handler ignores which part changed, because all three totals are
                    // recomputed from the whole collection when read.
                    RaisePropertyChanged(nameof(SubTotal));
                    RaisePropertyChanged(nameof(Shipping));
                    RaisePropertyChanged(nameof(Total));
                };
            }

            SerialNumber = parameter.SerialNumber;
        }

        async Task SubmitOrder()
        {
            var progressConfig = new ProgressDialogConfig()
                .SetAutoShow(true)
                .SetTitle(StrPleaseWait)
                .SetIsDeterministic(false);
            var diag = UserDialogs.Progress(progressConfig);
            var response = await PaymentService.AddQuote(SerialNumber, PoNumber, ServicePartsJsonUrlEncoded, CustomerEmail, ShipTo, BillTo);
            // The dialog closes as soon as the call returns, before the result is checked.
            diag.Dispose();

            // A null response ends the submit with no message and no navigation.
            if (response != null)
            {
                LogManager.GetCurrentClassLogger().Debug("Launching: " + response.PaymentPage);
                Mvx.IoCProvider.Resolve<IMvxWebBrowserTask>().ShowWebPage(response.PaymentPage);
                return;
            }
        }

        public string ServicePartsJsonUrlEncoded
        {
            get
            {
                // Adds one property per part, named by StSNID with Quantity as its value; two
                // parts sharing a StSNID make Add throw. Example: parts "A" ×2 and "B" ×1 give
                // {"A": 2, "B": 1}, whose quotes, braces and spaces are then URL-encoded.
                var jObject = new JObject();
                ServiceParts.ToList().ForEach(r=>
                {
                    jObject.Add(r.StSNID, r.Quantity);
                });
                
                return WebUtility.UrlEncode(jObject.ToString());
            }
        }

        /// <summary>
        /// The first six labels go through GetUiText and the rest through GetGlobalUiText, each
        /// keyed by its own property name.
        /// </summary>
        public string StrPoNumber => GetUiText(nameof(StrPoNumber));
        public string StrYourName => GetUiText(nameof(StrYourName));
        public string StrYourEmail => GetUiText(nameof(StrYourEmail));
        public string StrShipto => GetUiText(nameof(StrShipto));
        public string StrBillto => GetUiText(nameof(StrBillto));
        public string StrSubmit => GetUiText(nameof(StrSubmit));
        public string StrSubTotalPrice => GetGlobalUiText(nameof(StrSubTotalPrice));
        public string StrShippingPrice => GetGlobalUiText(nameof(StrShippingPrice));
        public string StrRealTotalPrice => GetGlobalUiText(nameof(StrRealTotalPrice));
        public string StrPleaseWait => GetGlobalUiText(nameof(StrPleaseWait));

        public string StrProductName => GetGlobalUiText(nameof(StrProductName));
        public string StrQuantity => GetGlobalUiText(nameof(StrQuantity));
        public string StrTotalPrice => GetGlobalUiText(nameof(StrTotalPrice));
    }

    /// <summary>
    /// Carries the parts and the serial number into Prepare.
    /// </summary>
    public class PaymentPageParameter
    {
        public List<ServicePart> Data;
        public int SerialNumber;
    }
}
