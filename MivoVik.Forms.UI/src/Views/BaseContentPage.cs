/*
 * Provides fixed styling values for a secondary toolbar menu by implementing
 * ISecondaryToolbarMenuSetting with constant getters, so every page derived from this class shares
 * the same menu colours, row height, shadow and width.
 */
using MvvmCross.Forms.Views;
using MvvmCross.ViewModels;
using MivoVik.Forms.UI.Views.Interfaces;
using Xamarin.Forms;

namespace MivoVik.Forms.UI.Views
{
    /// <summary>
    /// T must be an MvvmCross view model, which MvxContentPage binds to the page.
    /// </summary>
    public class BaseContentPage<T> : MvxContentPage<T>, ISecondaryToolbarMenuSetting where T : MvxViewModel
    {
        #region Public Properties

        public Color CellBackgroundColor
        {
            get { return Color.White; }
        }

        public Color CellTextColor
        {
            get { return Color.Black; }
        }

        public Color MenuBackgroundColor
        {
            get { return Color.White; }
        }

        public float RowHeight
        {
            get { return 50; }
        }

        public Color ShadowColor
        {
            get { return Color.Black; }
        }

        /// <summary>
        /// Opacity runs from 0 (invisible) to 1 (solid), so 0.3 gives a faint shadow.
        /// </summary>
        public float ShadowOpacity
        {
            get { return 0.3f; }
        }

        public float ShadowRadius
        {
            get { return 5; }
        }

        public float ShadowOffsetDimension
        {
            get { return 5; }
        }

        public float TableWidth
        {
            get { return 250; }
        }

        #endregion Public Properties
    }


}
