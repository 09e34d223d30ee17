/*
 * Settings page typed to SettingsViewModel, with its layout declared in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MivoVik.Core.ViewModels;

namespace MivoVik.Forms.UI.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SettingsView : BaseContentPage<SettingsViewModel>
    {
		public SettingsView()
		{
            // Loads the controls declared in XAML.
            InitializeComponent();
        }
    }
}
