// Stands in for MvvmCross.Forms' Android platform part: the setup that registers the framework's and the platform's services and initializes the app, the activity that runs it, and the Android WebBrowser plugin.
using MvvmCross.Forms.Platforms.Android.Core;
using MvvmCross.Forms.Presenters;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Network.Reachability;
using MvvmCross.Plugin.WebBrowser;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace MvvmCross.Forms.Platforms.Android.Core
{
    public class MvxFormsAndroidSetup<TApplication, TFormsApplication>
        where TApplication : MvxApplication, new()
        where TFormsApplication : Application, new()
    {
        /// <summary>Registers the navigation service, the Forms presenter over the Forms application's assembly, and the plugins; the app's platform services are added by an override.</summary>
        protected virtual void InitializeFirstChance(IMvxIoCProvider iocProvider)
        {
            iocProvider.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService());
            iocProvider.RegisterSingleton<IMvxViewPresenter>(new MvxFormsPagePresenter(typeof(TFormsApplication).Assembly));
            iocProvider.RegisterSingleton<IMvxWebBrowserTask>(new MvvmCross.Plugin.WebBrowser.Platforms.Android.MvxWebBrowserTask());
            iocProvider.RegisterSingleton<IMvxReachability>(new MvxReachability());
        }

        /// <summary>A fresh container with the services, then the application's own initialization.</summary>
        internal void Initialize()
        {
            Mvx.IoCProvider = new MvxIoCProvider();
            InitializeFirstChance(Mvx.IoCProvider);
            new TApplication().Initialize();
        }
    }
}

namespace MvvmCross.Forms.Platforms.Android.Views
{
    public class MvxFormsAppCompatActivity<TSetup, TApplication, TFormsApplication> : FormsAppCompatActivity
        where TSetup : MvxFormsAndroidSetup<TApplication, TFormsApplication>, new()
        where TApplication : MvxApplication, new()
        where TFormsApplication : Application, new()
    {
        /// <summary>Sets the app up, loads the Forms application and starts the app start; its first screen shows when it is ready.</summary>
        protected override void OnCreate(global::Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            new TSetup().Initialize();
            global::Xamarin.Forms.Forms.Init(this, bundle);
            LoadApplication(new TFormsApplication());
            Mvx.IoCProvider.Resolve<IMvxAppStart>().Start();
        }
    }
}

namespace MvvmCross.Plugin.WebBrowser.Platforms.Android
{
    /// <summary>Opens the page in the browser app through a view intent.</summary>
    public class MvxWebBrowserTask : IMvxWebBrowserTask
    {
        public void ShowWebPage(string url) =>
            global::Android.App.Application.Context.StartActivity(new global::Android.Content.Intent(global::Android.Content.Intent.ActionView, global::Android.Net.Uri.Parse(url))
                .AddFlags(global::Android.Content.ActivityFlags.NewTask));
    }
}
