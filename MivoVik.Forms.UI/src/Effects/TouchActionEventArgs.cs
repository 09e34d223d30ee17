using System;
using Xamarin.Forms;

namespace MivoVik.Forms.UI.Effects
{
    /// <summary>
    /// One stage of one touch: Id tells simultaneous touches apart, Location is in the view's units.
    /// </summary>
    public class TouchActionEventArgs : EventArgs
    {
        public TouchActionEventArgs(long id, TouchActionType type, Point location, bool isInContact)
        {
            Id = id;
            Type = type;
            Location = location;
            IsInContact = isInContact;
        }

        public long Id { get; }

        public TouchActionType Type { get; }

        public Point Location { get; }

        public bool IsInContact { get; }
    }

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
