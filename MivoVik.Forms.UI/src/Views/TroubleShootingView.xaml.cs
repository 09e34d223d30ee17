/*
 * Page code-behind typed to TroubleShootingViewModel through BaseContentPage; its constructor only
 * builds the XAML-declared layout.
 */
using MivoVik.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MivoVik.Forms.UI.Views
{
    public partial class TroubleShootingView : BaseContentPage<TroubleShootingViewModel>
    {
        public TroubleShootingView()
        {
            InitializeComponent();
        }
    }
}
