namespace MivoVik.Core.Data
{
    /// <summary>
    /// Stored as an int in preferences; drive readings are in bar.
    /// </summary>
    public enum PressureUnit
    {
        Bar = 0,
        PoundsPerSquareInch = 1
    }
}
