/*
 * General web page screen: the navigation parameter becomes StartUrl, and ExtraButtons holds
 * additional buttons for the view. Subclasses add their buttons in their constructors and may
 * build the URL before calling Prepare.
 */
using System.Collections.ObjectModel;

using MvvmCross.Navigation;

using MivoVik.Core.DataModel;

namespace MivoVik.Core.ViewModels
{
    public class WebBrowserViewModel : BaseViewModel<string>
    {
        public string StartUrl
        {
            get => startUrl;
            set => SetProperty(ref startUrl, value);
        }

        public ObservableCollection<ButtonModel> ExtraButtons
        {
            get => extraButtons;
            set => SetProperty(ref extraButtons, value);
        }

        public WebBrowserViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
            // Created in the base constructor, which runs before a subclass constructor, so
            // subclasses can add buttons immediately without a null check.
            ExtraButtons = new ObservableCollection<ButtonModel>();
        }

        public override void Prepare(string parameter)
        {
            StartUrl = parameter;
        }

        private string startUrl;
        private ObservableCollection<ButtonModel> extraButtons;


    }
}
