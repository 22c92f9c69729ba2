/*
 * Handles the reply to a mark-battle-results request by logging success at debug level; the model
 * was already updated in MarkBattleResultsCommand, and an error response returns without logging.
 */
using Belvevik.Kotr.Context.Events.Battle;
using Belvevik.Kotr.Model;
using Belvevik.Lumberjack;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller.Battle
{
    public class MarkBattleResultsResponseCommand : Command
    {
        public MarkBattleResultsResponseCommand(){ }

        public override void Execute(Event evt)
        {
            MarkBattleResultsResponseEvent response = (MarkBattleResultsResponseEvent)evt;
            if(response.Error)
            {
                return;
            }
            Logger.LogCommand(LogLevel.DEBUG, "Success in Marking BattleReports!");
        }
    }
}
