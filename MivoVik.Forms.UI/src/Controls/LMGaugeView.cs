/*
 * Declares a configurable gauge control for Xamarin.Forms as a set of bindable properties: a value
 * with its min/max range, major and minor tick settings, ring appearance, limit markers and the
 * fonts and colors of the value, range and unit texts. The class draws nothing and has no logic of
 * its own. Each static BindableProperty holds the name, type and default of one setting. The
 * matching CLR property only reads or writes that setting through GetValue and SetValue, so
 * bindings, styles and code all store values in the same place. Whatever renders the gauge reads
 * these values.
 */
using Xamarin.Forms;

namespace MivoVik.Forms.UI.Controls
{
    /// <summary>
    /// Subclassing View lets the gauge sit in any Forms layout. All state lives in the bindable
    /// property store inherited from BindableObject, not in instance fields, so the class has no
    /// constructor and no update methods.
    /// </summary>
    public class LMGaugeView : View
    {
        /// <summary>
        /// OneWay means a binding copies source values into the gauge, never the reverse. The name
        /// string "Value" is the name PropertyChanged reports, so it must be renamed together with
        /// the CLR property below. The default of 0 matches MinValue's default.
        /// </summary>
        public static BindableProperty ValueProperty = BindableProperty.Create(
            "Value",
            typeof(float),
            typeof(LMGaugeView),
            0f,
            BindingMode.OneWay);

        /// <summary>
        /// Nothing in this class checks that MinValue stays below MaxValue or that Value lies
        /// between them. Any float is accepted, including NaN, infinities and an inverted range.
        /// </summary>
        public static BindableProperty MinValueProperty = BindableProperty.Create(
            "MinValue",
            typeof(float),
            typeof(LMGaugeView),
            0f,
            BindingMode.OneWay);

        /// <summary>
        /// With the defaults, the range is 0 to 120: a span of 120 units that starts at the same
        /// point as Value's default.
        /// </summary>
        public static BindableProperty MaxValueProperty = BindableProperty.Create(
            "MaxValue",
            typeof(float),
            typeof(LMGaugeView),
            120f,
            BindingMode.OneWay);

        /// <summary>
        /// This default array is created once and shared by every gauge that never sets its own
        /// LimitValues. Changing one of its elements changes the limits of all those gauges at
        /// once, and no change notification is raised. Decimal is used here even though Value and
        /// the range bounds are float.
        /// </summary>
        public static BindableProperty LimitValuesProperty = BindableProperty.Create(
            "LimitValues",
            typeof(decimal[]),
            typeof(LMGaugeView),
            new decimal[] { 50 },
            BindingMode.OneWay);

        /// <summary>
        /// The (uint) cast is required: a bare 6 would box as int, and the (uint) unboxing in
        /// NumOfDivisions' getter throws InvalidCastException on a boxed int. Using uint also means
        /// a negative count cannot be stored.
        /// </summary>
        public static BindableProperty NumOfDivisionsProperty = BindableProperty.Create(
            "NumOfDivisions",
            typeof(uint),
            typeof(LMGaugeView),
            (uint)6,
            BindingMode.OneWay);

        /// <summary>
        /// The same cast rule as NumOfDivisionsProperty applies. Code that assigns this property
        /// from an int variable needs an explicit cast to uint.
        /// </summary>
        public static BindableProperty NumOfSubDivisionsProperty = BindableProperty.Create(
            "NumOfSubDivisions",
            typeof(uint),
            typeof(LMGaugeView),
            (uint)10,
            BindingMode.OneWay);

        /// <summary>
        /// Defaults for float properties are written with the f suffix so they box as float. A
        /// double literal such as 15.0 would not match typeof(float), and the float getter's
        /// unboxing would fail.
        /// </summary>
        public static BindableProperty RingThicknessProperty = BindableProperty.Create(
            "RingThickness",
            typeof(float),
            typeof(LMGaugeView),
            15f,
            BindingMode.OneWay);

