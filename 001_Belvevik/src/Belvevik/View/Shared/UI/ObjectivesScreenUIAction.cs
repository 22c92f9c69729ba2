/*
 * Wraps the objectives-and-chat panel as a UI action with an On flag and a pair of state IDs.
 * Execute only acts once the tutorial is complete, and only to collapse the panel when the action
 * is Off.
 */
using Belvevik.StateManager.Client.Actions;
using Belvevik.StateManager.Client;
using Belvevik.Kotr.Services;

namespace Belvevik.View.Shared.UI
{
    public class ObjectivesScreenUIAction : UIAction
    {
         private ObjectivesAndChat _objectivesScreen;

        public ObjectivesScreenUIAction(UnityEngine.Component objectives, bool on)
        {
            // A direct cast: a wrong component type throws, and null is kept and skipped in
            // Execute.
            _objectivesScreen = (ObjectivesAndChat) objectives;
            On = on;
        }

        public override int GetStateId()
        {
            return On ? 1 : 2;
        }

        public override void Execute()
        {
            // Before the tutorial is complete this does nothing, whatever the value of On.
            if (ClientSingleton.Instance.TutorialManager.TutorialComplete && _objectivesScreen != null)
            {
                // An On action has no effect here; only Off collapses the panel.
                if (!On)
                {
                    _objectivesScreen.Collapse(true);
                }
            }
        }
    }
}
