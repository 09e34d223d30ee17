/*
 * Declares a server reachability check and a POST whose response comes back as T.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivoVik.Core.Services
{
    public interface IProxyService
    {
        Task<bool> CheckServerAvailable();
        Task<T> PostAsync<T>(string url, object body = null, Dictionary<string, string> headers = null);
    }
}
