// Stand-in for a Xamarin.Forms platform (Forms.Init and its services) with no screen: what Device, Application, XAML and navigation need.
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Headless
{
    public static class HeadlessPlatform
    {
        static readonly object gate = new object();

        public static bool IsInitialized { get; private set; }

        /// <summary>Sets Device.PlatformServices, Device.Info and the idiom, and registers the system resources; later calls do nothing.</summary>
        public static void Init()
        {
            lock (gate)
            {
                if (IsInitialized)
                    return;
                Device.PlatformServices = new HeadlessPlatformServices();
                Device.Info = new HeadlessDeviceInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(new HeadlessSystemResources());
                IsInitialized = true;
            }
        }
    }

    /// <summary>The main thread is whichever thread calls: actions run at once, inline.</summary>
    public class HeadlessPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => false;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => action();

        public Ticker CreateTicker() => new HeadlessTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        /// <summary>The sizes of a phone's default text styles, in device-independent units.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 18;
                case NamedSize.Large: return 22;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 14;
                case NamedSize.Body: return 16;
                default: return 14;
            }
        }

        /// <summary>There are no platform colours to name.</summary>
        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>Nothing is drawn, so a view asks for no room beyond its WidthRequest and HeightRequest.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

        /// <summary>Calls back on a pool thread after each interval until the callback returns false.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                if (!callback())
                    timer.Dispose();
                else
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
            });
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            throw new NotSupportedException("No images are loaded without a screen");

        public IIsolatedStorageFile GetUserStoreForApplication() =>
            throw new NotSupportedException("No image cache without a screen");

        public void OpenUriAction(Uri uri) => throw new NotSupportedException("No browser without a screen");

        public void QuitApplication() => throw new NotSupportedException("The host ends the app");
    }

    /// <summary>Drives Forms animations from a timer at about 60 frames a second.</summary>
    public class HeadlessTicker : Ticker
    {
        Timer timer;

        protected override void EnableTimer() =>
            timer = new Timer(_ => SendSignals(), null, TimeSpan.Zero, TimeSpan.FromMilliseconds(16));

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    /// <summary>A portrait phone screen of 1080 x 1920 pixels at 3 pixels a unit.</summary>
    public class HeadlessDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    /// <summary>There are no system styles to offer.</summary>
    public class HeadlessSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
