/*
 * Declares getting the parameters needed to place a voice call.
 */
using System.Threading.Tasks;
using MivoVik.Core.DataModel;

namespace MivoVik.Core.Services
{
    public interface IVoiceCallHelperService
    {
        Task<VoiceCallParameters> GetVoiceCallParameters();
    }
}