        public static BindableProperty ShowRingBackgroundProperty = BindableProperty.Create(
            "ShowRingBackground",
            typeof(bool),
            typeof(LMGaugeView),
            true,
            BindingMode.OneWay);

        /// <summary>
        /// FromRgb with int arguments takes components on a 0 to 255 scale, so 229 becomes about
        /// 229/255 ≈ 0.898 for each channel: a light gray.
        /// </summary>
        public static BindableProperty RingBackgroundColorProperty = BindableProperty.Create(
            "RingBackgroundColor",
            typeof(Color),
            typeof(LMGaugeView),
            Color.FromRgb(229, 229, 229),
            BindingMode.OneWay);

        public static BindableProperty DivisionsRadiusProperty = BindableProperty.Create(
            "DivisionsRadius",
            typeof(float),
            typeof(LMGaugeView),
            1.25f,
            BindingMode.OneWay);

        /// <summary>
        /// FromRgba with double arguments takes components on a 0 to 1 scale, so this is medium
        /// gray at full opacity. Compare the 0 to 255 ints in RingBackgroundColorProperty.
        /// </summary>
        public static BindableProperty DivisionsColorProperty = BindableProperty.Create(
            "DivisionsColor",
            typeof(Color),
            typeof(LMGaugeView),
            Color.FromRgba(0.5, 0.5, 0.5, 1),
            BindingMode.OneWay);

        public static BindableProperty DivisionsPaddingProperty = BindableProperty.Create(
            "DivisionsPadding",
            typeof(float),
            typeof(LMGaugeView),
            12f,
            BindingMode.OneWay);

        public static BindableProperty SubDivisionsRadiusProperty = BindableProperty.Create(
            "SubDivisionsRadius",
            typeof(float),
            typeof(LMGaugeView),
            0.75f,
            BindingMode.OneWay);

        /// <summary>
        /// Same gray as DivisionsColorProperty but with alpha 0.5, so minor ticks default to
        /// half-transparent versions of the major tick color.
        /// </summary>
        public static BindableProperty SubDivisionsColorProperty = BindableProperty.Create(
            "SubDivisionsColor",
            typeof(Color),
            typeof(LMGaugeView),
            Color.FromRgba(0.5, 0.5, 0.5, 0.5),
            BindingMode.OneWay);

        /// <summary>
        /// Only this flag's default is set here. Hiding the dots leaves LimitValues and
        /// LimitDotColors unchanged.
        /// </summary>
        public static BindableProperty ShowLimitDotProperty = BindableProperty.Create(
            "ShowLimitDot",
            typeof(bool),
            typeof(LMGaugeView),
            true,
            BindingMode.OneWay);

        public static BindableProperty LimitDotRadiusProperty = BindableProperty.Create(
            "LimitDotRadius",
            typeof(float),
            typeof(LMGaugeView),
            2f,
            BindingMode.OneWay);

        /// <summary>
        /// Like the LimitValues default, this one-element array is shared by every gauge that keeps
        /// the default. The defaults pair one limit (50) with one color (red). Nothing here keeps
        /// the two array lengths equal when either array is replaced.
        /// </summary>
        public static BindableProperty LimitDotColorsProperty = BindableProperty.Create(
            "LimitDotColors",
            typeof(Color[]),
            typeof(LMGaugeView),
            new Color[] { Color.Red },
            BindingMode.OneWay);

        /// <summary>
        /// Font family values are plain strings, so null or any name can be stored. Whether the
        /// name matches an installed font is not checked here.
        /// </summary>
        public static BindableProperty ValueFontFamilyProperty = BindableProperty.Create(
            "ValueFontFamily",
            typeof(string),
            typeof(LMGaugeView),
            "HelveticaNeue-CondensedBold",
            BindingMode.OneWay);

        public static BindableProperty ValueFontSizeProperty = BindableProperty.Create(
            "ValueFontSize",
            typeof(float),
            typeof(LMGaugeView),
            24f,
            BindingMode.OneWay);

