// Stands in for Xamarin.Essentials on this machine, which stands in for the phone (Platform is Android, since the app is an Android app; idiom Phone; type Virtual).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FeatureNotEnabledException : Exception { public FeatureNotEnabledException(string message) : base(message) { } }
    public class FeatureNotSupportedException : Exception { public FeatureNotSupportedException(string message) : base(message) { } }
    public class PermissionException : Exception { public PermissionException(string message) : base(message) { } }

    public readonly record struct DevicePlatform
    {
        readonly string name;
        DevicePlatform(string name) => this.name = name;
        public static DevicePlatform Android { get; } = new("Android");
        public static DevicePlatform iOS { get; } = new("iOS");
        public static DevicePlatform UWP { get; } = new("UWP");
        public static DevicePlatform Unknown { get; } = new("Unknown");
        public override string ToString() => name ?? "";
    }

    public enum DeviceIdiom { Unknown, Phone }
    public enum DeviceType { Unknown, Physical, Virtual }

    public static class DeviceInfo
    {
        public static string Name => Environment.MachineName;
        public static string Manufacturer => Read("/sys/class/dmi/id/sys_vendor") ?? "Unknown";
        public static string Model => Read("/sys/class/dmi/id/product_name") ?? Read("/proc/device-tree/model") ?? RuntimeInformation.OSArchitecture.ToString();
        public static string VersionString => Environment.OSVersion.Version.ToString();
        /// <summary>
        /// Platform, Idiom and DeviceType are fixed at Android, Phone and Virtual in this stub
        /// whatever machine it runs on, unlike Xamarin.Essentials, which reports the device the app
        /// really runs on; FilePickerFileType.ForPlatform also looks its types up under Android.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
        public static DeviceType DeviceType => DeviceType.Virtual;

        static string Read(string path)
        {
            try { var s = File.ReadAllText(path).Trim('\0', ' ', '\n'); return s.Length > 0 ? s : null; }
            catch (Exception) { return null; }
        }
    }

    public static class FileSystem
    {
        /// <summary>$MIVOVIK_HOME, else ~/.local/share/MivoVik.</summary>
        static string Home => Environment.GetEnvironmentVariable("MIVOVIK_HOME") is { Length: > 0 } h ? h
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "MivoVik");
        public static string AppDataDirectory => Directory.CreateDirectory(Path.Combine(Home, "files")).FullName;
        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(Home, "cache")).FullName;
    }

    /// <summary>Kept in preferences.json under FileSystem.AppDataDirectory.</summary>
    public static class Preferences
    {
        static readonly object gate = new object();
        static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

        static Dictionary<string, string> Load() =>
            File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

        public static string Get(string key, string defaultValue)
        {
            lock (gate) return Load().TryGetValue(key, out var v) ? v : defaultValue;
        }

        public static void Set(string key, string value)
        {
            lock (gate)
            {
                var all = Load();
                all[key] = value;
                File.WriteAllText(FilePath, JsonSerializer.Serialize(all));
            }
        }
    }

    public enum NetworkAccess { None, Local, Internet }

    public static class Connectivity
    {
        /// <summary>Internet when a working interface has a gateway, Local when one works without, else None.</summary>
        public static NetworkAccess NetworkAccess
        {
            get
            {
                var up = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback
                    && (n.OperationalStatus == OperationalStatus.Up || n.OperationalStatus == OperationalStatus.Unknown)).ToList();
                if (up.Any(n => n.GetIPProperties().GatewayAddresses.Count > 0)) return NetworkAccess.Internet;
                return up.Any(n => n.GetIPProperties().UnicastAddresses.Count > 0) ? NetworkAccess.Local : NetworkAccess.None;
            }
        }
    }

    public class Location
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public static class Geolocation
    {
        /// <summary>The stand-in phone has no location source, so location is never enabled.</summary>
        public static Task<Location> GetLocationAsync() =>
            Task.FromException<Location>(new FeatureNotEnabledException("Location services are not enabled on this device."));
    }

    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = Path.GetFullPath(fullPath);
            FileName = Path.GetFileName(FullPath);
        }

        public string FullPath { get; }
        public string FileName { get; }
        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public class FilePickerFileType
    {
        readonly IDictionary<DevicePlatform, IEnumerable<string>> types;
        public FilePickerFileType(IDictionary<DevicePlatform, IEnumerable<string>> fileTypes) => types = fileTypes;
        internal IEnumerable<string> ForPlatform => types.TryGetValue(DeviceInfo.Platform, out var t) ? t : null;
    }

    public class PickOptions
    {
        public string PickerTitle { get; set; }
        public FilePickerFileType FileTypes { get; set; }
    }

    public class MediaPickerOptions
    {
        public string Title { get; set; }
    }

    public static class FilePicker
    {
        /// <summary>
        /// Answers every pick (files and photos): gets what is asked and gives a path (several
        /// joined by Path.PathSeparator for a multiple pick), or null when the user cancels.
        /// Only existing files can be picked; a path to none is not picked.
        /// </summary>
        public static Func<string, Task<string>> Host { get; set; }

        internal static async Task<FileResult[]> Ask(string what, bool multiple)
        {
            // With no Host set, every pick gives null, the result Xamarin.Essentials gives for a
            // cancelled pick, and no picker is ever shown.
            var answer = Host == null ? null : await Host(what);
            var paths = answer == null ? new string[0] : multiple ? answer.Split(Path.PathSeparator) : new[] { answer };
            var picked = paths.Select(p => p.Trim()).Where(File.Exists).Select(p => new FileResult(p)).ToArray();
            return picked.Length > 0 ? picked : null;
        }

        static string Title(PickOptions options, string what)
        {
            var types = options?.FileTypes?.ForPlatform;
            return (options?.PickerTitle ?? what) + (types == null ? "" : " (" + string.Join(", ", types) + ")");
        }

        public static async Task<FileResult> PickAsync(PickOptions options = null) => (await Ask(Title(options, "Pick a file"), false))?[0];

        public static async Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options = null) => await Ask(Title(options, "Pick files"), true);
    }

    public static class MediaPicker
    {
        public static async Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => (await FilePicker.Ask(options?.Title ?? "Pick a photo", false))?[0];

        /// <summary>
        /// Taking a photo is answered through FilePicker.Host like any pick, so an existing file is
        /// returned and no camera is opened, unlike Xamarin.Essentials, which captures a new photo.
        /// </summary>
        public static async Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => (await FilePicker.Ask(options?.Title ?? "Take a photo", false))?[0];
    }
}
