namespace MivoVik.Forms.UI.Effects
{
    public delegate void TouchActionEventHandler(object sender, TouchActionEventArgs args);
    /// <summary>
    /// The stages of a touch that a handler of TouchActionEventHandler receives.
    /// </summary>
    public enum TouchActionType
    {
        Entered,
        Pressed,
        Moved,
        Released,
        Exited,
        Cancelled
    }
}
