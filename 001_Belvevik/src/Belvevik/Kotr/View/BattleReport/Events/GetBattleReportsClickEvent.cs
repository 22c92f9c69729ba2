/*
 * Click event tagged "BATTLE_REPORTS_CLICKED" that carries a start and an end index.
 */
using Belvevik.Kotr.View.Shared.Events;

namespace Belvevik.Kotr.View.BattleReport.Events
{
    public class GetBattleReportsClickEvent : ButtonClickEvent
    {
        #region Constructors and Destructors

        public GetBattleReportsClickEvent(int startIndex, int endIndex) : base("BATTLE_REPORTS_CLICKED")
        {
            StartIndex = startIndex;
            EndIndex = endIndex;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The setters are protected, so after construction only this class or a subclass can
        /// change the indices.
        /// </summary>
        public int StartIndex { get; protected set; }

        public int EndIndex { get; protected set; }

        #endregion
    }
}
