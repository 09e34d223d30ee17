namespace MivoVik.Core.Data
{
    /// <summary>
    /// Registered with the inverter types, but its register protocol is not part of this code, so
    /// it does not implement IInverter and the provider service passes over it.
    /// </summary>
    public class PlotMam860Controller
    {
    }
}
