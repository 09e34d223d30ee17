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
            // Sizes the list once for whatever ItemsSource is already set.
            AdjustCollection();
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
                    // Removing the handler before adding it stops it from being attached twice to
                    // the same collection.
                    ViewModel.ServiceParts.CollectionChanged -= ServiceParts_CollectionChanged;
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
