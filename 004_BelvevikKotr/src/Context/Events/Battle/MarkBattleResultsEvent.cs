/*
 * Event MARK_BATTLE_REPORTS carrying a list of battle result statuses; the caller's list is kept,
 * not copied.
 */
using System.Collections.Generic;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Events.Battle {
    public partial class MarkBattleResultsEvent : Event {
        private List<ResultStatus> _statusList;

        public MarkBattleResultsEvent(List<ResultStatus> statusList) : base("MARK_BATTLE_REPORTS") {
            _statusList = statusList;
        }
    }
}
