// Stand-in for MvvmCross (navigation): builds view models through IoC, prepares and initializes them, and hands them to the view presenter.
using System.Threading.Tasks;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Presenters
{
    /// <summary>Shows and closes the view of a view model; registered in IoC by the UI.</summary>
    public interface IMvxViewPresenter
    {
        Task<bool> Show(IMvxViewModel viewModel);
        Task<bool> Close(IMvxViewModel viewModel);
    }
}

namespace MvvmCross.Navigation
{
    public interface IMvxNavigationService
    {
        Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel;
        Task<bool> Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>;
        Task<bool> Close(IMvxViewModel viewModel);
    }

    public class MvxNavigationService : IMvxNavigationService
    {
        public Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel
        {
            var viewModel = (TViewModel)Mvx.IoCProvider.IoCConstruct(typeof(TViewModel));
            viewModel.Prepare();
            return Show(viewModel);
        }

        public Task<bool> Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>
        {
            var viewModel = (TViewModel)Mvx.IoCProvider.IoCConstruct(typeof(TViewModel));
            viewModel.Prepare();
            viewModel.Prepare(param);
            return Show(viewModel);
        }

        /// <summary>Without a presenter there is no view to close, so this succeeds.</summary>
        public Task<bool> Close(IMvxViewModel viewModel) => Presenter?.Close(viewModel) ?? Task.FromResult(true);

        private async Task<bool> Show(IMvxViewModel viewModel)
        {
            await viewModel.Initialize();
            var presenter = Presenter;
            return presenter == null || await presenter.Show(viewModel);
        }

        private static IMvxViewPresenter Presenter =>
            Mvx.IoCProvider.CanResolve<IMvxViewPresenter>() ? Mvx.IoCProvider.Resolve<IMvxViewPresenter>() : null;
    }
}
