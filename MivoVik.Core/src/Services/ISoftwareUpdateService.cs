/*
 * Fetches update details; UpdateProduct then acts on the returned UpdateInfo.
 */
using System.Threading.Tasks;

namespace MivoVik.Core.Services
{
    public interface ISoftwareUpdateService
    {
        Task<UpdateInfo> GetUpdateInfoAsync();
        void UpdateProduct(UpdateInfo updateInfo);
    }
}
