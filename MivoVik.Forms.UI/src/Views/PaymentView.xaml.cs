using System;
using MvvmCross.Binding.Extensions;
using MvvmCross.ViewModels;
using MivoVik.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MivoVik.Forms.UI.Views
{
    public partial class PaymentView : BaseContentPage<PaymentViewModel>
    {
        // The collection the page listens to, so the handler can leave it when it is replaced.
        System.Collections.Specialized.INotifyCollectionChanged serviceParts;

        public PaymentView()
        {
            InitializeComponent();
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            // Watching the ServiceParts property lets the page resubscribe when the whole
            // collection is replaced.
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            // Listens to a collection that is already set, and sizes the list for it.
            ViewModel_PropertyChanged(ViewModel, new System.ComponentModel.PropertyChangedEventArgs(nameof(ViewModel.ServiceParts)));
        }

        private void ServiceParts_CollectionChanged(object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            AdjustCollection();
        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            //this means that the Services collection has changed on the viewmodel
            if (e.PropertyName == nameof(ViewModel.ServiceParts))
            {
                if (ViewModel.ServiceParts != null)
                {
                    // The handler leaves the collection it was on before it joins the new one, so
                    // it is never attached twice or left on an old collection.
                    if (serviceParts != null) serviceParts.CollectionChanged -= ServiceParts_CollectionChanged;
                    serviceParts = ViewModel.ServiceParts;
                    ViewModel.ServiceParts.CollectionChanged += ServiceParts_CollectionChanged;
                }

                AdjustCollection();
            }
        }

        /// <summary>
        /// Height is items × 36 × 3, so 4 parts give 432. With a null ItemsSource the height stays
        /// unchanged.
        /// </summary>
        private void AdjustCollection()
        {
            if (ServicePartsCollection.ItemsSource != null)
            {
                ServicePartsCollection.HeightRequest =
                    ServicePartsCollection.ItemsSource.Count() * 36 * 3;
            }
        }
    }
}
