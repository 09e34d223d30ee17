using System;
using System.Globalization;
using Xamarin.Forms;

namespace MivoVik.Forms.UI.Converters
{
    /// <summary>
    /// The picked photo, or the photo icon while none is picked.
    /// </summary>
    public class PhotoPickerButtonImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value as ImageSource ?? ImageSource.FromFile("photo.png");

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }

    /// <summary>
    /// A picked photo fills the button; the icon shown before is kept small by a wide padding.
    /// </summary>
    public class PhotoPickerButtonPaddingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is ImageSource ? new Thickness(0) : new Thickness(48);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
