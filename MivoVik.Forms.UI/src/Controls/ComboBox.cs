/*
 * Keeps Text and an inner Entry in step, and shows ItemsSource in an inner ListView. Typing sets
 * Text and raises TextChanged, and selecting an item writes its ToString into Text; the
 * TextProperty callback then pushes Text back into the Entry.
 */
using System;
using System.Collections;
using Xamarin.Forms;

namespace MivoVik.Forms.UI.Controls
{
    /// <summary>
    /// A text box over a list of suggestions: the typed text is Text, and picking a suggestion
    /// puts it into Text.
    /// </summary>
    public class ComboBox : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable),
            typeof(ComboBox), null, propertyChanged: (b, o, n) => ((ComboBox)b).list.ItemsSource = (IEnumerable)n);

        /// <summary>
        /// Setting Text copies it into the Entry, whose TextChanged writes the same value back; a
        /// bindable property ignores an unchanged value, so the round trip stops, though
        /// TextChanged is still raised.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(ComboBox),
            null, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((ComboBox)b).entry.Text = (string)n);

        readonly Entry entry = new Entry();
        readonly ListView list = new ListView();

        public ComboBox()
        {
            entry.TextChanged += (s, e) =>
            {
                Text = e.NewTextValue;
                TextChanged?.Invoke(this, e);
            };
            list.ItemSelected += (s, e) =>
            {
                // A null selection is skipped; picking the item already selected raises no
                // ItemSelected, so it does not rewrite Text.
                if (e.SelectedItem != null)
                    Text = e.SelectedItem.ToString();
            };
            Children.Add(entry);
            Children.Add(list);
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }
}
