/*
 * Code-behind for a compiled XAML page whose generic base page is typed by IntroViewModel.
 */
using MivoVik.Core.ViewModels;
using Xamarin.Forms.Xaml;

namespace MivoVik.Forms.UI.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class IntroView : BaseContentPage<IntroViewModel>
{
    public IntroView()
    {
        // Builds the controls declared in the page's XAML markup.
        InitializeComponent();
    }
}
