/*
 * Formats a float reading as a whole number for display, and shows "?" for values below -100000,
 * which are treated as unknown.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace MivoVik.Core.Converters
{
    public class FloatToIntConverter : MvxValueConverter<float, string>
    {
        protected override string Convert(float value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value < -100000)
            {
                return "?";
            }

            // The "0" custom format drops the decimals by rounding, so 12.6 shows as "13".
            // string.Format is given no provider here, so it uses the current culture.
            return string.Format("{0:0}", value);
        }
    }
}
