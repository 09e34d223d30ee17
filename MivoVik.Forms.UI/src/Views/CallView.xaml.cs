/*
 * Call page code-behind typed to CallViewModel; its constructor only loads the XAML.
 */
using MivoVik.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MivoVik.Forms.UI.Views
{
    public partial class CallView : BaseContentPage<CallViewModel>
    {
        public CallView()
        {
            InitializeComponent();
        }
    }
}
