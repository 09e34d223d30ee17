/*
 * Gives every view model shared plumbing: services resolved from the MvvmCross IoC container,
 * navigation captured at construction, and localized text lookup. Text comes through two binders:
 * a type-scoped one for strings specific to a view model and a global one for shared strings. On
 * UWP, both lookups instead use slash-separated keys in the global resources.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

using NLog;

using MivoVik.Core.DataModel;
using MivoVik.Core.Localizations;
using MivoVik.Core.Services;

using Xamarin.Essentials;

namespace MivoVik.Core.ViewModels
{
    /// <summary>
    /// Fixes the parameter type to object for view models that take no navigation parameter;
    /// Prepare ignores whatever is passed.
    /// </summary>
    public class BaseViewModel : BaseViewModel<object>
    {
        public BaseViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {

        }

        public override void Prepare(object parameter) { }
    }

    /// <summary>
    /// Derived view models pass their navigation parameter type as T and must implement Prepare for
    /// it.
    /// </summary>
    public abstract class BaseViewModel<T> : MvxViewModel<T>, IViewModelBase
    {
        private IMvxLanguageBinder textManager;
        private IMvxLanguageBinder globalTextManager;

        /// <summary>
        /// A new logger is requested from NLog on every read rather than stored.
        /// </summary>
        public ILogger Logger => LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Indexer lookup goes through GetUiText, so it is scoped to this view model's type.
        /// </summary>
        public string this[string key] => this.GetUiText(key);

        /// <summary>
        /// Text resource binder for current view model.
        /// </summary>
        public IMvxLanguageBinder TextManager => textManager ??= new MvxLanguageBinder("", GetType().Name);

        /// <summary>
        /// Global text resource binder.
        /// </summary>
        public IMvxLanguageBinder GlobalTextManager => globalTextManager ??= new MvxLanguageBinder(null, null);

        /// <summary>
        /// These service properties resolve from the IoC container on every read, so nothing is
        /// cached in the view model.
        /// </summary>
        public IAppPreferenceService AppPreference => Mvx.IoCProvider.Resolve<IAppPreferenceService>();

        public Acr.UserDialogs.IUserDialogs UserDialogs => Mvx.IoCProvider.Resolve<Acr.UserDialogs.IUserDialogs>();

        public ISoftwareUpdateService SoftwareUpdate => Mvx.IoCProvider.Resolve<ISoftwareUpdateService>();

        public ILocalDataService LocalData => Mvx.IoCProvider.Resolve<ILocalDataService>();

        public IMvxNavigationService NavigationService { get; private set; }

        /// <summary>
        /// A new command object is created on every read.
        /// </summary>
        public IMvxCommand CloseCommand => new MvxCommand(() =>
        {
            // Close is not awaited, so the command returns before navigation finishes.
            NavigationService.Close(this);
        });

        #region Language string constants

        /// <summary>
        /// Only the page title uses the type-scoped lookup, so each derived view model supplies its
        /// own title; the strings below are shared.
        /// </summary>
        public string StrPageTitle => GetUiText("StrPageTitle");

        // home tabs
        public string StrLoading => GetGlobalUiText(nameof(StrLoading));
        public string StrReload => GetGlobalUiText(nameof(StrReload));
        public string StrBack => GetGlobalUiText(nameof(StrBack));
        public string StrCancel => GetGlobalUiText(nameof(StrCancel));
        public string StrDone => GetGlobalUiText(nameof(StrDone));
        public string StrOk => GetGlobalUiText(nameof(StrOk));
        public string StrAlert => GetGlobalUiText(nameof(StrAlert));
        public string StrSelectSerial => GetGlobalUiText(nameof(StrSelectSerial));
        public string StrNoCompressor => GetGlobalUiText(nameof(StrNoCompressor));
        public string StrInvalidSerialNumber => GetGlobalUiText(nameof(StrInvalidSerialNumber));
        public string StrConnectAtLeastOnce => GetGlobalUiText(nameof(StrConnectAtLeastOnce));

        #endregion

        public BaseViewModel(IMvxNavigationService navigationService)
        {
            this.NavigationService = navigationService;
        }

        /// <summary>
        /// Because of CallerMemberName, a property that calls GetUiText() with no argument uses its
        /// own name as the key.
        /// </summary>
        protected string GetUiText([CallerMemberName] string name = "")
        {
            // On UWP the type-scoped key becomes "TypeName/Key" in the global resources, for
            // example "HomeViewModel/StrPageTitle".
            if (Xamarin.Essentials.DeviceInfo.Platform == DevicePlatform.UWP)
            {
                name = String.Join("/", new string[] { this.GetType().Name, name });
                return GetGlobalUiText(name);
            }
            // Off UWP, the key is looked up through TextManager, which is scoped to this view
            // model's type name.
            return TextManager.GetText(name);
        }

        protected string GetGlobalUiText([CallerMemberName] string name = "")
        {
            if (Xamarin.Essentials.DeviceInfo.Platform == DevicePlatform.UWP)
            {
                // UWP keys separate their parts with "/", so "A.B" becomes "A/B".
                name = name.Replace(".", "/");
            }
            // GlobalTextManager is built with null namespace and type, so keys here are not tied
            // to any view model.
            return GlobalTextManager.GetText(name);
        }
    }
}
