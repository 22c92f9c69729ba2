/*
 * Fills one row of the report list from a BattleReport, seen from the player's side. It first
 * hands the id, opponent, level, time and an unread flag to the base Setup. It then shows either
 * the PvE or the PvP group and sets the target flags and icon. Next it picks the attack or defence
 * labels and sums the XP gained by the player's commanders into the XP label. A report counts as
 * unread until a non-empty PlayerPrefs value exists under "BR_" plus its id.
 */
using Belvevik.Kotr.Context.Events.Battle;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;
using UnityEngine;

public class BattleReportListItem : ReportListItem
{
	#region Fields

	[SerializeField]
	private UILabel _outcome;

	[SerializeField]
	private AttackedDistrictsWidget _attackedDisticts;

	[SerializeField]
	private UISprite _defenceIcon;

	[SerializeField]
	private UISprite _commanderSprite;

	[SerializeField]
	private UISprite _pveSprite;

	[SerializeField]
	private UILabel _commanderLevel;

    [SerializeField]
    private GameObject _commanderLevelBG;

	[SerializeField]
	private UILabel _targetsDistrictsLabel;

	[SerializeField]
	private UILabel _xpLabel;
    
	[SerializeField]
	private GameObject _commanderGroup; 

    [SerializeField]
	private GameObject _pveGroup;

    [SerializeField]
    private GameObject _pvpGroup;

    [SerializeField]
    private GameObject _pvpTargetLevelBG;

    [SerializeField]
    private SimpleProgressBar _commanderInjury;

    private string _userID;

	#endregion

	#region Private Constants

	/// <summary>
	/// Compared with BattleType through string.Equals, which is ordinal and case-sensitive, so
	/// "pve" would be treated as PvP.
	/// </summary>
	private readonly string PVE_BATTLE = "PVE";

	#endregion

