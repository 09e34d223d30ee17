/*
 * Shipments page typed to ShipmentsViewModel, with its layout declared in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MivoVik.Core.ViewModels;

namespace MivoVik.Forms.UI.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ShipmentsView : BaseContentPage<ShipmentsViewModel>
    {
		public ShipmentsView()
		{
			// Creates the controls described in XAML.
			InitializeComponent();
        }
	}
}
