/*
 * Fills a grid with every commander for the current platform mask and keeps each entry current.
 * The constructor registers events, subscribes a commander listener and then loads the whole list
 * once. After that, each listener callback re-sends only the commander that changed. OnDestroy
 * removes the listener, so the subscribe and unsubscribe calls stay paired. The activate and
 * deactivate handlers cast the response and check Error.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Mediators;
using Belvevik.RoboPuppy;
using System.Collections.Generic;

namespace Belvevik.Kotr.View.Shared.Mediators
{
    public class CommandersGridMediator : BaseMediator
    {
        private CommandersGrid _ui;

        public CommandersGridMediator(CommandersGrid ui)
        {
            _ui = ui;

            RegisterEvents();

            // This listener is removed in OnDestroy; both calls must name the same method for the
            // removal to match.
            CommanderService.RegisterCommanderListener(OnCommanderServerUpdate);

            SetGridData();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            CommanderService.UnRegisterCommanderListener(OnCommanderServerUpdate);
        }

        public override void RegisterEvents()
        {
            base.RegisterEvents();

            AddContextHandler("activate_cmd_r", HandleActivateCommanderResponse);
            AddContextHandler("deactivate_cmd_r", HandleDeactivateCommanderResponse);
        }

        private void HandleActivateCommanderResponse(Event evt)
        {
            ActivateCommanderResponseEvent rsp = (ActivateCommanderResponseEvent)evt;
            
            if (rsp.Error)
                return;
        }

        private void HandleDeactivateCommanderResponse(Event evt)
        {
            DeactivateCommanderResponseEvent rsp = (DeactivateCommanderResponseEvent)evt;
            
            if (rsp.Error)
                return;
        }

        private void SetGridData()
        {
            // The list comes filtered by the current platform mask, and each commander in it is
            // pushed to the grid one at a time.
            List<CommanderData> commanders = CommanderService.GetAllCommanders(Belvevik.Shared.Utility.Utilities.GetCurrentPlatformMask());

            for (int i = 0; i < commanders.Count; i++)
			{
				_ui.UpdateCommanderFromModel(commanders[i]);	
			}
        }

        private void OnCommanderServerUpdate(CommanderData commander)
        {
            _ui.UpdateCommanderFromModel(commander);
        }
    }
}
