/*
 * Fills a commander panel from an IBattle with the attacker's localized name and level, the
 * current and total AP as text, and a progress bar.
 */
using UnityEngine;

using Belvevik.Kotr.Api;
using Belvevik.Shared.Utility.Locale;

namespace Belvevik.Kotr.View.Shared.Mil2
{
    public class IncomingCommanderInfoWidget : MonoBehaviour
    {
        /////////////////////////////////////////////////////
        // VARIABLES

        #region VARIABLES

        [SerializeField]
        private UILabel _commanderTitle;
        [SerializeField]
        private UILabel _commanderPointsLabel;
        [SerializeField]
        private SimpleProgressBar _pointsBar;

        #endregion

        /////////////////////////////////////////////////////
        // UI METHODS

        #region UI METHODS

        public void SetData(IBattle battle)
        {
            // The name key is built from the attacker commander id, so a name X at level 3 reads
            // "X (3)".
            _commanderTitle.text = string.Format("{0} ({1})", 
                L10NUtils.Localize(string.Format("commander_name_CMD_{0}", battle.GetAttackerCommanderId())),
                L10NUtils.LocalizeNumber(battle.GetAttackerCommanderLevel()));
            // Current over total, e.g. 40 and 100 give "40 / 100". The bar below takes its value
            // from the battle's percentage getter, not from these two numbers.
            _commanderPointsLabel.text = string.Format("{0} / {1}", 
                L10NUtils.LocalizeNumber(battle.GetCurrentAp()), L10NUtils.LocalizeNumber(battle.GetTotalAp()));
            _pointsBar.Progress = battle.GetAttackerApPercentage();
        }

        #endregion
    }
}
