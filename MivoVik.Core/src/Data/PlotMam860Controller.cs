namespace MivoVik.Core.Data
{
    /// <summary>
    /// Registered with the inverter types, but it does not implement IInverter, so the provider
    /// service passes over it.
    /// </summary>
    public class PlotMam860Controller
    {
    }
}
