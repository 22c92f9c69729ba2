using UnityEngine;

namespace Belvevik.Kotr.Events
{
    /**
     * @class   MilitaryScreenEvent
     * 
     * @brief   Has an event that triggers when the state of the military screen is changed.
     */
    class MilitaryScreenEvent
    {
       public delegate void OnViewModeChanged(MilitaryScreen.View viewMode);

       /// <summary>
       /// Static, so handlers stay registered until removed; a destroyed subscriber must
       /// unsubscribe itself.
       /// </summary>
       private static OnViewModeChanged _onViewModeChanged;

       /**
        * @fn   public static event OnViewModeChanged OnViewModeChangedDelegate
        * 
        * @brief   Triggers when the view mode of the military screen changes.
        *
        * @param   value   Value to set.
        */
       public static event OnViewModeChanged OnViewModeChangedDelegate
        {
            add
            {
                _onViewModeChanged += value;
            }
            remove
            {
                _onViewModeChanged -= value;
            }
        }

        public static void TriggerOnViewModeChanged(MilitaryScreen.View viewMode)
       {
          // Raising with no subscribers does nothing.
          if( _onViewModeChanged != null )
          {
             _onViewModeChanged( viewMode );
          }
       }
    }
}
