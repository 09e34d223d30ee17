/*
 * Same base file download screen, differing only by reporting the FileType "Video".
 */
using MvvmCross.Navigation;


namespace MivoVik.Core.ViewModels
{
    public class TutorialViewModel: BaseFileDownloadViewModel
    {
        public TutorialViewModel(IMvxNavigationService navigationService) : base(navigationService) { }
        public override string FileType => "Video";
    }
}
