/*
 * Code-behind for a page whose base is typed to DownloadManualViewModel; its constructor only
 * loads the XAML layout.
 */
using MivoVik.Core.ViewModels;

namespace MivoVik.Forms.UI.Views
{
    public partial class DownloadManualView : BaseContentPage<DownloadManualViewModel>
    {
        public DownloadManualView()
        {
            InitializeComponent();
        }
    }
}
