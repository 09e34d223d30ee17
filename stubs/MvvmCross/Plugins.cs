// Stand-in for MvvmCross plugins WebBrowser and Network.Reachability: the interfaces and plain .NET implementations.
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace MvvmCross.Plugin.WebBrowser
{
    public interface IMvxWebBrowserTask
    {
        void ShowWebPage(string url);
    }

    /// <summary>Opens the page with the system's default handler.</summary>
    public class MvxWebBrowserTask : IMvxWebBrowserTask
    {
        public void ShowWebPage(string url) => Process.Start(new ProcessStartInfo(url) { UseShellExecute = true })?.Dispose();
    }
}

namespace MvvmCross.Plugin.Network.Reachability
{
    public interface IMvxReachability
    {
        bool IsHostReachable(string host);
    }

    /// <summary>A host counts as reachable when its name resolves to an address.</summary>
    public class MvxReachability : IMvxReachability
    {
        public bool IsHostReachable(string host)
        {
            try
            {
                return Dns.GetHostAddresses(host).Length > 0;
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
