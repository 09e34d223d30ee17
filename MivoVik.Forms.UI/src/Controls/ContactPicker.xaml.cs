/*
 * Shows a popup listing contacts and returns the one the user picks, or null if the user closes it
 * with the button instead.
 */
using static MivoVik.Core.DataModel.GetOrAssignSerialResponse;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MivoVik.Forms.UI.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactPicker : Popup<Contact>
    {
        public static readonly BindableProperty ContactsProperty = BindableProperty.Create(nameof(Contacts), typeof(System.Collections.Generic.IEnumerable<Contact>), typeof(ContactPicker));

        public System.Collections.Generic.IEnumerable<Contact> Contacts
        {
            get { return (System.Collections.Generic.IEnumerable<Contact>)GetValue(ContactsProperty); }
            set { SetValue(ContactsProperty, value); }
        }

        public ContactPicker()
        {
            InitializeComponent();
            // Binding the popup to itself lets the XAML bind to the Contacts property directly.
            BindingContext = this;
        }
        private void CloseButton_Clicked(object sender, System.EventArgs e)
            => Dismiss(null);
        /// <summary>
        /// The `as` cast turns a cleared or non-Contact selection into null, the same result as
        /// pressing the close button.
        /// </summary>
        private void contactList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
            => Dismiss(contactList.SelectedItem as Contact);
    }
}
