// Stands in for Xamarin.CommunityToolkit (popups): shown popups are listed by PopupHost for the host to show and answer; Dismiss returns the result.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class PopupOpenedEventArgs : EventArgs { }

    [ContentProperty(nameof(Content))]
    public abstract class BasePopup : VisualElement
    {
        View content;

        public View Content
        {
            get => content;
            set
            {
                if (content != null)
                    content.Parent = null;
                content = value;
                if (content != null)
                {
                    content.Parent = this;
                    SetInheritedBindingContext(content, BindingContext);
                }
            }
        }

        public Size Size { get; set; }

        public LayoutOptions HorizontalOptions { get; set; } = LayoutOptions.Center;

        public LayoutOptions VerticalOptions { get; set; } = LayoutOptions.Center;

        /// <summary>Whether a tap outside (LightDismiss) closes the popup.</summary>
        public bool IsLightDismissEnabled { get; set; } = true;

        public event EventHandler<PopupOpenedEventArgs> Opened;

        /// <summary>A tap outside the popup: dismisses it with no result when IsLightDismissEnabled.</summary>
        public abstract void LightDismiss();

        internal void OnOpened() => Opened?.Invoke(this, new PopupOpenedEventArgs());

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (content != null)
                SetInheritedBindingContext(content, BindingContext);
        }
    }

    public class Popup<T> : BasePopup
    {
        readonly TaskCompletionSource<T> result = new TaskCompletionSource<T>();

        /// <summary>Completes (on the dismissing thread) with the value given to Dismiss.</summary>
        public Task<T> Result => result.Task;

        public void Dismiss(T result)
        {
            PopupHost.Remove(this);
            this.result.TrySetResult(result);
        }

        public override void LightDismiss()
        {
            if (IsLightDismissEnabled)
                Dismiss(default);
        }
    }

    public class Popup : Popup<object> { }

    /// <summary>Stands in for the screen: the popups shown and not yet dismissed, for the host (console, test) to show and operate.</summary>
    public static class PopupHost
    {
        static readonly List<BasePopup> shown = new List<BasePopup>();

        /// <summary>The open popups, the top one last.</summary>
        public static IReadOnlyList<BasePopup> Shown
        {
            get { lock (shown) return shown.ToArray(); }
        }

        /// <summary>Raised after a popup is shown or dismissed.</summary>
        public static event EventHandler<BasePopup> Changed;

        internal static void Show(BasePopup popup)
        {
            lock (shown)
                shown.Add(popup);
            popup.OnOpened();
            Changed?.Invoke(null, popup);
        }

        internal static void Remove(BasePopup popup)
        {
            lock (shown)
            {
                if (!shown.Remove(popup))
                    return;
            }
            Changed?.Invoke(null, popup);
        }
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class NavigationExtensions
    {
        public static void ShowPopup(this INavigation navigation, BasePopup popup) => PopupHost.Show(popup);

        /// <summary>Shows the popup and completes with the result it is dismissed with.</summary>
        public static Task<T> ShowPopupAsync<T>(this INavigation navigation, Popup<T> popup)
        {
            PopupHost.Show(popup);
            return popup.Result;
        }
    }
}
