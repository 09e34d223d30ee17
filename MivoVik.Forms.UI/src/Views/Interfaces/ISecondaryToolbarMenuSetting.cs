/*
 * Read-only appearance settings for a secondary toolbar menu: colours, row height, shadow values
 * and table width, each exposed only through a getter.
 */
using Xamarin.Forms;

namespace MivoVik.Forms.UI.Views.Interfaces
{
    public interface ISecondaryToolbarMenuSetting
    {
        Color CellBackgroundColor { get; }

        Color CellTextColor { get; }

        Color MenuBackgroundColor { get; }

        float RowHeight { get; }

        Color ShadowColor { get; }

        float ShadowOpacity { get; }

        float ShadowRadius { get; }

        float ShadowOffsetDimension { get; }

        float TableWidth { get; }
    }
}
