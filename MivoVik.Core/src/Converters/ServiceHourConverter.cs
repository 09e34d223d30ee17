/*
 * Shows remaining service hours with special text for unknown and overdue states. There is no
 * reverse conversion.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace MivoVik.Core.Converters
{
    public class ServiceHourConverter : MvxValueConverter<int, string>
    {
        private const string Symbol = " Hours";

        protected override string Convert(int value, Type targetType, object parameter, CultureInfo culture)
        {
            // int.MaxValue or anything below -10000 shows "?".
            if (value == int.MaxValue || value < -10000)
            {
                return "?";
            }

            // -1 lies above the -10000 cutoff, so it reaches this check and reads as overdue
            // instead of "-1 Hours".
            if(value == -1)
            {
                return "Service over due";
            }

            return string.Format("{0}{1}", value, Symbol);
        }
    }
}
