/*
 * Tutorial page typed to TutorialViewModel through BaseContentPage; its constructor only builds
 * the controls from XAML.
 */
using MivoVik.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MivoVik.Forms.UI.Views
{
    public partial class TutorialView : BaseContentPage<TutorialViewModel>
    {
        public TutorialView()
        {
            InitializeComponent();
        }
    }
}
