/*
 * Declares the settings store and the app's folder paths.
 */
namespace MivoVik.Core.Services
{
    /// <summary>
    /// Key/value settings and the app's folders.
    /// </summary>
    public interface IAppPreferenceService
    {
        /// <summary>
        /// In AppPreferenceService this is the assembly version cut to three parts, such as 1.2.3.
        /// </summary>
        string AppVersion { get; }
        string PlatformCode { get; }
        string LogFolderPath { get; }
        string CachePath { get; }
        /// <summary>
        /// Joins dbFileName to a databases folder under the app data folder, such as "x.db3"
        /// becoming &lt;AppData&gt;/databases/x.db3.
        /// </summary>
        string GetLocalDatabasePath(string dbFileName);
        T GetConfig<T>(string key, T defaultValue);
        void SetConfig<T>(string key, T value);
    }
}
