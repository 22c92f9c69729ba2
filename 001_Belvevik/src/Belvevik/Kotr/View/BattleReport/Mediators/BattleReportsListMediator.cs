/*
 * Feeds the reports list UI with scout and battle reports from their services; RegisterEvents runs
 * as soon as the mediator is built.
 */
using Belvevik.Kotr.View.Mediators;

namespace Belvevik.Kotr.View.BattleReport.Mediators
{
    public class BattleReportsListMediator : BaseMediator
    {
        #region Fields

        private ReportsList _ui;

        #endregion

        #region Constructors and Destructors

        public BattleReportsListMediator(ReportsList ui)
        {
            _ui = ui;
            RegisterEvents();
        }

        #endregion

        #region Public Methods

        public void UpdateReports()
        {
            // Each call refreshes both lists, scout reports first and then battle reports.
            _ui.UpdateScoutReports(ScoutingService.GetScoutReports());
            _ui.UpdateBattleReports(BattleService.GetBattleReports());
        }

        #endregion
    }
}
