using System;
using System.Globalization;
using MvvmCross.Converters;
using MivoVik.Core.Data;

namespace MivoVik.Core.Converters
{
    /// <summary>
    /// Display text for a temperature unit, taken from ToStandardString.
    /// </summary>
    public class TemperatureUnitStringConverter : MvxValueConverter<TemperatureUnit, string>
    {
        protected override string Convert(TemperatureUnit value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.ToStandardString();
        }
    }
}
