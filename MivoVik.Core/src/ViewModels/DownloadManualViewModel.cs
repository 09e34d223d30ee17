/*
 * Specializes the base file-download view model only by setting its FileType to "Manual".
 */
using MvvmCross.Navigation;

namespace MivoVik.Core.ViewModels
{
    public class DownloadManualViewModel : BaseFileDownloadViewModel
    {
        public DownloadManualViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
        }

        public override string FileType { get => "Manual"; }
    }
}
