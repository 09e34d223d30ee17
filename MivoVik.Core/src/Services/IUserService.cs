/*
 * Declares sending feedback to email addresses with optional extra files, where source defaults to
 * "APP", and getting the user's email, which may be null.
 */
using System.Threading.Tasks;
using MivoVik.Core.DataModel;

namespace MivoVik.Core.Services
{
    public interface IUserService
    {
        Task SubmitFeedback(string emails, string subject, string content, string source = "APP", AttachmentEntry[] extraFiles = null);
        Task<string> ObtainUserEmail();
    }
}
