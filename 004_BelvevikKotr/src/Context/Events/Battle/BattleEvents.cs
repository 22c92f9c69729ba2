/*
 * Carries the viewed state of battle results, keyed by result id, in an event that marks them.
 */
#region

using System.Collections.Generic;
using Belvevik.RoboPuppy;

#endregion

namespace Belvevik.Kotr.Context.Events.Battle {
    public struct ResultStatus
    {
        public string _id;
        public bool _viewed;
    }

    public partial class MarkBattleResultsEvent : Event {
        /// <summary>
        /// Returns the list object itself, so handlers share it. Because ResultStatus is a struct,
        /// an element must be copied, changed and stored back.
        /// </summary>
        public List<ResultStatus> StatusList
        {
            get { return _statusList; }
        }
    }
}
