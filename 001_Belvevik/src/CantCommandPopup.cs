/*
 * Explains why a commander cannot field a troop type. SetData finds the first commander level
 * whose restrictions list that type, then writes a coloured, localized sentence naming the
 * commander, the unit, that level's rank and its id.
 */
using System;
using System.Linq;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class CantCommandPopup : MonoBehaviour, IPopupWidget
{
    [SerializeField] private UILabel _text;

    public void SetData(params object[] args)
    {
        // args[1] is the troop type as an int and args[2] the CommanderData.
        int troopType = (int)args[1];
        CommanderData commanderData = (CommanderData)args[2];

        // A matching level is required: if none lists the troop type, commanderLevel stays null
        // and reading its Id throws.
        CommanderLevel commanderLevel = null;
        foreach (CommanderLevel level in commanderData.GetCommanderLevels())
        {
            if (level.TroopRestrictions.Contains(troopType))
            {
                commanderLevel = level;
                break;
            }
        }

        // Each argument closes the grey colour, prints its value in white and reopens grey, so the
        // text between placeholders stays grey.
        _text.text = string.Format(Utilities.COLOR_KOTR_Grey + L10NUtils.Localize("cant_field_troops"),
                                                                                Utilities.COLOR_End + Utilities.COLOR_White + L10NUtils.Localize("commander_name_CMD_" + commanderData.Id) + Utilities.COLOR_End + Utilities.COLOR_KOTR_Grey,
                                                                                Utilities.COLOR_End + Utilities.COLOR_White + L10NUtils.Localize("unit_TRINITY_UNIT_" + troopType).ToUpperDigit() + Utilities.COLOR_End + Utilities.COLOR_KOTR_Grey,
                                                                                Utilities.COLOR_End + Utilities.COLOR_White + '"' + L10NUtils.Localize("commander_rank_" + commanderLevel.Id).ToUpperDigit() + '"' + Utilities.COLOR_End + Utilities.COLOR_KOTR_Grey,
                                                                                Utilities.COLOR_End + Utilities.COLOR_White + string.Empty + commanderLevel.Id + Utilities.COLOR_End + Utilities.COLOR_KOTR_Grey);
    }

    public bool IsImageGrayScale() { return false; }

    public bool ShowCloseButton() { return true; }

    public string GetTexturePath() { return string.Empty; }

	public float GetBgHeight() { return 0f; }
}
