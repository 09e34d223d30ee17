/*
 * Compiled XAML page for InverterizingViewModel that loads its markup, then gives its contacts and
 * serials lists their item templates.
 */
using MivoVik.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MivoVik.Forms.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InverterizingView : BaseContentPage<InverterizingViewModel>
    {
        public InverterizingView()
        {
            InitializeComponent();
            // The list fields exist only after InitializeComponent runs.
            contactsList.ItemTemplate = CreateContactTemplate();
            serialsList.ItemTemplate = CreateEquipmentTemplate();
        }
    }
}
