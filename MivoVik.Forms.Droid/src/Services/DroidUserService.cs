using System.Threading.Tasks;
using MivoVik.Core.Services;

namespace MivoVik.Forms.Droid.Services
{
    public class DroidUserService : UserService
    {
        /// <summary>
        /// The app reads no accounts of the device, so no address is known.
        /// </summary>
        public override Task<string> ObtainUserEmail()
        {
            return Task.FromResult<string>(null);
        }
    }
}
