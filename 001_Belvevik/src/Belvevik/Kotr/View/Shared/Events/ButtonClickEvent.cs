using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.View.Shared.Events
{
    /// <summary>
    /// Base of the events a screen dispatches when one of its buttons is clicked; the type names
    /// the click.
    /// </summary>
    public class ButtonClickEvent : Event
    {
        public ButtonClickEvent(string type) : base(type)
        {
        }
    }
}
