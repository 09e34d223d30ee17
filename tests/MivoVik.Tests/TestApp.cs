using MivoVik.Core.Services;
using MvvmCross;
using MvvmCross.IoC;
using Xunit;

// the app's container is static, as on the phone
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MivoVik.Tests
{
    /// <summary>
    /// A fresh container with the services the core resolves on its own.
    /// </summary>
    public static class TestApp
    {
        public static void Fresh()
        {
            Mvx.IoCProvider = new MvxIoCProvider();
            Mvx.IoCProvider.RegisterSingleton<ICryptoService>(new CryptoService());
        }
    }
}
