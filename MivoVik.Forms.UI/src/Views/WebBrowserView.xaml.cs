/*
 * Hosts a WebView page whose title reads "Loading..." while a navigation starts and becomes the
 * page's JavaScript document.title after a successful load. The page's appearance, the back and
 * forward buttons and the panel button all make the navigation panel fully opaque and set a fade
 * time three seconds ahead. A toolbar item opens a popup showing the current address when the
 * source is a URL.
 */
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MivoVik.Core.ViewModels;
using NLog;

namespace MivoVik.Forms.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebBrowserView : BaseContentPage<WebBrowserViewModel>
    {
        /// <summary>
        /// Replaced by a new popup on each toolbar click that has a URL source.
        /// </summary>
        Popup webInfoPopup;
        private DateTime opacityFadeTime;

        public WebBrowserView()
        {
            InitializeComponent();

            // Appearing fires each time the page comes on screen, so the panel is made opaque
            // again on every return.
            Appearing += WebBrowserView_Appearing;
        }

        private void WebBrowserView_Appearing(object sender, EventArgs e)
        {
            UpdateNavigationPanelOpacity();
        }

        private async void OnWebViewNavigated(object sender, WebNavigatedEventArgs e)
        {
            // Failed, cancelled or timed-out loads keep the "Loading..." title set while
            // navigating.
            if (e.Result == WebNavigationResult.Success)
            {
                try
                {
                    // A blank result leaves the title unchanged, and any exception is logged
                    // rather than escaping this async void handler.
                    string result = await webView.EvaluateJavaScriptAsync("document.title");
                    if (!string.IsNullOrWhiteSpace(result))
                    {
                        Title = result;
                    }
                }
                catch (Exception ex)
                {
                    LogManager.GetCurrentClassLogger().Error(ex);
                }
            }
        }

        private void OnWebViewNavigating(object sender, WebNavigatingEventArgs e)
        {
            Title = "Loading...";
        }

        private void goBack_Clicked(object sender, EventArgs e)
        {
            webView.GoBack();

            UpdateNavigationPanelOpacity();
        }

        private void UpdateNavigationPanelOpacity()
        {
            navigationPanel.Opacity = 1;

            // For example, a call at 10:00:00 stores 10:00:03, and each later call pushes the
            // deadline forward again.
            opacityFadeTime = DateTime.Now + TimeSpan.FromSeconds(3);
        }

        private void goForward_Clicked(object sender, EventArgs e)
        {
            webView.GoForward();

            UpdateNavigationPanelOpacity();
        }

        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // Show info popup about the host page.
            if (webView.Source is UrlWebViewSource urlWebViewSource)
            {
                webInfoPopup = new Popup
                {
                    Content = new StackLayout
                    {
                        Children =
                        {
                            new Label
                            {
                                Text = "This page is loaded from:",
                                FontAttributes = FontAttributes.Bold
                            },
                            new Label
                            {
                                Text = urlWebViewSource.Url,
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Center,
                                Margin = new Thickness(4),
                                TextColor = Color.Black
                            }
                        },
                        Padding = 8
                    },
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Size = new Size(300, 200)
                };

                // The popup is shown through the application's main page navigation rather than
                // this page's.
                Application.Current.MainPage.Navigation.ShowPopup(webInfoPopup);
            }
        }

        private void navPanelButton_Clicked(object sender, EventArgs e)
        {
            // Tapping the panel restarts its three-second window without navigating.
            UpdateNavigationPanelOpacity();
        }
    }
}
