namespace Belvevik.Kotr.Events
{
    /// <summary>
    /// Static event raised when a screen asks for a commander's state to change (assigned to or
    /// removed from a defense), with the commander's id.
    /// </summary>
    public class Commander
    {
        public delegate void OnCommanderStateChangeRequested(int commanderId);

        private static OnCommanderStateChangeRequested _onCommanderStateChangeRequested;

        public static event OnCommanderStateChangeRequested OnCommanderStateChangeRequestedDelegate
        {
            add { _onCommanderStateChangeRequested += value; }
            remove { _onCommanderStateChangeRequested -= value; }
        }

        public static void TriggerOnCommanderStateChangeRequest(int commanderId)
        {
            if (_onCommanderStateChangeRequested != null)
            {
                _onCommanderStateChangeRequested(commanderId);
            }
        }
    }
}
