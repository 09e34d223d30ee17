/*
 * Shows an hour count with the " Hours" suffix, and parses that text back, with "?" standing for
 * an unknown value both ways.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace MivoVik.Core.Converters
{
    public class HourConverter : MvxValueConverter<int, string>
    {
        private const string Symbol = " Hours";

        protected override string Convert(int value, Type targetType, object parameter, CultureInfo culture)
        {
            // int.MaxValue and anything below -100000 count as unknown readings rather than real
            // hours.
            if(value == int.MaxValue || value < -100000)
            {
                return "?";
            }

            return string.Format("{0}{1}", value, Symbol);
        }

        protected override int ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value == "?")
            {
                // A "?" comes back as -1, not as the sentinel that produced it, so the round trip
                // is not exact for unknown values.
                return -1;
            }

            // Strips the suffix and parses what is left, so "12 Hours" gives 12.
            return int.Parse(value.Replace(Symbol, string.Empty));
        }
    }
}
