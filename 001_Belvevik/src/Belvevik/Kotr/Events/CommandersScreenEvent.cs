namespace Belvevik.Kotr.Events
{
    /**
     * @class   CommandersScreenEvent
     * 
     * @brief   Asks the commanders screen to change its mode and tells its panels when it has.
     */
    public class CommandersScreenEvent
    {
        public delegate void OnScreenModeChanged(CommandersScreen.ScreenMode mode, params object[] args);

        public delegate void OnSetScreenMode(CommandersScreen.ScreenMode mode, bool recordHistory, params object[] args);

        private static OnScreenModeChanged _onScreenModeChanged;

        private static OnSetScreenMode _onSetScreenMode;

        /// <summary>
        /// Raised by the screen once its mode has changed; the panels listen to it.
        /// </summary>
        public static event OnScreenModeChanged OnScreenModeChangedDelegate
        {
            add
            {
                _onScreenModeChanged += value;
            }
            remove
            {
                _onScreenModeChanged -= value;
            }
        }

        /// <summary>
        /// Raised by TriggerSetScreenMode; the commanders screen listens to it.
        /// </summary>
        public static event OnSetScreenMode OnSetScreenModeDelegate
        {
            add
            {
                _onSetScreenMode += value;
            }
            remove
            {
                _onSetScreenMode -= value;
            }
        }

        public static void TriggerSetScreenMode(CommandersScreen.ScreenMode mode, bool recordHistory = false, params object[] args)
        {
            if (_onSetScreenMode != null)
            {
                _onSetScreenMode(mode, recordHistory, args);
            }
        }

        public static void TriggerOnScreenModeChanged(CommandersScreen.ScreenMode mode, params object[] args)
        {
            if (_onScreenModeChanged != null)
            {
                _onScreenModeChanged(mode, args);
            }
        }
    }
}
