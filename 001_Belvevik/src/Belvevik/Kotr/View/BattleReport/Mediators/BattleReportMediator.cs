/*
 * Links BattleReportUI to the battle and kingdom info services. A report is fetched by id and
 * returned directly, while opponent info arrives later through a callback that passes it to the
 * UI.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Mediators;

namespace Belvevik.Kotr.View.BattleReport.Mediators
{
    public class BattleReportMediator : BaseMediator
    {
        #region Fields

        private BattleReportUI _ui;

        #endregion

        #region Constructors and Destructors

        public BattleReportMediator(BattleReportUI ui)
        {
            _ui = ui;
        }

        #endregion

        #region Public Methods

        public Belvevik.Kotr.Model.BattleReport GetReport(string battleId)
        {
            return BattleService.GetBattleReport(battleId);
        }

        public void GetOpponmentInfo(string oppId)
        {
            // The callback ignores the returned user id and only forwards the info, so the UI
            // update happens whenever the request completes.
            KingdomInfoService.Request(
                oppId,
                (userId, oppInfo) => { _ui.OnUpdateOpponmentInfo(oppInfo); },
                false
            );
        }

        #endregion
    }
}
