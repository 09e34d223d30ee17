/*
 * Home page code-behind: tapping the cover frame collapses the floating button expander, and
 * clicking the chat bot item opens a popup whose address comes from app preferences.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MivoVik.Core.ViewModels;
using MvvmCross;
using MivoVik.Core.Services;
using MivoVik.Forms.UI.Controls;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.Extensions;

namespace MivoVik.Forms.UI.Views
{
    ///<inheritdoc/>
    public partial class HomeView : BaseContentPage<HomeViewModel>
    {
        ///<inheritdoc/>
        public HomeView()
        {
            InitializeComponent();
        }

        private void CoverFrame_Tapped(object sender, EventArgs e)
        {
            floatingButtonExpander.IsExpanded = false;
        }

        private void ChatBotItem_Clicked(object sender, EventArgs e)
        {
            // Resolved from the MvvmCross container on each click, not kept in a field.
            var preferenceService = Mvx.IoCProvider.Resolve<IAppPreferenceService>();
            // Fixed 300 by 500 popup; the ChatbotUrl setting supplies the address, with a built-in
            // fallback.
            var popup = new ChatBotView()
            {
                Url = preferenceService.GetConfig<string>("ChatbotUrl", "https://chatbot.example/m/assistant-0000"),
                Size = new Size(300, 500)
            };
            Navigation.ShowPopup(popup);
        }
    }
}
