/*
 * Shows the error view only for a positive count below int.MaxValue and collapses it for zero,
 * negatives or int.MaxValue.
 */
using MvvmCross.Plugin.Visibility;
using MvvmCross.UI;

namespace MivoVik.Droid.Converters
{
    public class ErrorViewVisibilityConverter : MvxBaseVisibilityValueConverter<int>
    {
        protected override MvxVisibility Convert(int value, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value <= 0 || value == int.MaxValue) return MvxVisibility.Collapsed;

            return MvxVisibility.Visible;
        }
    }
}
