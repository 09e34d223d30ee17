/*
 * Lists shipment records for one compressor serial, grouped for display. Prepare stores the
 * serial; ViewAppeared and the reload command fetch transport data through the payment service.
 * Details from records of type 1 are grouped per serial, then types 2 and 3 each add one group
 * when they are non-empty. Replacing TransportationGroups raises the notifications that switch the
 * view between the list and the empty message.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Acr.UserDialogs;

using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;

using MivoVik.Core.DataModel;
using MivoVik.Core.Services;

namespace MivoVik.Core.ViewModels
{
    public class ShipmentsViewModel : BaseViewModel<int>
    {
        private int serialNumber;

        public ShipmentsViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
        }

        public override void Prepare(int parameter)
        {
            // Zero serves as the "no serial" value, which both the reload guard and the command
            // check.
            serialNumber = parameter;
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            ReloadShipments();
        }

        private async Task ReloadShipments()
        {
            // With no serial, no request is made and the current groups stay unchanged.
            if (serialNumber == 0)
            {
                return;
            }

            UserDialogs.ShowLoading(StrLoading);
            var response = await PaymentService.GetTransportationData(serialNumber);

            // The groups are built first and the list replaced once, so the setter raises the
            // visibility notifications for the filled list; a null response leaves it empty, so the
            // "no shipments" view shows.
            var groups = new ObservableCollection<TransportationDataGroup>();
            if (response != null)
            {
                // Only record type 1 is used here. Each detail is grouped by its own Serial:
                // details with serials A, A and B give two groups, titled StrShipmentsFor + "A"
                // with two items and StrShipmentsFor + "B" with one.
                response.TransportationDatas
                    .Where(data => data.RecordType == 1)
                    .SelectMany(data => data.TransportationDetails)
                    .GroupBy(detail => detail.Serial)
                    .ToList()
                    .ForEach(g =>
                    {
                        groups.Add(new TransportationDataGroup(g, StrShipmentsFor + g.Key));
                    });
                // All type 2 details go into a single group regardless of serial, and the type 3
                // group below works the same way. The final order is per-serial groups first, then
                // general parts, then compressors.
                TransportationDataGroup generalParts = new TransportationDataGroup(response.TransportationDatas
                    .Where(data => data.RecordType == 2)
                    .SelectMany(data => data.TransportationDetails), StrGeneralPartShipments);
                if (generalParts.Count > 0)
                {
                    groups.Add(generalParts);
                }

                TransportationDataGroup compressors = new TransportationDataGroup(response.TransportationDatas
                    .Where(data => data.RecordType == 3)
                    .SelectMany(data => data.TransportationDetails), StrCompressors);
                if (compressors.Count>0)
                {
                    groups.Add(compressors);
                }
            }

            TransportationGroups = groups;
            UserDialogs.HideLoading();
        }
        
        public ObservableCollection<TransportationDataGroup> TransportationGroups
        {
            get => transportationGroups;
            set
            {
                // ShipmentsVisible and NoShipmentsVisible are computed from this property, so
                // their change notifications must be raised here by hand.
                SetProperty(ref transportationGroups, value);
                RaisePropertyChanged(nameof(ShipmentsVisible));
                RaisePropertyChanged(nameof(NoShipmentsVisible));
            }
        }

        /// <summary>
        /// Null and empty both count as having no shipments.
        /// </summary>
        public bool ShipmentsVisible => TransportationGroups != null && TransportationGroups.Count > 0;
        public bool NoShipmentsVisible => !ShipmentsVisible;

        private IPaymentService PaymentService => Mvx.IoCProvider.Resolve<IPaymentService>();

        private ObservableCollection<TransportationDataGroup> transportationGroups;
        private MvxAsyncCommand reloadShipmentsCommand;

        /// <summary>
        /// Created once and reused. It can run only when a non-zero serial has been set.
        /// </summary>
        public MvxAsyncCommand ReloadShipmentsCommand =>
            reloadShipmentsCommand = reloadShipmentsCommand ??
                                     new MvxAsyncCommand(async () => await ReloadShipments(),
                                         () => serialNumber != 0);

        #region UI Labels

        public string StrGeneralPartShipments => GetUiText(nameof(StrGeneralPartShipments));
        public string StrCompressors => GetUiText(nameof(StrCompressors));
        public string StrShipmentsFor => GetUiText(nameof(StrShipmentsFor));
        public string StrProductName => GetUiText(nameof(StrProductName));
        public string StrSentCount => GetUiText(nameof(StrSentCount));
        public string StrSerialNumber => GetUiText(nameof(StrSerialNumber));
        public string StrTrackingLink => GetUiText(nameof(StrTrackingLink));
        public string StrNoShipments => GetUiText(nameof(StrNoShipments));

        #endregion
    }
}
