/*
 * Declares handling a log request by serial ID, chatbot URL updates and device token registration.
 */
using System.Threading.Tasks;

namespace MivoVik.Core.Services
{
    public interface IPushyService
    {
        Task HandleLogRequest(string serialId);
        void UpdateChatbotUrl(string chatbotUrl);
        Task RegisterDeviceTokenWithSerialIds();
    }
}
