/*
 * Code-behind for a page typed to FeedbackViewModel; construction only builds the XAML-declared
 * layout.
 */
using MivoVik.Core.ViewModels;

namespace MivoVik.Forms.UI.Views
{
    public partial class FeedbackView : BaseContentPage<FeedbackViewModel>
    {
        public FeedbackView()
        {
            InitializeComponent();
        }
    }
}
