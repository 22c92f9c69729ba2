/*
 * Click event tagged "MARK_BATTLE_REPORTS" that carries a list of ResultStatus values.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Context.Events.Battle;
using Belvevik.Kotr.View.Shared.Events;

namespace Belvevik.Kotr.View.BattleReport.Events
{
    public class MarkBattleReportsClickEvent : ButtonClickEvent
    {
        #region Fields

        private List<ResultStatus> _statusList;

        #endregion

        #region Constructors and Destructors

        public MarkBattleReportsClickEvent(List<ResultStatus> statusList) : base("MARK_BATTLE_REPORTS")
        {
            // Only the list reference is stored, so later changes the caller makes to the list are
            // seen through StatusList.
            _statusList = statusList;
        }

        #endregion

        #region Public Properties

        public List<ResultStatus> StatusList
        {
            get { return _statusList; }
        }

        #endregion
    }
}
