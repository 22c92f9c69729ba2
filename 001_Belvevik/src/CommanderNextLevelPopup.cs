/*
 * Shows a commander's experience progress toward its next level, what that level would unlock, and
 * a speedup button that buys the level. SetData reads CommanderData from args[1], instantiates the
 * purchase button and marks the experience threshold on the progress bar. It then fills the unlock
 * rows and sets the bar from the experience gained since the current level. The purchase button
 * stays locked, with the threshold marker and requirement label visible, until the levelup cost
 * reports its threshold met. A click passes _commanderId to the mediator created in Awoken, then
 * closes this popup and any open CommandersScreen.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using System.Collections.Generic;
using UnityEngine;

public class CommanderNextLevelPopup : MediatedUi, IPopupWidget
{
    [SerializeField]
    private UILabel _commanderName;
    [SerializeField]
    private UILabel _commanderLevel;
    [SerializeField]
    private UILabel _nextLevelProgressText;
    [SerializeField]
    private SimpleProgressBar _nextLevelProgressBar;
    [SerializeField]
    private UILabel[] _unlockLabels;
    [SerializeField]
    private UISprite[] _commanderSprites;
    [SerializeField]
    private UISprite[] _troopSprites;
    [SerializeField]
    private GameObject _cutoffPointHolder;
    [SerializeField]
    private UILabel _requiresXPLabel;
    [SerializeField]
    private UILabel _requiresXPLabel2;
    [SerializeField]
    private UILabel _resizeLabel;
    [SerializeField]
    private UISprite _divLeft;
    [SerializeField]
    private UISprite _divRight;

    private PremiumButton _purchaseButton;
    private string _imagePath;
    private int _commanderId;
    private Belvevik.StateManager.API.IUIStateManager _stateManager;

    private string GetUnitName(int id)
    {
        return Belvevik.Shared.Utility.Locale.L10NUtils.Localize("unit_TRINITY_UNIT_short_" + id);
    }

    protected override void Awoken()
    {
        // Awoken creates the mediator and caches the state manager that HandlePurchaseClick uses.
        _mediator = new CommanderNextLevelPopupMediator();
        _stateManager = ClientSingleton.Instance.UIStateManager;
    }

    private void HandlePurchaseClick(GameObject go)
    {
        ((CommanderNextLevelPopupMediator)_mediator).PurchaseNextLevel(_commanderId);
        // After the purchase request the popup's container is hidden, and CommandersScreen is
        // closed as well when it is showing.
        _stateManager.HideUI(transform.parent.gameObject);

        if (_stateManager.IsShowing("CommandersScreen"))
            _stateManager.HideUI(_stateManager.GetFromStack("CommandersScreen"));
    }

    private void Update()
    {
        // Runs every frame so the dividers follow text changes; it is skipped while the label has
        // no font.
        if (_resizeLabel.font != null)
        {
            // Each divider gets half the width left in a 410-unit band after the label's printed
            // width, rounded up; a 110-wide label leaves 300, so each divider is 150.
            float _labelWidth = _resizeLabel.font.CalculatePrintedSize(_resizeLabel.text, true, UIFont.SymbolStyle.None).x;
            _divLeft.width = Mathf.CeilToInt((410f - _labelWidth) * .5f);
            _divRight.width = Mathf.CeilToInt((410f - _labelWidth) * .5f);
        }
    }

    public void SetData(params object[] args)
    {
        CommanderData commanderData = (CommanderData)args[1];

        _commanderId = commanderData.Id;

        // A new PremiumButtonWidget is instantiated under this popup and placed at a fixed local
        // position.
        _purchaseButton = Utilities.InstantiatePrefab("PremiumButtonWidget", this.gameObject, true).GetComponent<PremiumButton>();
        _purchaseButton.transform.localPosition = new Vector2(318f, -175f);
        _purchaseButton.OnClick += HandlePurchaseClick;

        // The cutoff marker sits along the bar at the threshold fraction of its length; MaxSize
        // 400 and threshold 0.5 put it 200 units right of the bar's origin. The same fraction, as
        // a truncated percentage, fills the threshold label, so 0.5 shows 50.
        _cutoffPointHolder.transform.localPosition = _nextLevelProgressBar.transform.localPosition + new Vector3(_nextLevelProgressBar.MaxSize * KotrModel.StaticModel.MilitaryConfig.ExpPurchaseThreshold, 0f, 0f);
        _requiresXPLabel2.text = string.Format(Belvevik.Shared.Utility.Locale.L10NUtils.Localize("commander_level_speedup_threshold"), (int)(KotrModel.StaticModel.MilitaryConfig.ExpPurchaseThreshold * 100f));

        // Until the levelup threshold is met, the marker and requirement label are shown and the
        // purchase button is locked.
        _cutoffPointHolder.SetActive(!commanderData.Commander.LevelupCost.IsThresholdMet);
        _requiresXPLabel.text = string.Format(Belvevik.Shared.Utility.Locale.L10NUtils.Localize("next_level_popup_requires_min"), (int)(KotrModel.StaticModel.MilitaryConfig.ExpPurchaseThreshold * 100f));
        _requiresXPLabel.gameObject.SetActive(!commanderData.Commander.LevelupCost.IsThresholdMet);

        _purchaseButton.PremiumButtonType = PremiumButton.ButtonType.Speedup;
        _purchaseButton.IsLocked = !commanderData.Commander.LevelupCost.IsThresholdMet;
        // The button shows the levelup cost as its premium value.
        _purchaseButton.PremiumValue = commanderData.Commander.LevelupCost.Cost;

        _imagePath = "commanderImages/commander_fullsize_" + commanderData.Id;
        // The number shown is the level the commander would reach, one above the current id.
        _commanderLevel.text = Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(commanderData.Level.Id + 1);
        _commanderName.text = Belvevik.Shared.Utility.Locale.L10NUtils.Localize("commander_name_CMD_" + commanderData.Id);
        List<int> troopIds = new List<int>();

        //Get next level
        CommanderLevel currLevel = commanderData.Level;
        // The next level is the entry just after the current one in GetCommanderLevels(), so the
        // current level must not be the last entry.
        CommanderLevel nextLevel = commanderData.GetCommanderLevels()[commanderData.GetCommanderLevels().IndexOf(commanderData.Level) + 1];

        // Gains are the differences between the next and current level values; only positive gains
        // get a row below.
        int newArmyPoints = nextLevel.ArmyPoints - currLevel.ArmyPoints;
        int newSlots = nextLevel.Slots - currLevel.Slots;

        // Gets the unlocked troops.
        foreach (int troopId in nextLevel.TroopRestrictions)
        {
            if (!currLevel.TroopRestrictions.Contains(troopId))
                troopIds.Add(troopId);
        }
        // offset walks the parallel label, commander-sprite and troop-sprite arrays, filling an
        // army-point row, then a slot row, then one row per new troop. All three arrays need at
        // least as many entries as there are rows.
        int offset = 0;

        if (newArmyPoints > 0)
        {
            _unlockLabels[offset].gameObject.SetActive(true);
            _unlockLabels[offset].text = string.Format(Belvevik.Shared.Utility.Locale.L10NUtils.Localize("commander_level_up_points"), newArmyPoints);
            // Point and slot rows show the commander sprite; troop rows show the troop sprite
            // instead.
            _commanderSprites[offset].gameObject.SetActive(true);
            _troopSprites[offset].gameObject.SetActive(false);
            offset++;
        }

        if (newSlots > 0)
        {
            _unlockLabels[offset].gameObject.SetActive(true);
            _unlockLabels[offset].text = string.Format(Belvevik.Shared.Utility.Locale.L10NUtils.Localize("commander_level_up_slots"), newSlots);
            _commanderSprites[offset].gameObject.SetActive(true);
            _troopSprites[offset].gameObject.SetActive(false);
            offset++;
        }

        foreach (int troopId in troopIds)
        {
            _unlockLabels[offset].gameObject.SetActive(true);
            _unlockLabels[offset].text = string.Format(Belvevik.Shared.Utility.Locale.L10NUtils.Localize("commander_level_up_troop_label"), GetUnitName(troopId));
            _commanderSprites[offset].gameObject.SetActive(false);
            _troopSprites[offset].gameObject.SetActive(true);
            offset++;
        }

        // Rows beyond those filled are hidden, with all three of their elements turned off.
        for (; offset < _unlockLabels.Length; offset++)
        {
            _unlockLabels[offset].gameObject.SetActive(false);
            _commanderSprites[offset].gameObject.SetActive(false);
            _troopSprites[offset].gameObject.SetActive(false);
        }

        // When NextLevel requires zero experience, the bar is left empty. Otherwise progress is
        // the experience since the current level over the span to the next; 150 exp with levels at
        // 100 and 300 gives 50 / 200 = 0.25.
        if (commanderData.NextLevel.RequiredExp == 0)
            _nextLevelProgressBar.Progress = 0f;
        else
            _nextLevelProgressBar.Progress = (float)(commanderData.Commander.Exp - commanderData.Level.RequiredExp) / (float)(nextLevel.RequiredExp - commanderData.Level.RequiredExp);

        // The text gets the same two numbers, gained and needed, as format arguments, which are 50
        // and 200 in the example above.
        _nextLevelProgressText.text = string.Format(Belvevik.Shared.Utility.Locale.L10NUtils.Localize("commander_next_level_max"), commanderData.Commander.Exp - currLevel.RequiredExp, nextLevel.RequiredExp - currLevel.RequiredExp);
    }

    /// <summary>
    /// Creates an empty child at the parent's origin with unit scale, through a nested initializer
    /// on its transform.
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
