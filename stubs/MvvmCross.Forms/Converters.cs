// Stand-in for MvvmCross.Forms (converters): a Forms value converter that passes the values to an MvvmCross one.
using System;
using System.Globalization;
using MvvmCross.Converters;
using Xamarin.Forms;

namespace MvvmCross.Forms.Converters
{
    public class MvxNativeValueConverter<TConverter> : IValueConverter where TConverter : IMvxValueConverter, new()
    {
        readonly TConverter converter = new TConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            converter.Convert(value, targetType, parameter, culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            converter.ConvertBack(value, targetType, parameter, culture);
    }
}