    public void SetData (BattleReport report)
	{
		ReportId = report.Id;
        bool isPveReport = report.BattleType.Equals (PVE_BATTLE);

		// GetString returns an empty string for a missing key, so a report with no stored entry is
		// shown as new.
		bool isNew = string.IsNullOrEmpty (PlayerPrefs.GetString ("BR_" + report.Id));

        // For PvP the opponent is the other side, so an attacker sees the defender's name and a
        // defender sees the attacker's. For PvE, both the name and the user id take the localized
        // PvE label.
        string name = !report.BattleType.Equals(PVE_BATTLE) ? (report.IsAttacker ? report.DefenderName : report.AttackerName) : L10NUtils.Localize("send_attack_pve_name");
		string userId = !report.BattleType.Equals(PVE_BATTLE) ? (report.IsAttacker ? report.DefenderId : report.AttackerId) : L10NUtils.Localize("send_attack_pve_name");
		// Chosen by IsAttacker alone, so PvE rows also take their level from DefenderLevel or
		// AttackerLevel.
		int level = report.IsAttacker ? report.DefenderLevel : report.AttackerLevel;
		Setup (ReportId, ReportType.BattleListItem, isPveReport, userId , name, level, report.BattleTime, isNew);
		
		// Shown only when the player was the defender.
		_defenceIcon.gameObject.SetActive (!report.IsAttacker);
        _pveGroup.SetActive(isPveReport);
        _pvpGroup.SetActive(!isPveReport);

        if (isPveReport) {
            // A level below 1, such as 0, hides the level background.
            if (level < 1) {
                _pvpTargetLevelBG.gameObject.SetActive(false);
            }
            else {
                _pvpTargetLevelBG.SetActive(true);
            }
            // PvE target flags come from the PVE_* ids, with silver in the first SetFlags slot.
            bool goldTarget = report.TargetedDistricts.Contains(Utilities.PVE_SILVER);
            bool timberTarget = report.TargetedDistricts.Contains(Utilities.PVE_TIMBER);
            bool stoneTarget = report.TargetedDistricts.Contains(Utilities.PVE_STONE);
            bool oreTarget = report.TargetedDistricts.Contains(Utilities.PVE_ORE);
            bool foodTarget = report.TargetedDistricts.Contains(Utilities.PVE_FOOD);
            _attackedDisticts.SetFlags (goldTarget, timberTarget, stoneTarget, oreTarget, foodTarget);
            // The first match in the order silver, timber, stone, ore, food picks the sprite, so
            // districts with both timber and ore show timber. With no match, the sprite is left as
            // it was.
            if (goldTarget) {
                Utilities.ChangeSprite(_pveSprite, "map_pve_silver");
            }
            else if (timberTarget) {
                Utilities.ChangeSprite(_pveSprite, "map_pve_timber");
            }
            else if (stoneTarget) {
                Utilities.ChangeSprite(_pveSprite, "map_pve_stone");
            }
            else if (oreTarget) {
                Utilities.ChangeSprite(_pveSprite, "map_pve_ore");
            }
            else if (foodTarget) {
                Utilities.ChangeSprite(_pveSprite, "map_pve_food");
            }

        }
        else {
			// In PvP the first SetFlags slot carries the keep-attacked flag instead of silver.
			bool keepTarget = report.KeepAttacked;
            bool timberTarget = report.TargetedDistricts.Contains(Utilities.DISTRICT_TIMBER_PRODUCTION);
            bool stoneTarget = report.TargetedDistricts.Contains(Utilities.DISTRICT_STONE_PRODUCTION);
            bool oreTarget = report.TargetedDistricts.Contains(Utilities.DISTRICT_ORE_PRODUCTION);
            bool foodTarget = report.TargetedDistricts.Contains(Utilities.DISTRICT_FOOD_PRODUCTION);
            _attackedDisticts.SetFlags (keepTarget, timberTarget, stoneTarget, oreTarget, foodTarget);
        }

        int totalXpGain = 0;

		if (report.IsAttacker) {

			_targetsDistrictsLabel.text = L10NUtils.Localize("battle_report_list_attack_targets");
			_commanderGroup.SetActive (true);
            // Each attacking commander overwrites the injury bar, thumbnail and level, so the last
            // key enumerated is what shows. XP is still summed over all of them.
            foreach (int key in report.AttackingCommanders.Keys) {
                BattleCommander battleCommander = report.AttackingCommanders[key];
                totalXpGain += battleCommander.ExpGained;
                _commanderInjury.Progress = battleCommander.PercentageInjured;
                // The thumbnail name is built from the commander key, so key 3 gives
                // "commander_65_thumb_3".
                Utilities.ChangeSprite (_commanderSprite, string.Format ("commander_65_thumb_{0}", key));
                // A level below 1 hides both the level label and its background.
                if (battleCommander.Level < 1) {
                    _commanderLevelBG.SetActive(false);
                    _commanderLevel.gameObject.SetActive(false);
                }
                else {
                    _commanderLevelBG.SetActive(true);
                    _commanderLevel.gameObject.SetActive(true);
                    _commanderLevel.text = L10NUtils.LocalizeNumber(battleCommander.Level);
                }

            }
            if (report.IsWinner) {
                _outcome.text = L10NUtils.Localize("battle_report_list_attack_win");
            }
            else {
                _outcome.text = L10NUtils.Localize("battle_report_list_attack_lose");
            }
        } else {
			_targetsDistrictsLabel.text = L10NUtils.Localize("battle_report_list_defense_districts");
            // Defenders only contribute XP here; no commander details are shown for defence.
            foreach (BattleCommander battleCommander in report.DefendingCommanders.Values) {
                totalXpGain += battleCommander.ExpGained;
            }
            _commanderGroup.SetActive (false);
            if (report.IsWinner) {
                _outcome.text = L10NUtils.Localize("battle_report_list_defense_win");
            }
            else {
                _outcome.text = L10NUtils.Localize("battle_report_list_defense_lose");
            }
        }

        // A total above zero uses the positive format, and zero or less uses the neutral one. Both
        // receive the localized number, so 120 XP fills the positive format with "120".
        if (totalXpGain > 0) {
            _xpLabel.text = string.Format(L10NUtils.Localize("battle_report_list_xp_positive"), L10NUtils.LocalizeNumber(totalXpGain));
        }
        else {
            _xpLabel.text = string.Format(L10NUtils.Localize("battle_report_list_xp_neutral"), L10NUtils.LocalizeNumber(totalXpGain));
        }        
    }
}
