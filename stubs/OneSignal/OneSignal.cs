// Stands in for OneSignalSDK.Xamarin: there is no push service on this machine, so both calls do nothing.
using System.Threading.Tasks;

namespace OneSignalSDK.Xamarin
{
    public class OneSignal
    {
        public static OneSignal Default { get; } = new OneSignal();

        public void Initialize(string appId) { }

        public Task SetExternalUserId(string externalId) => Task.CompletedTask;
    }
}
