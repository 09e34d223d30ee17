/*
 * Code-behind for a XAML-compiled page over BaseContentPage with PdfReaderViewModel as its type
 * argument; construction only loads the markup.
 */
using MivoVik.Core.ViewModels;
using Xamarin.Forms.Xaml;

namespace MivoVik.Forms.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PdfReaderView : BaseContentPage<PdfReaderViewModel>
    {
        public PdfReaderView()
        {
            InitializeComponent();
        }
    }
}
