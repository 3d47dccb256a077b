using System;
using Xamarin.Forms;

namespace Infrastructure
{
    /// <summary>
    /// Reports the touches on a view (pressed, moved, released) to TouchAction; the platform
    /// effect exported as "Infrastructure.TouchEffect" raises them through OnTouchAction.
    /// </summary>
    public class TouchEffect : RoutingEffect
    {
        public event TouchActionEventHandler TouchAction;

        public bool Capture { set; get; }

        public TouchEffect() : base("Infrastructure.TouchEffect")
        {
        }

        public void OnTouchAction(Element element, TouchActionEventArgs args)
        {
            TouchAction?.Invoke(element, args);
        }
    }

    public class TouchActionEventArgs : EventArgs
    {
        public TouchActionEventArgs(long id, TouchActionType type, Point location)
        {
            Id = id;
            Type = type;
            Location = location;
        }

        public long Id { private set; get; }

        public TouchActionType Type { private set; get; }

        public Point Location { private set; get; }
    }
}
