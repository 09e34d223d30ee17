/*
 * Code-behind for a page typed to ErrorExplainViewModel; construction only builds the
 * XAML-declared layout.
 */
using MivoVik.Core.ViewModels;

namespace MivoVik.Forms.UI.Views
{
    public partial class ErrorExplainView : BaseContentPage<ErrorExplainViewModel>
    {
        public ErrorExplainView()
        {
            InitializeComponent();
        }
    }
}
