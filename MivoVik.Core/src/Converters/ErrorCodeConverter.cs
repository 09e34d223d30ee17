/*
 * Turns an integer error code into display text for binding. Zero reads "No Error", int.MaxValue
 * marks an unknown reading and shows "?", and any other value shows as "Error N", so 12 becomes
 * "Error 12".
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace MivoVik.Core.Converters
{
    public class ErrorCodeConverter : MvxValueConverter<int, string>
    {
        protected override string Convert(int value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == 0)
            {
                return "No Error";
            }

            if (value == int.MaxValue)
            {
                return "?";
            }
            return $"Error {value}";
        }

        /// <summary>
        /// No reverse mapping is done here; the string goes to the base converter as it is.
        /// </summary>
        protected override int ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            return base.ConvertBack(value, targetType, parameter, culture);
        }
    }
}