        public static BindableProperty ValueTextColorProperty = BindableProperty.Create(
            "ValueTextColor",
            typeof(Color),
            typeof(LMGaugeView),
            Color.Black,
            BindingMode.OneWay);

        public static BindableProperty ShowMinMaxValueProperty = BindableProperty.Create(
            "ShowMinMaxValue",
            typeof(bool),
            typeof(LMGaugeView),
            true,
            BindingMode.OneWay);

        public static BindableProperty MinMaxValueFontFamilyProperty = BindableProperty.Create(
            "MinMaxValueFontFamily",
            typeof(string),
            typeof(LMGaugeView),
            "HelveticaNeue",
            BindingMode.OneWay);

        public static BindableProperty MinMaxValueFontSizeProperty = BindableProperty.Create(
            "MinMaxValueFontSize",
            typeof(float),
            typeof(LMGaugeView),
            10f,
            BindingMode.OneWay);

        public static BindableProperty MinMaxValueTextColorProperty = BindableProperty.Create(
            "MinMaxValueTextColor",
            typeof(Color),
            typeof(LMGaugeView),
            Color.Gray,
            BindingMode.OneWay);

        /// <summary>
        /// The unit text below keeps its value while this flag is false. Only this flag says
        /// whether it is meant to be shown.
        /// </summary>
        public static BindableProperty ShowUnitOfMeasurementProperty = BindableProperty.Create(
            "ShowUnitOfMeasurement",
            typeof(bool),
            typeof(LMGaugeView),
            true,
            BindingMode.OneWay);

        /// <summary>
        /// Default unit text is the literal word "unit", so a gauge with ShowUnitOfMeasurement left
        /// true shows that word until a real unit is assigned.
        /// </summary>
        public static BindableProperty UnitOfMeasurementProperty = BindableProperty.Create(
            "UnitOfMeasurement",
            typeof(string),
            typeof(LMGaugeView),
            "unit",
            BindingMode.OneWay);

        public static BindableProperty UnitOfMeasurementFontFamilyProperty = BindableProperty.Create(
            "UnitOfMeasurementFontFamily",
            typeof(string),
            typeof(LMGaugeView),
            "HelveticaNeue-CondensedBold",
            BindingMode.OneWay);

        public static BindableProperty UnitOfMeasurementFontSizeProperty = BindableProperty.Create(
            "UnitOfMeasurementFontSize",
            typeof(float),
            typeof(LMGaugeView),
            10f,
            BindingMode.OneWay);

        public static BindableProperty UnitOfMeasurementTextColorProperty = BindableProperty.Create(
            "UnitOfMeasurementTextColor",
            typeof(Color),
            typeof(LMGaugeView),
            Color.Gray,
            BindingMode.OneWay);
        /// <summary>
        /// A plain on/off setting that defaults to false. It is stored like every other property
        /// and has no effect inside this class.
        /// </summary>
        public static BindableProperty DecimalFormatProperty = BindableProperty.Create(
            "DecimalFormat",
            typeof(bool),
            typeof(LMGaugeView),
            false,
            BindingMode.OneWay);

