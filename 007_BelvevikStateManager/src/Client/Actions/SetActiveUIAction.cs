/*
 * Stage action that activates or deactivates one GameObject through StateManagerUtils when
 * executed; GetStateId returns the plain activate or deactivate flag chosen by On.
 */
using UnityEngine;
using Belvevik.StateManager.Utils;
using Belvevik.StateManager.API;

namespace Belvevik.StateManager.Client.Actions
{
	public class SetActiveUIAction: UIAction
	{
		GameObject _go;
	
		public SetActiveUIAction(GameObject go, bool on)
		{
			_go = go;
			On = on;
		}

        public override int GetStateId()
        {
            if (On)
            {
                return (int)UIStates.ACTIVATE;
            }
            return (int)UIStates.DEACTIVATE;
        }

		public override void Execute()
		{			
 			StateManagerUtils.GameObjectSetActive(_go, On);
		}
	}
}
