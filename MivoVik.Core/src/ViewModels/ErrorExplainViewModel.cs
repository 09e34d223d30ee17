/*
 * Specializes the base file-download view model only by setting its FileType to "Error".
 */
using MvvmCross.Navigation;

namespace MivoVik.Core.ViewModels
{
    public class ErrorExplainViewModel : BaseFileDownloadViewModel
    {
        public ErrorExplainViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
        }

        public override string FileType { get => "Error"; }
    }
}
