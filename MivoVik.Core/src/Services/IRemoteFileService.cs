/*
 * Declares fetching the resource file list, with a forceReload flag on each call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MivoVik.Core.DataModel;

namespace MivoVik.Core.Services
{
    public interface IRemoteFileService
    {
        Task<List<ResourceFile>> RetriveAllFiles(bool forceReload);
    }
}
