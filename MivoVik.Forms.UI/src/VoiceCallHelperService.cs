/*
 * Shows a popup over the current main page for preparing a call and waits until it closes.
 * Whatever result the popup closes with is returned as voice call parameters.
 */
using System.Threading.Tasks;
using MivoVik.Core.DataModel;
using MivoVik.Core.Services;
using MivoVik.Forms.UI.Controls;
using Xamarin.CommunityToolkit.Extensions;

namespace MivoVik.Forms.UI
{
    public class VoiceCallHelperService : IVoiceCallHelperService
    {
        public async Task<VoiceCallParameters> GetVoiceCallParameters()
        {
            // With light dismiss off, tapping outside cannot close the popup.
            var popup = new PrepareToCallPanel
            {
                Size = new Xamarin.Forms.Size(300, 400),
                IsLightDismissEnabled = false
            };

            // The as cast yields null when the popup closes without a VoiceCallParameters result.
            return await Xamarin.Forms.Application.Current.MainPage.Navigation.ShowPopupAsync(popup) as VoiceCallParameters;
        }
    }
}
