// Stands in for Xamarin.CommunityToolkit: the members the app calls (the UI parts come later).
namespace Xamarin.CommunityToolkit.UI.Views
{
    public enum LayoutState { None, Loading, Success, Empty, Custom }
}

namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        /// <summary>Nothing to set up here; callers use it to keep the toolkit referenced.</summary>
        public static void Init() { }
    }
}
