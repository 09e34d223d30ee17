/*
 * Reuses the base file download screen, changing only the FileType value "TroubleShooting" that it
 * reports.
 */
using MvvmCross.Navigation;


namespace MivoVik.Core.ViewModels
{
    public class TroubleShootingViewModel: BaseFileDownloadViewModel
    {
        public TroubleShootingViewModel(IMvxNavigationService navigationService) : base(navigationService) { }
        public override string FileType => "TroubleShooting";
    }
}
