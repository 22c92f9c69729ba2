/*
 * Fills two labels from a commander's level id: the localized number, and a rank name whose key
 * ends with the id, so id 3 reads commander_rank_3.
 */
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class CommanderLevelInfo : MonoBehaviour {
    [SerializeField] private UILabel _commanderRank;
    [SerializeField] private UILabel _commanderLevel;

    public void SetCommanderData(CommanderData commander)
    {
        _commanderLevel.text = L10NUtils.LocalizeNumber(commander.Level.Id);
        _commanderRank.text = L10NUtils.Localize("commander_rank_" + commander.Level.Id);
    }
}
