namespace MivoVik.Core.Data
{
    /// <summary>
    /// Stored as an int in preferences; drive readings are in Centigrade.
    /// </summary>
    public enum TemperatureUnit
    {
        Centigrade = 0,
        Fahrenheit = 1
    }
}
