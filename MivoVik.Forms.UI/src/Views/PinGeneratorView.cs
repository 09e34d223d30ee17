/*
 * Shows the pin generator screen through the shared web browser page, registered as the view for
 * PinGeneratorViewModel.
 */
using MvvmCross.ViewModels;
using MivoVik.Core.ViewModels;

namespace MivoVik.Forms.UI.Views
{
    [MvxViewFor(typeof(PinGeneratorViewModel))]
    public partial class PinGeneratorView : WebBrowserView
    {
        public PinGeneratorView():base()
        {
            
        }
    }
}
