// Stand-in for MvvmCross (value converters and the Visibility plugin): typed converter bases.
using System;
using System.Globalization;
using MvvmCross.Converters;
using MvvmCross.UI;

namespace MvvmCross.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        /// <summary>
        /// A value that does not cast to TFrom throws here, whereas MvvmCross's converter base
        /// catches that failure and returns its unset binding value.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            Convert((TFrom)value, targetType, parameter, culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            ConvertBack((TTo)value, targetType, parameter, culture);

        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotImplementedException();

        protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotImplementedException();
    }
}

namespace MvvmCross.UI
{
    public enum MvxVisibility
    {
        Visible,
        Collapsed,
        Hidden
    }
}

namespace MvvmCross.Plugin.Visibility
{
    public abstract class MvxBaseVisibilityValueConverter<T> : MvxValueConverter<T, MvxVisibility>
    {
        protected abstract MvxVisibility Convert(T value, object parameter, CultureInfo culture);

        protected override MvxVisibility Convert(T value, Type targetType, object parameter, CultureInfo culture) =>
            Convert(value, parameter, culture);
    }
}
