/*
 * Applies the pending battles carried by a GetPendingBattlesResponseEvent to the shared model in
 * KotrContext; a response marked as an error leaves the model untouched.
 */
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Context.Events.Battle;
using Belvevik.Kotr.Context;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Controller.Battle
{
    public class GetPendingBattlesResponseCommand : Command
    {
        public GetPendingBattlesResponseCommand(){ }

        public override void Execute(Event evt)
        {
            // The cast throws if an event of another type is passed.
            GetPendingBattlesResponseEvent getPendingBattlesResponseEvent = (GetPendingBattlesResponseEvent)evt;
            if(!getPendingBattlesResponseEvent.Error)
            {
                KotrContext.Instance.Model.UpdatePendingBattles(getPendingBattlesResponseEvent.PendingBattles);
            }
        }
    }
}