        /// <summary>
        /// Value of gauge
        /// </summary>
        public float Value
        {
            // GetValue returns object, so this line unboxes. It works only because the stored
            // value, including the default, is exactly a float.
            get { return (float)GetValue(ValueProperty); }
            // SetValue goes through the bindable property system, which raises PropertyChanging
            // and PropertyChanged when the new value differs from the old one. An explicit
            // SetValue here replaces any value that came from a style.
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Minimum value which can be shown on gauge
        /// </summary>
        public float MinValue
        {
            get { return (float)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        /// <summary>
        /// Maximum value which can be shown on gauge
        /// </summary>
        public float MaxValue
        {
            get { return (float)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        /// <summary>
        /// List of limit values to indicate low and high limit. Limit will be shown with dot
        /// </summary>
        public decimal[] LimitValues
        {
            get { return (decimal[])GetValue(LimitValuesProperty); }
            // Array comparison is by reference. Assigning the same array instance again, even
            // after editing its elements, is not seen as a change, so assign a new array to make
            // listeners update.
            set { SetValue(LimitValuesProperty, value); }
        }

        /// <summary>
        /// Total number of Divisions. Divisions are major indicator to indicate larger range
        /// </summary>
        public uint NumOfDivisions
        {
            // The (uint) unboxing here depends on the (uint)6 default and on callers always
            // storing a uint.
            get { return (uint)GetValue(NumOfDivisionsProperty); }
            set { SetValue(NumOfDivisionsProperty, value); }
        }

        /// <summary>
        /// Total number of SubDivisions. SubDivisions are small and minor indicator to indicate small range
        /// </summary>
        public uint NumOfSubDivisions
        {
            get { return (uint)GetValue(NumOfSubDivisionsProperty); }
            set { SetValue(NumOfSubDivisionsProperty, value); }
        }

        /// <summary>
        /// Thickness of Gauge ring
        /// </summary>
        public float RingThickness
        {
            get { return (float)GetValue(RingThicknessProperty); }
            set { SetValue(RingThicknessProperty, value); }
        }

        /// <summary>
        /// Show background of gauge ring
        /// </summary>
        public bool ShowRingBackground
        {
            get { return (bool)GetValue(ShowRingBackgroundProperty); }
            // A bool setting. Only the flag is kept; RingBackgroundColor keeps its value whether
            // or not the background is shown.
            set { SetValue(ShowRingBackgroundProperty, value); }
        }

        /// <summary>
        /// Background color of gauge's ring
        /// </summary>
        public Color RingBackgroundColor
        {
            get { return (Color)GetValue(RingBackgroundColorProperty); }
            set { SetValue(RingBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Radius of Divisions indicator. Divisions are larger indicator
        /// </summary>
        public float DivisionsRadius
        {
            get { return (float)GetValue(DivisionsRadiusProperty); }
            set { SetValue(DivisionsRadiusProperty, value); }
        }

        /// <summary>
        /// Color of Divisions indicator
        /// </summary>
        public Color DivisionsColor
        {
            get { return (Color)GetValue(DivisionsColorProperty); }
            set { SetValue(DivisionsColorProperty, value); }
        }

        /// <summary>
        /// Distance between Divisions indicator from ring's edge
        /// </summary>
        public float DivisionsPadding
        {
            // Only a float is stored. This class does not check its units or range, so a negative
            // or very large padding is kept as given.
            get { return (float)GetValue(DivisionsPaddingProperty); }
            set { SetValue(DivisionsPaddingProperty, value); }
        }

        /// <summary>
        /// Radius of SubDivisions indicator. SubDivison are small
        /// </summary>
        public float SubDivisionsRadius
        {
            get { return (float)GetValue(SubDivisionsRadiusProperty); }
            set { SetValue(SubDivisionsRadiusProperty, value); }
        }

        /// <summary>
        /// Color of SubDivisions indicator
        /// </summary>
        public Color SubDivisionsColor
        {
            get { return (Color)GetValue(SubDivisionsColorProperty); }
            set { SetValue(SubDivisionsColorProperty, value); }
        }

        /// <summary>
        /// Show limit dot on ring
        /// </summary>
        public bool ShowLimitDot
        {
            get { return (bool)GetValue(ShowLimitDotProperty); }
            set { SetValue(ShowLimitDotProperty, value); }
        }

        /// <summary>
        /// Radius of Limit dot indicator
        /// </summary>
        public float LimitDotRadius
        {
            get { return (float)GetValue(LimitDotRadiusProperty); }
            set { SetValue(LimitDotRadiusProperty, value); }
        }

        /// <summary>
        /// List of colors for dots in relation of limit values
        /// </summary>
        public Color[] LimitDotColors
        {
            // Returns the stored array itself, so callers that edit its elements change the shared
            // default or the caller's own array directly, without notification.
            get { return (Color[])GetValue(LimitDotColorsProperty); }
            set { SetValue(LimitDotColorsProperty, value); }
        }

        /// <summary>
        /// Font family of text to show value
        /// </summary>
        public string ValueFontFamily
        {
            get { return (string)GetValue(ValueFontFamilyProperty); }
            set { SetValue(ValueFontFamilyProperty, value); }
        }

        /// <summary>
        /// Font size of text to show value
        /// </summary>
        public float ValueFontSize
        {
            get { return (float)GetValue(ValueFontSizeProperty); }
            set { SetValue(ValueFontSizeProperty, value); }
        }

        /// <summary>
        /// Text color of text to show value
        /// </summary>
        public Color ValueTextColor
        {
            get { return (Color)GetValue(ValueTextColorProperty); }
            set { SetValue(ValueTextColorProperty, value); }
        }

        /// <summary>
        /// Show min max value text to indicate valid range
        /// </summary>
        public bool ShowMinMaxValue
        {
            get { return (bool)GetValue(ShowMinMaxValueProperty); }
            set { SetValue(ShowMinMaxValueProperty, value); }
        }

        /// <summary>
        /// Font family of text to show min max value
        /// </summary>
        public string MinMaxValueFontFamily
        {
            get { return (string)GetValue(MinMaxValueFontFamilyProperty); }
            set { SetValue(MinMaxValueFontFamilyProperty, value); }
        }

        /// <summary>
        /// Font size of text to show min max value
        /// </summary>
        public float MinMaxValueFontSize
        {
            get { return (float)GetValue(MinMaxValueFontSizeProperty); }
            set { SetValue(MinMaxValueFontSizeProperty, value); }
        }

        /// <summary>
        /// Text color of text to show min max value
        /// </summary>
        public Color MinMaxValueTextColor
        {
            get { return (Color)GetValue(MinMaxValueTextColorProperty); }
            set { SetValue(MinMaxValueTextColorProperty, value); }
        }

        /// <summary>
        /// Show unit of measurement with value
        /// </summary>
        public bool ShowUnitOfMeasurement
        {
            get { return (bool)GetValue(ShowUnitOfMeasurementProperty); }
            set { SetValue(ShowUnitOfMeasurementProperty, value); }
        }

        /// <summary>
        /// Text of unit of measurement to show with value
        /// </summary>
        public string UnitOfMeasurement
        {
            // May be null or empty, since any string is accepted.
            get { return (string)GetValue(UnitOfMeasurementProperty); }
            set { SetValue(UnitOfMeasurementProperty, value); }
        }

        /// <summary>
        /// Font family of unit of measurement text to show with value
        /// </summary>
        public string UnitOfMeasurementFontFamily
        {
            get { return (string)GetValue(UnitOfMeasurementFontFamilyProperty); }
            set { SetValue(UnitOfMeasurementFontFamilyProperty, value); }
        }

        /// <summary>
        /// Font size of unit of measurement text to show with value
        /// </summary>
        public float UnitOfMeasurementFontSize
        {
            get { return (float)GetValue(UnitOfMeasurementFontSizeProperty); }
            set { SetValue(UnitOfMeasurementFontSizeProperty, value); }
        }

        /// <summary>
        /// Text color of unit of measurement to show with value
        /// </summary>
        public Color UnitOfMeasurementTextColor
        {
            get { return (Color)GetValue(UnitOfMeasurementTextColorProperty); }
            set { SetValue(UnitOfMeasurementTextColorProperty, value); }
        }
        /// <summary>
        /// The only property without a summary comment. Like the others, it only forwards to
        /// DecimalFormatProperty.
        /// </summary>
        public bool DecimalFormat
        {
            get { return (bool)GetValue(DecimalFormatProperty); }
            set { SetValue(DecimalFormatProperty, value); }
        }
    }
}
