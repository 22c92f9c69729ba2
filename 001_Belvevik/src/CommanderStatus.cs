/*
 * Drives a commander status panel. SetData works out a display state from the commander's data,
 * shows the one group of widgets that fits it, and fills that group. UpdateData is then called
 * again and again for the same state to refresh countdowns, progress bars, heal costs and speed-up
 * prices. Awake builds the child widgets from prefab holders and must run before either call,
 * because both use those instances. Expired timers found while formatting progress text raise
 * onRefreshNeeded at most once until the next SetData. When a heal countdown reaches zero, the
 * commander service is told the commander is healed.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.View.Shared.Mil2;
using Belvevik.Shared.Utility;
using System;
using UnityEngine;

public class CommanderStatus : MonoBehaviour
{

    /// <summary>
    /// The title uses one of the first three keys depending on the display state. The heal button
    /// takes its caption from HEAL_BUTTON_LOC_KEY, and CANNOT_HEAL_LOC_KEY becomes the
    /// buy-resources button's description.
    /// </summary>
    private static readonly string STATUS_LOC_KEY = "commander_states_title";
    private static readonly string INJURED_LOC_KEY = "commander_states_title_injured";
    private static readonly string HEALING_LOC_KEY = "commander_states_title_healing";
    private static readonly string HEAL_BUTTON_LOC_KEY = "commander_states_heal_button";
    private static readonly string CANNOT_HEAL_LOC_KEY = "cannot_heal";


    /// <summary>
    /// Display state, which can differ from the commander's own state because SetData replaces it
    /// with INJURED or HEALING when those flags apply. Every show/hide decision and every
    /// UpdateData branch keys off this value.
    /// </summary>
    private CommanderState _state;

    public CommanderState State
    {
        get
        {
            return _state;
        }
    }

    [SerializeField]
    private UILabel _titleLabel;

    [SerializeField]
    private GameObject _rosterGroup;

    [SerializeField]
    private GameObject _defendingGroup;

    [SerializeField]
    private CommanderDefenseInfo _defenseInfo;

    [SerializeField]
    private PrefabInstantiator _targetInfoHolder;

    [SerializeField]
    private GameObject _injuredGroup;

    [SerializeField]
    private PrefabInstantiator _resourceWidgetHolder;

    [SerializeField]
    private PrefabInstantiator _healButtonHolder;

    [SerializeField]
    private PrefabInstantiator _buyResourcesHolder;


    [SerializeField]
    private GameObject _healingGroup;


    [SerializeField]
    private PrefabInstantiator _premiumButtonHolder;

    [SerializeField]
    private PrefabInstantiator _silverButtonHolder;

    [SerializeField]
    private SimpleProgressBar _healProgressBar;

    [SerializeField]
    private UILabel _healProgressBarLabel;

    private CommanderTargetInfo _targetInfoWidget;

    private ResourcesWidget _resourcesWidget;

    private TimeButton _healButton;

	private BuyResourcesButton _buyResourcesButton;

    private PremiumButton _speedHealButton;
    private SilverSpeedupButton _silverSpeedHealButton;

    /// <summary>
    /// Raised with this panel's GameObject when the shown data looks stale. It always goes through
    /// NotifyRefreshNeeded, so it fires at most once until SetData runs again.
    /// </summary>
    public UIEventListener.VoidDelegate onRefreshNeeded;

    /// <summary>
    /// Fetched from the context service registry at the end of Awake and used only in UpdateData,
    /// to mark a healed commander.
    /// </summary>
    private ICommanderService CommanderService;

    /// <summary>
    /// _notified guards onRefreshNeeded. _lastProgress keeps the previous heal bar value so
    /// completion is reported on the falling edge; it starts at 1 so that a first reading of 0
    /// still counts as a drop.
    /// </summary>
    private bool _notified;
    private float _lastProgress = 1f;

    void Awake()
    {
        _targetInfoWidget = _targetInfoHolder.InstantiatePrefab<CommanderTargetInfo>();
        // The handler is removed before it is added, so it is attached only once.
        _targetInfoWidget.onRefreshNeeded -= OnTargetInfoRefreshNeeded;
        _targetInfoWidget.onRefreshNeeded += OnTargetInfoRefreshNeeded;
        _resourcesWidget = _resourceWidgetHolder.InstantiatePrefab<ResourcesWidget>();
        _resourcesWidget.SetFlags(true, true, false, true, true);
        _resourcesWidget.SetState(true);
        _resourcesWidget.SetTitleActive(false);

        _healButton = _healButtonHolder.InstantiatePrefab<TimeButton>();
        _healButton.SetButtonText(L10NUtils.Localize(HEAL_BUTTON_LOC_KEY));

		_buyResourcesButton = _buyResourcesHolder.InstantiatePrefab<BuyResourcesButton>();
		_buyResourcesButton.DescriptionLocaleKey = CANNOT_HEAL_LOC_KEY;
		// Stays hidden until UpdateData finds the heal cost unaffordable.
		_buyResourcesButton.gameObject.SetActive(false);

        _speedHealButton = _premiumButtonHolder.InstantiatePrefab<PremiumButton>();
        // The price starts at zero; UpdateData sets the real speed-up cost while healing.
        _speedHealButton.PremiumValue = 0;
        _speedHealButton.PremiumButtonType = PremiumButton.ButtonType.Speedup;

        _silverSpeedHealButton = _silverButtonHolder.InstantiatePrefab<SilverSpeedupButton>();
        _silverSpeedHealButton.PremiumValue = 0;
        _silverSpeedHealButton.PremiumButtonType = PremiumButton.ButtonType.Speedup;

        // Starts in IDLE so that only the roster group shows until SetData supplies a commander.
        _state = CommanderState.IDLE;
        _titleLabel.text = GetTitleText();
        UpdateState();
        CommanderService = (ICommanderService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.COMMANDER_SERVICE);
    }

    private void UpdateState()
    {

        // Each group is active only for its own states, so at most one group shows at a time. The
        // target info holder covers the five travel-like states, and a state not listed here hides
        // every group.
        _rosterGroup.SetActive(_state == CommanderState.IDLE);
        _defendingGroup.SetActive(_state == CommanderState.DEFENDING);
        _targetInfoHolder.gameObject.SetActive(_state == CommanderState.ATTACKING || _state == CommanderState.TRAVELLING
                                               || _state == CommanderState.RETURNING || _state == CommanderState.GATHERING
                                               || _state == CommanderState.HOLDING);
        _injuredGroup.SetActive(_state == CommanderState.INJURED);
        _healingGroup.SetActive(_state == CommanderState.HEALING);


    }


    /// <summary>
    /// These getters hand out the child widgets' controls so an owner can hook their clicks; they
    /// depend on the instances created in Awake.
    /// </summary>
    public UIEventListener GetRecallButtonListener()
    {
        return _targetInfoWidget.GetRecallEventListener();
    }

    public UIEventListener GetHealButtonListener()
    {
        return _healButton.GetEventListener();
    }

    public PremiumButton GetOnPremiumButton()
    {
        return _speedHealButton;
    }

    public SilverSpeedupButton GetOnSilverPremiumButton()
    {
        return _silverSpeedHealButton;
    }

    public void Reset()
    {
        // Clears the buttons' busy states and marks target info as not received, so the next
        // kingdom or shrine result is treated as new.
        ResetButtonStates();
        _targetInfoWidget.HasInfoYet = false;
    }

    public void ResetButtonStates()
    {
        // Ends the heal button's network-activity state; the two speed-up buttons are reset
        // through their own methods.
        _healButton.GetButton().OnNetworkActivityComplete();
        _speedHealButton.ResetButton();
        _silverSpeedHealButton.ResetButton();
    }

    /// <summary>
    /// Initializes this instance with the specified data
    /// </summary>
    public void SetData(CommanderStatusData data)
    {
        // New data permits one fresh refresh request.
        _notified = false;
        _state = data.commanderData.Commander.State;
        // Injury overrides the server state except while returning, gathering or holding, so those
        // three keep showing their target info. Healing is checked afterwards and wins over
        // everything. For example, TRAVELLING with IsInjured gives INJURED, and with IsHealing
        // also set it gives HEALING.
        if (_state != CommanderState.RETURNING && _state != CommanderState.GATHERING && _state != CommanderState.HOLDING
            && data.commanderData.Commander.IsInjured)
        {
            _state = CommanderState.INJURED;
        }

        if (data.commanderData.Commander.IsHealing)
        {
            _state = CommanderState.HEALING;
        }
        //Show only what should be shown
        UpdateState();
        _titleLabel.text = GetTitleText();
        // Fills only the group UpdateState made visible. IDLE and HEALING get nothing here; the
        // healing widgets are filled by UpdateData.
        if (_state == CommanderState.DEFENDING)
        {
            _defenseInfo.SetData(data.commanderData.DefendingDistrict);
        }
        else if (_state == CommanderState.ATTACKING || _state == CommanderState.TRAVELLING
            || _state == CommanderState.RETURNING || _state == CommanderState.GATHERING
            || _state == CommanderState.HOLDING)
        {
            _targetInfoWidget.SetData(data, _state);
        }
        else if (_state == CommanderState.INJURED)
        {
            // The bundle is built from the silver, food, wood and ore heal costs, with zero as the
            // third and sixth arguments. UpdateData later checks this bundle against the kingdom's
            // resources.
            ResourceBundle healTimeCosts = new ResourceBundle(data.commanderData.Commander.HealingCost.SilverCost,
                                                              data.commanderData.Commander.HealingCost.FoodCost, 0, data.commanderData.Commander.HealingCost.WoodCost,
                data.commanderData.Commander.HealingCost.OreCost, 0);
            _resourcesWidget.SetCosts(healTimeCosts, false);
        }

    }

    /// <summary>
    /// Updates Countdown data for this info
    /// </summary>
    public void UpdateData(CommanderStatusData data)
    {
        // Refreshes only the state chosen by the last SetData. The state is not worked out again
        // here, so changed injury or healing flags need a new SetData.
        if (_state == CommanderState.ATTACKING || _state == CommanderState.TRAVELLING
            || _state == CommanderState.RETURNING || _state == CommanderState.GATHERING
            || _state == CommanderState.HOLDING)
        {
            _targetInfoWidget.UpdateData(CalculateProgress(data), GetProgressBarText(data));
        }
        else if (_state == CommanderState.INJURED)
        {
			// The affordability result both enables the heal button and toggles the buy-resources
			// button, so exactly one of the two paths is offered.
			bool afford = _resourcesWidget.UpdateCanAfford(data.kingdomResources);
            // totalHealTime is scaled by 1000 before it reaches the button; for example, 90
            // becomes 90000.
            _healButton.SetTimeRemaining(data.totalHealTime*1000);
            _healButton.SetEnabled(afford);
			_buyResourcesButton.gameObject.SetActive(!afford);
        }
        else if (_state == CommanderState.HEALING)
        {
            _speedHealButton.PremiumValue = data.commanderData.HealSpeedUpCost;
            _silverSpeedHealButton.PremiumValue = data.commanderData.SilverSpeedUpCost;
            // The bar shows the fraction still to heal, because CalculateProgress returns 1 minus
            // HealingCompletion.
            _healProgressBar.Progress = CalculateProgress(data);
            _healProgressBarLabel.text = L10NUtils.Localize(HEALING_LOC_KEY) + " " + GetProgressBarText(data);
            float tempProgress = _healProgressBar.Progress;
            // Healing is reported only when progress drops to zero or below from a higher previous
            // value. For example, 0.02 followed by 0 calls the service once, while later readings
            // of 0 after 0 do not call it again.
            if (_lastProgress > tempProgress && tempProgress <= 0)
            {
                CommanderService.SetCommanderAsHealed(data.commanderData.Id);
            }
            _lastProgress = tempProgress;

        }

    }

    public void UpdateWithTargetKingdomInfo(Belvevik.Kotr.Model.KingdomInfo.KingdomInfo info)
    {
        // The target info widget ignores kingdom info while holding or gathering.
        _targetInfoWidget.UpdateWithKingdomInfo(info);
    }

    public void UpdateWithHeldShrineInfo(ShrineInfo info)
    {
        _targetInfoWidget.UpdateWithShrineInfo(info);
    }

    public bool HasTargetInfoYet()
    {
        return _targetInfoWidget.HasInfoYet;
    }


    private string GetTitleText()
    {
        // Healing and injured have their own titles; every other state shares the generic status
        // title.
        string strTitle = string.Empty;

        if (_state == CommanderState.HEALING)
        {
            strTitle = L10NUtils.Localize(HEALING_LOC_KEY);
        }
        else if (_state == CommanderState.INJURED)
        {
            strTitle = L10NUtils.Localize(INJURED_LOC_KEY);
        }
        else
        {
            strTitle = L10NUtils.Localize(STATUS_LOC_KEY);
        }

        return strTitle;
    }

    private float CalculateProgress(CommanderStatusData data)
    {
        // The progress source depends on the display state. The travel states use journey
        // completion and gathering uses carry-capacity progress. Healing is inverted, so 0.25
        // complete gives 0.75. HOLDING, IDLE, DEFENDING and INJURED give 0.
        float progress = 0.0f;
        if (_state == CommanderState.ATTACKING || _state == CommanderState.TRAVELLING)
        {
            progress = data.commanderData.Commander.JourneyCompletion;
        }
        else if (_state == CommanderState.RETURNING)
        {
            progress = data.commanderData.Commander.JourneyCompletion;
        }
        else if (_state == CommanderState.GATHERING)
        {
            progress = data.commanderData.CarryCapacityProgress;
        }
        else if (_state == CommanderState.HEALING)
        {
            progress = 1 - data.commanderData.Commander.HealingCompletion;
        }
        return progress;
    }

    private string GetProgressBarText(CommanderStatusData data)
    {

        // Besides returning text, this requests a refresh once a travel or heal timer is at or
        // below zero. HOLDING and unlisted states return an empty string.
        string finalText = string.Empty;

        if (_state == CommanderState.ATTACKING || _state == CommanderState.TRAVELLING)
        {
            finalText = L10NUtils.LocalizeTime(data.commanderData.Commander.TravelTimeRemaining.TotalMilliseconds);
            //Time is up, but we might not have known. request an update.
            if (data.commanderData.Commander.TravelTimeRemaining.TotalMilliseconds <= 0)
            {
                NotifyRefreshNeeded();
            }
        }
        else if (_state == CommanderState.RETURNING)
        {
            finalText = L10NUtils.LocalizeTime(data.commanderData.Commander.TravelTimeRemaining.TotalMilliseconds);
            if (data.commanderData.Commander.TravelTimeRemaining.TotalMilliseconds <= 0)
            {
                NotifyRefreshNeeded();
            }
        }
        else if (_state == CommanderState.GATHERING)
        {
            finalText = L10NUtils.LocalizeNumber(data.commanderData.ResourcesCollected);
        }
        else if (_state == CommanderState.HEALING)
        {
            // A negative heal time is clamped to zero before formatting, so an overrun displays as
            // zero.
            finalText = L10NUtils.LocalizeTime((long)Math.Max(0, data.commanderData.Commander.HealingTimeLeft));
            if (data.commanderData.Commander.HealingTimeLeft <= 0)
            {
                NotifyRefreshNeeded();
            }
        }

        return finalText;

    }

    private void OnTargetInfoRefreshNeeded(GameObject go)
    {
        // Refresh requests from the target info widget go through the same once-only guard.
        NotifyRefreshNeeded();
    }

    private void NotifyRefreshNeeded()
    {
        // The call is skipped when already notified or when nothing listens. The flag is set
        // before the handler runs, so a handler that calls back in cannot fire it twice.
        if (!_notified && onRefreshNeeded != null)
        {
            _notified = true;
            onRefreshNeeded(this.gameObject);
        }
    }
}
