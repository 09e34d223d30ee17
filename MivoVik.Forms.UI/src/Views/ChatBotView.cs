using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace MivoVik.Forms.UI.Views
{
    /// <summary>
    /// A popup showing the chatbot's page at Url.
    /// </summary>
    public class ChatBotView : Popup
    {
        readonly WebView webView = new WebView();

        public ChatBotView()
        {
            Content = webView;
        }

        public string Url
        {
            get => (webView.Source as UrlWebViewSource)?.Url;
            set => webView.Source = value;
        }
    }
}
