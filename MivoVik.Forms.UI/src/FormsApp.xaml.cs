/*
 * Builds the Xamarin.Forms application: it loads the compiled XAML, then registers the voice call
 * helper with MvvmCross.
 */
using MvvmCross;
using MivoVik.Forms.UI.Views;
using MivoVik.Core;
using MivoVik.Core.Services;
using MivoVik.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

namespace MivoVik.Forms.UI
{
    public partial class FormsApp: Application
    {
        public FormsApp()
        {
            InitializeComponent();
            
            // One shared instance; every resolve of IVoiceCallHelperService returns it.
            Mvx.IoCProvider.RegisterSingleton<IVoiceCallHelperService>(new VoiceCallHelperService());
        }
    }


}
