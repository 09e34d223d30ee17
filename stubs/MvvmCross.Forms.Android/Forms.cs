// Stands in for Xamarin.Forms.Platform.Android: Forms.Init, which here sets up the headless platform, and the activity that loads a Forms application.
using Xamarin.Forms.Headless;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle) => HeadlessPlatform.Init();
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        /// <summary>Makes the application the running one and starts it.</summary>
        protected void LoadApplication(Application application)
        {
            Application.Current = application;
            application.SendStart();
        }
    }
}
