/*
 * Tells the commander unlock UI that its network activity is complete after an unlock response
 * without error; the constructor registers the handler itself.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.View.Mediators;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.View.Shared.Mediators
{
    public class CommanderUnlockMediator : BaseMediator
    {
        private CommanderUnlock _ui;

        public CommanderUnlockMediator(CommanderUnlock ui)
        {
            _ui = ui;

            RegisterEvents();
        }

        public override void RegisterEvents()
        {
            base.RegisterEvents();

            AddContextHandler("unl_cmd_r", HandleUnlockCommanderResponse);
        }

        private void HandleUnlockCommanderResponse(Event evt)
        {
            UnlockCommanderResponseEvent rsp = (UnlockCommanderResponseEvent)evt;
            
            // On error the UI is not notified.
            if (rsp.Error)
                return;

            _ui.OnNetworkActivityComplete();
        }
    }
}
