/*
 * Shows a fraction as a percentage with two decimals and parses it back, using float.MinValue and
 * "?" as the unknown marker.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace MivoVik.Core.Converters
{
    public class PercentageConverter : MvxValueConverter<float, string>
    {
        protected override string Convert(float value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == float.MinValue)
            {
                return "?";
            }

            // "P2" multiplies by 100, so 0.1234 shows as about "12.34 %", with the symbol and
            // spacing taken from the current culture.
            return string.Format("{0:P2}", value);
        }

        protected override float ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == "?")
            {
                return -1;
            }

            // Removes the culture's percent sign, parses the number and divides by 100, so
            // "12.34%" gives 12.34 and then 0.1234.
            return float.Parse(value.Replace(culture.NumberFormat.PercentSymbol, string.Empty)) / 100;
        }
    }
}
