namespace MivoVik.Core.ViewModels
{
    /// <summary>
    /// Marks the app's view models.
    /// </summary>
    public interface IViewModelBase
    {
    }
}
