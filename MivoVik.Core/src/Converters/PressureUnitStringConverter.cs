/*
 * Binds a pressure unit to its display text by returning the unit's ToStandardString result, one
 * way only.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;
using MivoVik.Core.Data;

namespace MivoVik.Core.Converters
{
    public class PressureUnitStringConverter : MvxValueConverter<PressureUnit, string>
    {
        protected override string Convert(PressureUnit value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.ToStandardString();
        }
    }
}
