using System;
using System.Globalization;
using Xamarin.Forms;

namespace MivoVik.Forms.UI.Converters
{
    /// <summary>
    /// Serial number to text and back: 0 (none entered) is an empty text, and a text that is not a
    /// number is 0.
    /// </summary>
    public class SerialNumberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is int serial && serial != 0 ? serial.ToString(culture) : "";

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            int.TryParse(value as string, NumberStyles.Integer, culture, out var serial) ? serial : 0;
    }
}
