/*
 * Stage action that switches the HUD through the context's state manager when executed, and
 * reports the activate or deactivate HUD flag that matches On.
 */
using Belvevik.StateManager.API;

namespace Belvevik.StateManager.Client.Actions
{
	public class HudActiveUIAction: UIAction
	{
		public HudActiveUIAction(bool on)
		{
			On = on;
		}

        public override int GetStateId()
        {
            if (On)
            {
                return (int)UIStates.ACTIVATE_HUD;
            }
            return (int)UIStates.DEACTIVATE_HUD;
        }

		public override void Execute()
		{
			IUIStateManager uiStateManager = UIStateManagerContext.Instance.UIStateManager();
			uiStateManager.SetHudActive(On);
		}
	}
}
