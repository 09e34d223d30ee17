/*
 * Page backed by MotoInfoViewModel, with its layout defined in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace MivoVik.Forms.UI.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MotoInfoView : BaseContentPage<MivoVik.Core.ViewModels.MotoInfoViewModel>
    {
		public MotoInfoView ()
		{
			// Builds the controls declared in XAML.
			InitializeComponent ();
		}
	}
}
