/*
 * Connects a DefensesScreen to the defense service: the screen's assignment and removal events
 * become service calls, and each defenses update from the service redraws the screen's commanders
 * and wall levels. The constructor wires the UI handlers, draws once, then subscribes to updates.
 * OnDestroy undoes both subscriptions.
 */
using System.Linq;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Api;

namespace Belvevik.Kotr.View.WorldMap.Mediators
{
    public class DefensesScreenMediator : BaseMediator
    {
        private DefensesScreen _ui;

        public DefensesScreenMediator(DefensesScreen ui)
        {
            _ui = ui;

                // The -= before += leaves at most one copy of this handler attached to the screen.
                _ui.OnAssignment -= AssignCommander;
            _ui.OnAssignment += AssignCommander;

                _ui.OnRemoval -= RemoveCommander;
            _ui.OnRemoval += RemoveCommander;

            // Draws the current state before the update callback is registered, so the screen is
            // filled even if no update ever arrives.
            RefreshDistictAssignments();
            RegisterEvents();
        }

        public override void RegisterEvents()
        {
            base.RegisterEvents();

            //Subscribe to events
            DefenseService.AddDefensesUpdateCallback(RefreshDistictAssignments);
        }

        public override void OnDestroy()
        {
            //Unsubscribe from events
            if (DefenseService != null)
                DefenseService.RemoveDefensesUpdateCallback(  RefreshDistictAssignments);

            base.OnDestroy();

                _ui.OnAssignment -= AssignCommander;
            _ui.OnRemoval -= RemoveCommander;
        }

        private void AssignCommander(int commanderId, string districtId)
        {
            DefenseService.AssignCommander(commanderId, districtId);
        }

        /// <summary>
        /// Only the commander id reaches the service, and districtId is ignored here.
        /// </summary>
        private void RemoveCommander(int commanderId, string districtId)
        {
            DefenseService.RemoveCommander(commanderId);
        }

        public void ManualRefresh()
        {
            RefreshDistictAssignments();
        }

        /// <summary>
        /// Commanders and wall levels are both redrawn on every call, whether it comes from the
        /// service callback or from ManualRefresh.
        /// </summary>
        private void RefreshDistictAssignments()
        {
            _ui.UpdateDefendingCommanders(DefenseService.GetDefendingCommanders());
            _ui.UpdateWallLevels(MilitaryService.GetWalls(), DefenseService.GetDistrictsDefenceStats());
        }
    }
}
