/*
 * Shows what a commander gained on reaching its current level: the level number and rank, the
 * army-point and slot gains over the previous level, and a row of buttons for troops that level
 * newly allows. SetData reads the CommanderData from args[1] and compares its level with the one
 * before it in GetCommanderLevels(). It then builds a holder for each new troop under
 * _unlockHolder and lays the holders out in one centred UIGrid row. The view button, wired in
 * Start, opens the commanders screen on the commander whose id SetData stored.
 */
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using System.Collections.Generic;
using UnityEngine;

public class CommanderLevelPopup : MonoBehaviour, IPopupWidget
{
    [SerializeField]
    private UILabel _commanderRank;
    [SerializeField]
    private UILabel _commanderName;
    [SerializeField]
    private UILabel _commanderLevel;
    [SerializeField]
    private GameObject _unlockHolder;
    [SerializeField]
    private UILabel _armyPoints;
    [SerializeField]
    private UILabel _slots;
    [SerializeField]
    private UILabel _text;
    [SerializeField]
    private UIEventListener _viewCommanderEL;

    private string _imagePath;
    private int _commanderId;

    private string GetUnitName(int id)
    {
        return Belvevik.Shared.Utility.Locale.L10NUtils.Localize("unit_TRINITY_UNIT_short_" + id);
    }

    private void Start()
    {
        // Hides the popup's container, then opens CommandersScreen in ARMY_MANAGEMENT mode focused
        // on _commanderId. The id is read at click time, so it reflects the latest SetData.
        _viewCommanderEL.onClick += (g) =>
        {
            ClientSingleton.Instance.UIStateManager.HideUI(transform.parent.gameObject);
            CommanderScreenArgs args = new CommanderScreenArgs { commanderIdToShow = _commanderId, mode = CommandersScreen.ScreenMode.ARMY_MANAGEMENT };
            GameObject commanderScreen = ClientSingleton.Instance.UIStateManager.InstantiateUI("CommandersScreen", args);
            ClientSingleton.Instance.UIStateManager.ShowUI(commanderScreen);
        };
    }

    public void SetData(params object[] args)
    {
        CommanderData commanderData = (CommanderData)args[1];

        _imagePath = "commanderImages/commander_fullsize_" + commanderData.Id;
        _commanderId = commanderData.Id;
        _commanderLevel.text = Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(commanderData.Level.Id);
        _commanderRank.text = Belvevik.Shared.Utility.Locale.L10NUtils.Localize("commander_rank_" + commanderData.Level.Id);
        _commanderName.text = Belvevik.Shared.Utility.Locale.L10NUtils.Localize("commander_name_CMD_" + commanderData.Id);
        // The level-up text receives the level number and the localized rank name as its two
        // format arguments.
        _text.text = string.Format(Belvevik.Shared.Utility.Locale.L10NUtils.Localize("commander_level_up_text"), commanderData.Level.Id, Belvevik.Shared.Utility.Locale.L10NUtils.Localize("commander_rank_" + commanderData.Level.Id));
        _armyPoints.text = string.Format(Belvevik.Shared.Utility.Locale.L10NUtils.Localize("commander_level_up_points"), commanderData.Level.ArmyPoints);
        _slots.text = string.Format(Belvevik.Shared.Utility.Locale.L10NUtils.Localize("commander_level_up_slots"), commanderData.Level.Slots);

        List<int> troopIds = new List<int>();
        //Get Previous level
        CommanderLevel newLevel = commanderData.Level;
        // The previous level is the entry just before the current one in GetCommanderLevels(), so
        // the current level must not be the first entry.
        CommanderLevel prevLevel = commanderData.GetCommanderLevels()[commanderData.GetCommanderLevels().IndexOf(commanderData.Level) - 1];

        // These replace the texts set a few lines up, showing gains rather than totals; for
        // example, 40 army points now against 25 before shows 15.
        _armyPoints.text = string.Format(Belvevik.Shared.Utility.Locale.L10NUtils.Localize("commander_level_up_points"), newLevel.ArmyPoints - prevLevel.ArmyPoints);
        _slots.text = string.Format(Belvevik.Shared.Utility.Locale.L10NUtils.Localize("commander_level_up_slots"), newLevel.Slots - prevLevel.Slots);

        // Gets the unlocked troops.
        foreach (int troopId in newLevel.TroopRestrictions)
        {
            // Troops in the new level's restriction list that are absent from the previous one
            // count as newly unlocked; for example, previous {1, 2} and new {1, 2, 5} give [5].
            if (!prevLevel.TroopRestrictions.Contains(troopId))
                troopIds.Add(troopId);
        }

        foreach (int troopId in troopIds)
        {
            // Each troop gets an empty holder carrying the SmallTroopStatusButton prefab, cleared
            // of text, overlay and progress, plus a name label below it.
            GameObject holder = CreateEmptyGameObject(_unlockHolder);
            StatusButton statusButton = Belvevik.Shared.Utility.Utilities.InstantiatePrefab("SmallTroopStatusButton", holder, true).GetComponent<StatusButton>();
            CommanderTroopButton commanderButton = statusButton.gameObject.GetComponent<CommanderTroopButton>();
            commanderButton.TroopState = CommanderTroopButton.State.TROOP_BUTTON;
            statusButton.SetBottomText(string.Empty);
            commanderButton.SetTroopSprite(troopId, true);
            commanderButton.EnableOverlaySprite(false);
            commanderButton.EnableOutOfActionSprite(false);
            commanderButton.SetProgress(0);

            UILabel nameLabel = CreateEmptyGameObject(holder).AddComponent<UILabel>();
            nameLabel.transform.localPosition = new Vector3(32.5f, -76f, -5f);
            nameLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
            // A lone troop's name gets a wide 300-unit label; with several troops, each label is
            // 105 wide and the text shrinks to fit.
            nameLabel.width = troopIds.Count == 1 ? 300 : 105;
            nameLabel.height = 20;
            nameLabel.pivot = UIWidget.Pivot.Top;
            nameLabel.font = _armyPoints.font;

            nameLabel.text = Belvevik.Shared.Utility.Locale.L10NUtils.Localize("unit_TRINITY_UNIT_short_" + troopId).ToUpperDigit();
        }

        UIGrid _troopsGrd = _unlockHolder.GetComponent<UIGrid>();
        // Setting maxPerLine to the troop count keeps every button on one row.
        _troopsGrd.maxPerLine = troopIds.Count;
        _troopsGrd.repositionNow = true;
        // The grid is shifted left by half the row width to centre it on x 242.5; for example,
        // cellWidth 110 and two troops give 242.5 - 110 = 132.5. The z value is fixed at -3.
        _unlockHolder.transform.localPosition = new Vector3(242.5f - _troopsGrd.cellWidth * _troopsGrd.maxPerLine * 0.5f, _unlockHolder.transform.localPosition.y, -3);
    }

    /// <summary>
    /// Creates an empty child at the parent's origin with unit scale, using a nested initializer on
    /// the new object's transform.
    /// </summary>
    private GameObject CreateEmptyGameObject(GameObject parent)
    {
        // Attach and position new object
        return new GameObject 
        {
            transform = {
                parent = parent.transform,
                localPosition = Vector3.zero,
                localScale = Vector3.one
            },
        };
    }

    /// <summary>
    /// The level-up image is not greyed.
    /// </summary>
    public bool IsImageGrayScale()
    {
        return false;
    }

    public bool ShowCloseButton()
    {
        return true;
    }

    public string GetTexturePath()
    {
        return _imagePath;
    }

    public float GetBgHeight()
    {
        return 0;
    }
}
