// Stand-in for MvvmCross.Forms (presenters): finds a view model's page, pushes it onto the app's NavigationPage and pops it on close.
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Presenters.Attributes
{
    /// <summary>The page is pushed onto the modal stack rather than the navigation stack.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxModalPresentationAttribute : Attribute { }
}

namespace MvvmCross.Forms.Presenters
{
    /// <summary>
    /// Shows a view model with the page of its [MvxViewFor], else the page named like it (XxxViewModel: XxxView or XxxPage),
    /// taken from the given assemblies. The first page becomes the root of a NavigationPage set as Application.Current.MainPage.
    /// As a platform would, it sends the pages their appearing and disappearing, which MvxContentPage passes to the view model.
    /// </summary>
    public class MvxFormsPagePresenter : IMvxViewPresenter
    {
        readonly Type[] pageTypes;

        public MvxFormsPagePresenter(params Assembly[] viewAssemblies)
        {
            pageTypes = viewAssemblies.SelectMany(a => a.GetExportedTypes())
                .Where(t => typeof(Page).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters)
                .ToArray();
        }

        public Type FindPageType(Type viewModelType)
        {
            var name = viewModelType.Name.EndsWith("ViewModel", StringComparison.Ordinal) ? viewModelType.Name[..^9] : viewModelType.Name;
            return pageTypes.FirstOrDefault(t => t.GetCustomAttribute<MvxViewForAttribute>()?.ViewModel == viewModelType)
                ?? pageTypes.FirstOrDefault(t => t.GetCustomAttribute<MvxViewForAttribute>() == null && (t.Name == name + "View" || t.Name == name + "Page"))
                ?? throw new InvalidOperationException($"No page for {viewModelType.FullName}");
        }

        public async Task<bool> Show(IMvxViewModel viewModel)
        {
            var pageType = FindPageType(viewModel.GetType());
            var page = (Page)Mvx.IoCProvider.IoCConstruct(pageType);
            if (page is MvxContentPage mvxPage)
                mvxPage.ViewModel = viewModel;
            else
                page.BindingContext = viewModel;
            viewModel.ViewCreated();

            var application = Application.Current ?? throw new InvalidOperationException("No Forms application is running");
            Send(TopPage(application), false);
            if (!(application.MainPage is NavigationPage navigationPage))
                application.MainPage = new NavigationPage(page);
            else if (pageType.GetCustomAttribute<MvxModalPresentationAttribute>() != null)
                await navigationPage.Navigation.PushModalAsync(page);
            else
                await navigationPage.PushAsync(page);
            Send(page, true);
            return true;
        }

        /// <summary>Pops the view model's page (or removes it from under the top); false when it is not shown or is the root.</summary>
        public async Task<bool> Close(IMvxViewModel viewModel)
        {
            if (!(Application.Current?.MainPage is NavigationPage navigationPage))
                return false;
            var navigation = navigationPage.Navigation;
            var page = navigation.ModalStack.LastOrDefault(p => p.BindingContext == viewModel)
                ?? navigation.NavigationStack.Skip(1).LastOrDefault(p => p.BindingContext == viewModel);
            if (page == null)
                return false;
            var modal = navigation.ModalStack.Contains(page);
            if (page != TopPage(Application.Current))
            {
                if (modal)
                    return false;
                navigation.RemovePage(page);
            }
            else
            {
                Send(page, false);
                await (modal ? navigation.PopModalAsync() : navigationPage.PopAsync());
                Send(TopPage(Application.Current), true);
            }
            viewModel.ViewDestroy();
            return true;
        }

        static Page TopPage(Application application) =>
            application.MainPage is NavigationPage navigationPage
                ? navigationPage.Navigation.ModalStack.LastOrDefault() ?? navigationPage.CurrentPage
                : application.MainPage;

        static void Send(Page page, bool appearing)
        {
            if (page == null)
                return;
            if (appearing)
                ((IPageController)page).SendAppearing();
            else
                ((IPageController)page).SendDisappearing();
        }
    }
}
