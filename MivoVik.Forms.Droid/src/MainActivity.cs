using Android.App;
using MivoVik.Core;
using MivoVik.Forms.UI;
using MvvmCross.Forms.Platforms.Android.Views;

namespace MivoVik.Forms.Droid
{
    /// <summary>
    /// The launcher activity: its base sets the app up with Setup, loads FormsApp and shows the app start.
    /// </summary>
    [Activity(Label = "MivoVik", MainLauncher = true)]
    public class MainActivity : MvxFormsAppCompatActivity<Setup, App, FormsApp>
    {
    }
}
