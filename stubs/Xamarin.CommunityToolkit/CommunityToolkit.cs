// Stands in for Xamarin.CommunityToolkit: the members the app calls (popups are in Popups.cs).
using System.Collections;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Effects")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Converters")]

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// The toolkit's LayoutState also has Saving and Error; these five are all that exist here.
    /// </summary>
    public enum LayoutState { None, Loading, Success, Empty, Custom }

    /// <summary>What a layout shows in one state: CustomStateKey tells the Custom states apart.</summary>
    public class StateView : ContentView
    {
        public LayoutState StateKey { get; set; }

        public string CustomStateKey { get; set; }
    }

    /// <summary>
    /// Attached to a layout: while CurrentState has a StateView (for Custom, the one whose CustomStateKey is CurrentCustomStateKey),
    /// the layout shows only that StateView; otherwise it shows its own children.
    /// </summary>
    public static class StateLayout
    {
        public static readonly BindableProperty StateViewsProperty = BindableProperty.CreateAttached("StateViews", typeof(ObservableCollection<StateView>),
            typeof(StateLayout), null, defaultValueCreator: b =>
            {
                var views = new ObservableCollection<StateView>();
                views.CollectionChanged += (s, e) => Apply(b);
                return views;
            });

        public static readonly BindableProperty CurrentStateProperty = BindableProperty.CreateAttached("CurrentState", typeof(LayoutState),
            typeof(StateLayout), LayoutState.None, propertyChanged: (b, o, n) => Apply(b));

        public static readonly BindableProperty CurrentCustomStateKeyProperty = BindableProperty.CreateAttached("CurrentCustomStateKey", typeof(string),
            typeof(StateLayout), null, propertyChanged: (b, o, n) => Apply(b));

        static readonly BindableProperty OwnChildrenProperty = BindableProperty.CreateAttached("OwnChildren", typeof(View[]), typeof(StateLayout), null);

        public static ObservableCollection<StateView> GetStateViews(BindableObject b) => (ObservableCollection<StateView>)b.GetValue(StateViewsProperty);

        public static LayoutState GetCurrentState(BindableObject b) => (LayoutState)b.GetValue(CurrentStateProperty);

        public static void SetCurrentState(BindableObject b, LayoutState value) => b.SetValue(CurrentStateProperty, value);

        public static string GetCurrentCustomStateKey(BindableObject b) => (string)b.GetValue(CurrentCustomStateKeyProperty);

        public static void SetCurrentCustomStateKey(BindableObject b, string value) => b.SetValue(CurrentCustomStateKeyProperty, value);

        static void Apply(BindableObject b)
        {
            if (!(b is Layout<View> layout))
                return;
            var state = GetCurrentState(layout);
            var key = GetCurrentCustomStateKey(layout);
            var shown = state == LayoutState.None ? null : GetStateViews(layout)
                .FirstOrDefault(v => v.StateKey == state && (state != LayoutState.Custom || v.CustomStateKey == key));
            var own = (View[])layout.GetValue(OwnChildrenProperty);
            if (shown == null && own == null || shown != null && layout.Children.Count == 1 && layout.Children[0] == shown)
                return;
            if (own == null)
                layout.SetValue(OwnChildrenProperty, layout.Children.ToArray());
            else if (shown == null)
                layout.ClearValue(OwnChildrenProperty);
            // Children are swapped at once; the toolkit's StateLayout can also fade between
            // states.
            layout.Children.Clear();
            foreach (var view in shown != null ? new View[] { shown } : own)
                layout.Children.Add(view);
        }
    }

    /// <summary>A Header that toggles IsExpanded when tapped, above a Content that is visible only while expanded.</summary>
    [ContentProperty(nameof(Content))]
    public class Expander : StackLayout
    {
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander),
            false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((Expander)b).Arrange());

        readonly TapGestureRecognizer headerTap = new TapGestureRecognizer();
        View header;
        View content;

        public Expander()
        {
            Spacing = 0;
            headerTap.Tapped += (s, e) => IsExpanded = !IsExpanded;
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        /// <summary>
        /// Header and Content are plain properties here, not bindable ones as in the toolkit, so
        /// bindings and styles cannot set them.
        /// </summary>
        public View Header
        {
            get => header;
            set
            {
                header?.GestureRecognizers.Remove(headerTap);
                header = value;
                header?.GestureRecognizers.Add(headerTap);
                Arrange();
            }
        }

        public View Content
        {
            get => content;
            set
            {
                content = value;
                Arrange();
            }
        }

        void Arrange()
        {
            // Content shows or hides at once; the toolkit's Expander animates the change.
            if (content != null)
                content.IsVisible = IsExpanded;
            var wanted = new[] { header, content }.Where(v => v != null).ToArray();
            if (Children.SequenceEqual(wanted))
                return;
            Children.Clear();
            foreach (var view in wanted)
                Children.Add(view);
        }
    }
}

namespace Xamarin.CommunityToolkit.Effects
{
    /// <summary>Rounds a view's corners on a screen; here it only holds the value.</summary>
    public static class CornerRadiusEffect
    {
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.CreateAttached("CornerRadius", typeof(CornerRadius),
            typeof(CornerRadiusEffect), default(CornerRadius));

        public static CornerRadius GetCornerRadius(BindableObject b) => (CornerRadius)b.GetValue(CornerRadiusProperty);

        public static void SetCornerRadius(BindableObject b, CornerRadius value) => b.SetValue(CornerRadiusProperty, value);
    }

    /// <summary>Draws a shadow under a view on a screen; here it only holds the values.</summary>
    public static class ShadowEffect
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.CreateAttached("Color", typeof(Color), typeof(ShadowEffect), Color.Default);

        public static readonly BindableProperty RadiusProperty = BindableProperty.CreateAttached("Radius", typeof(double), typeof(ShadowEffect), -1.0);

        public static Color GetColor(BindableObject b) => (Color)b.GetValue(ColorProperty);

        public static void SetColor(BindableObject b, Color value) => b.SetValue(ColorProperty, value);

        public static double GetRadius(BindableObject b) => (double)b.GetValue(RadiusProperty);

        public static void SetRadius(BindableObject b, double value) => b.SetValue(RadiusProperty, value);
    }
}

namespace Xamarin.CommunityToolkit.Converters
{
    /// <summary>True for a list with at least one item; false for null or an empty list.</summary>
    public class ListIsNotNullOrEmptyConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture) =>
            value is IEnumerable items && items.GetEnumerator().MoveNext();

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture) =>
            throw new System.NotSupportedException();
    }
}

namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        /// <summary>Nothing to set up here; callers use it to keep the toolkit referenced.</summary>
        public static void Init() { }
    }
}
