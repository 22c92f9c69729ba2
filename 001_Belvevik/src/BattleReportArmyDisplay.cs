using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

/// <summary>
/// One side's army in a battle report: a line per commander (level, and for the player's own side
/// the experience gained and the share injured) and the troops that fought. A PvE camp has no
/// commanders, so only its troops show.
/// </summary>
public class BattleReportArmyDisplay : MonoBehaviour
{
	[SerializeField] private UILabel _commandersLabel;
	[SerializeField] private UILabel _troopsLabel;

	public void SetData(Dictionary<int, BattleCommander> commanders, List<UnitSlot> troops, bool isPlayer, bool isPve)
	{
		var lines = new List<string>();
		if (!isPve)
		{
			foreach (BattleCommander commander in commanders.Values)
			{
				string line = string.Format(L10NUtils.Localize("battle_report_commander_level"), commander.Level.LocalizeNumber());
				if (isPlayer)
				{
					line += string.Format(" +{0} xp, {1}%", commander.ExpGained.LocalizeNumber(), Mathf.RoundToInt(commander.PercentageInjured * 100f));
				}
				lines.Add(line);
			}
		}
		_commandersLabel.text = string.Join("\n", lines.ToArray());

		int troopCount = 0;
		foreach (UnitSlot slot in troops)
		{
			troopCount += slot.Count;
		}
		_troopsLabel.text = troopCount.LocalizeNumber();
	}
}
