using Xamarin.Forms;

namespace MivoVik.Forms.UI.Effects
{
    /// <summary>
    /// Reports the touches on the view it is attached to; the platform effect registered as
    /// "MivoVik.TouchEffect" calls OnTouchAction. Capture keeps a touch with the view after it leaves it.
    /// </summary>
    public class TouchEffect : RoutingEffect
    {
        public TouchEffect() : base("MivoVik.TouchEffect")
        {
        }

        public event TouchActionEventHandler TouchAction;

        public bool Capture { get; set; }

        public void OnTouchAction(Element element, TouchActionEventArgs args) => TouchAction?.Invoke(element, args);
    }
}
