/*
 * Fills a commander popup from the CommanderData passed as the second argument of SetData, and
 * answers the popup container's IPopupWidget queries from the state it stores there. Called with
 * more than two arguments, it shows only the unlocked-message block. Otherwise it shows the info
 * block with rank, name, texts, points, slots and troop modifiers, greyed where the commander is
 * locked. SetData writes _commanderUnlocked and _imagePath, and IsImageGrayScale and
 * GetTexturePath read them back, so those two give meaningful values only after SetData.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using System.Collections.Generic;
using UnityEngine;

public class CommanderInfoPopup : MonoBehaviour, IPopupWidget
{
    [SerializeField]
    private GameObject _infoHolder;
    [SerializeField]
    private UILabel _commanderRank;
    [SerializeField]
    private UILabel _commanderName;
    [SerializeField]
    private UILabel _commanderMotto;
    [SerializeField]
    private UILabel _commanderText;
    [SerializeField]
    private UILabel _commanderLevel;
    [SerializeField]
    private List<UILabel> _modifierLabelList;
    [SerializeField]
    private List<UILabel> _modifierValueList;
    [SerializeField]
    private GameObject _lockImage;
    [SerializeField]
    private GameObject _badgeImage;
    [SerializeField]
    private UILabel _armyPoints;
    [SerializeField]
    private UILabel _slots;

    [SerializeField]
    private GameObject _unlockedHolder;
    [SerializeField]
    private UILabel _unlockedCommanderName;
    [SerializeField]
    private UILabel _unlockedTitle;
    [SerializeField]
    private UILabel _unlockedSubTitle;
    [SerializeField]
    private UIEventListener _unlockedButton;

    private bool _commanderUnlocked;
    private string _imagePath;

    private string GetUnitName(int id)
    {
        return L10NUtils.Localize("unit_TRINITY_UNIT_short_" + id);
    }

    /// <summary>
    /// Hides the popup's parent container, then opens CommandersScreen in ROSTER mode through the
    /// UI state manager.
    /// </summary>
    private void OnViewRoster(GameObject go)
    {
        ClientSingleton.Instance.UIStateManager.HideUI(this.transform.parent.gameObject);
        var args = new CommanderScreenArgs() { mode = global::CommandersScreen.ScreenMode.ROSTER };
        GameObject commanderScreen = ClientSingleton.Instance.UIStateManager.InstantiateUI("CommandersScreen", args);
        ClientSingleton.Instance.UIStateManager.ShowUI(commanderScreen);
    }

    private void Start()
    {
        // Removing the handler before adding it keeps at most one OnViewRoster subscription on the
        // listener.
        _unlockedButton.onClick -= OnViewRoster;
        _unlockedButton.onClick += OnViewRoster;
    }

    public void SetData(params object[] args)
    {
        // args[0] is not read here; the commander comes from args[1] in both branches.
        CommanderData commanderData = (CommanderData)args[1];

        // When invoked with more than two arguments, we show a message saying that the player can view and assign
        // the commander to Armies in the Roster Screen.
        if (args.Length > 2)
        {
            _unlockedHolder.SetActive(true);
            _infoHolder.SetActive(false);

            // In this branch the commander counts as unlocked, so IsImageGrayScale reports false.
            _commanderUnlocked = true;
            _imagePath = "commanderImages/commander_fullsize_" + commanderData.Id;

            _unlockedCommanderName.text = L10NUtils.Localize("commander_name_CMD_" + commanderData.Id);
            _unlockedTitle.text = L10NUtils.Localize("commander_unlock_android");
            _unlockedSubTitle.text = L10NUtils.Localize("commander_unlock_android_text");

        }
        else
        {
            _unlockedHolder.SetActive(false);
            _infoHolder.SetActive(true);

            _commanderUnlocked = !commanderData.IsLocked;
            _imagePath = "commanderImages/commander_fullsize_" + commanderData.Id;

            // Every child label, inactive ones included, is set to grey first, and the lines below
            // turn the value labels back to white. The order matters, because the grey pass would
            // otherwise override them.
            UILabel[] labels = gameObject.GetComponentsInChildren<UILabel>(true);
            for (int i = 0; i < labels.Length; i++)
            {
                labels[i].color = Utilities.KOTR_Grey_Color;
            }

            _commanderName.color = Color.white;
            _commanderText.color = Color.white;
            _armyPoints.color = Color.white;
            _slots.color = Color.white;
            _commanderLevel.color = Color.white;

            // Lock and badge icons are exclusive, so exactly one of them is active.
            _lockImage.SetActive(!_commanderUnlocked);
            _badgeImage.SetActive(_commanderUnlocked);

            _commanderLevel.text = L10NUtils.LocalizeNumber(commanderData.Level.Id);
            _commanderRank.text = L10NUtils.Localize("commander_rank_" + commanderData.Level.Id);
            _commanderName.text = L10NUtils.Localize("commander_name_CMD_" + commanderData.Id);
            _commanderText.text = L10NUtils.Localize("commander_desc_CMD_" + commanderData.Id);
            _commanderMotto.text = L10NUtils.Localize("commander_motto_CMD_" + commanderData.Id);
            _armyPoints.text = L10NUtils.LocalizeNumber(commanderData.Level.ArmyPoints);
            // Slots are shown against a fixed total of 8; for example, 3 slots gives "3 / 8".
            _slots.text = commanderData.Level.Slots + " / 8";
            // Rows pair _modifierLabelList[i] with _modifierValueList[i], so the value list needs
            // at least as many entries. Rows past the commander's bonus count are blanked.
            for (int i = 0; i < _modifierLabelList.Count; i++)
            {
                if (i < commanderData.Spec.TroopAttackBonuses.Count)
                {
                    _modifierLabelList[i].text = GetUnitName(commanderData.Spec.TroopAttackBonuses[i].UnitId);
                    float _value = commanderData.Spec.TroopAttackBonuses[i].Multiplier;
                    // The multiplier becomes a truncated percentage: 0.15 gives "+15%", -0.1 gives
                    // "-10%", and 0.155 gives "+15%". Zero gets no sign and, for an unlocked
                    // commander, the red colour.
                    _modifierValueList[i].text = (_value > 0 ? "+" : string.Empty) + (int)(_value * 100) + "%";
                    
                    if (_commanderUnlocked)
                    {
                        _modifierValueList[i].color = _value > 0 ? Utilities.KOTR_Green_Color : Utilities.KOTR_Red_Color;
                    }
                    else
                    {
                        _modifierValueList[i].color = Utilities.KOTR_Grey_Color;
                    }
                }
                else
                {
                    _modifierLabelList[i].text = string.Empty;
                    _modifierValueList[i].text = string.Empty;
                }
            }
        }
    }

    /// <summary>
    /// Returns true for a locked commander, based on the state SetData stored.
    /// </summary>
    public bool IsImageGrayScale()
    {
        return !_commanderUnlocked;
    }

    public bool ShowCloseButton()
    {
        return true;
    }

    /// <summary>
    /// Null until SetData runs; after that, the full-size image path for the commander id.
    /// </summary>
    public string GetTexturePath()
    {
        return _imagePath;
    }

    public float GetBgHeight()
    {
        return 0;
    }
}
