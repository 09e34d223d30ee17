/*
 * Screen model that receives a PDF path as its navigation parameter and exposes it as a bindable
 * property for the view.
 */
using MvvmCross.Navigation;


namespace MivoVik.Core.ViewModels
{
    public class PdfReaderViewModel : BaseViewModel<string>
    {
        private string pdfPath;

        public PdfReaderViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
        }

        public override void Prepare(string parameter)
        {
            // A null or empty parameter leaves PdfPath at its current value, which starts as null.
            if (!string.IsNullOrEmpty(parameter))
            {
                PdfPath = parameter;
            }
        }
        
        public string PdfPath
        {
            get => pdfPath;
            set => SetProperty(ref pdfPath, value);
        }
    }
}
