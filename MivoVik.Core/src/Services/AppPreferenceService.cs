using System.IO;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace MivoVik.Core.Services
{
    /// <summary>
    /// Settings kept as JSON in the platform's preferences, so a missing key gives the default
    /// and lists and nulls round-trip; folders are under the app's data folder and exist once
    /// handed out.
    /// </summary>
    public class AppPreferenceService : IAppPreferenceService
    {
        public string AppVersion => typeof(AppPreferenceService).Assembly.GetName().Version.ToString(3);

        public string PlatformCode => Xamarin.Essentials.DeviceInfo.Platform.ToString();

        public string LogFolderPath => Folder(Path.Combine(FileSystem.AppDataDirectory, "logs"));

        public string CachePath => Folder(FileSystem.CacheDirectory);

        public string GetLocalDatabasePath(string dbFileName)
        {
            return Path.Combine(Folder(Path.Combine(FileSystem.AppDataDirectory, "databases")), dbFileName);
        }

        public T GetConfig<T>(string key, T defaultValue)
        {
            var json = Preferences.Get(key, null);
            return json == null ? defaultValue : JsonConvert.DeserializeObject<T>(json);
        }

        public void SetConfig<T>(string key, T value)
        {
            Preferences.Set(key, JsonConvert.SerializeObject(value));
        }

        private static string Folder(string path)
        {
            return Directory.CreateDirectory(path).FullName;
        }
    }
}
