/*
 * Code-behind for a compiled XAML page; the generic base type ties it to
 * CompressorRegistrationViewModel.
 */
using MivoVik.Core.ViewModels;
using Xamarin.Forms.Xaml;

namespace MivoVik.Forms.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompressorRegistrationView : BaseContentPage<CompressorRegistrationViewModel>
    {
	    public CompressorRegistrationView()
	    {
		    // Builds the XAML-declared controls, so it must run before any code uses them.
		    InitializeComponent();
        }
    }
}
