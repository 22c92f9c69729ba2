/*
 * Shows one equipment item's localized name, description, icon and weight, and switches between
 * four button groups: equip, cannot research, purchase and in progress. Awake creates the child
 * widgets from their holders and starts in CAN_EQUIP. SetData then picks a mode from its inputs
 * and fills in the cost, time, buy and queue widgets. Assigning CurrentMode re-applies group
 * visibility straight away. The Register methods reach into widgets that Awake creates, so they
 * depend on Awake having run.
 */
using System;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Shared.Mediators;
using Belvevik.Kotr.View.Shared.Mil2;
using Belvevik.Shared.UI.API;
using UnityEngine;
using Resources = Belvevik.Kotr.Model.Resources;

public class EquipmentInfoColumn : MonoBehaviour
{
    /// <summary>
    /// Each value matches one group object, and UpdateModeState shows only the group for the
    /// current value.
    /// </summary>
    public enum Mode
    {
        CAN_EQUIP,
        CANNOT_RESEARCH,
        PURCHASE,
        IN_PROGRESS
    }

    #region Serialized fields

    [SerializeField]
    private UISprite _icon;
    
    [SerializeField]
    private UILabel _name;
    
    [SerializeField]
    private UILabel _description;
    
    [SerializeField]
    private UILabel _weight;
    
    [SerializeField]
    private GameObject _canEquipGroup;

    [SerializeField]
    private GameObject _cannotResearchGroup;

    [SerializeField]
    private GameObject _purchaseGroup;
    
    [SerializeField]
    private PrefabInstantiator _costWidgetHolder;

    [SerializeField]
    private PrefabInstantiator _buyResourcesButtonHolder;

    [SerializeField]
    private PrefabInstantiator _viewQueueButtonHolder;
    
    [SerializeField]
    private PrefabInstantiator _timeButtonHolder;
    
    [SerializeField]
    private GameObject _inProgressGroup;

    [SerializeField]
    private PrefabInstantiator _inProgressHolder;

    #endregion

    /// <summary>
    /// These format keys take the equipment Id: Id 12 gives "eq_12_title" and "eq_12_desc" before
    /// localization.
    /// </summary>
    private static readonly string EQUIP_NAME_LOC_KEY = "eq_{0}_title";
    private static readonly string EQUIP_DESC_LOC_KEY = "eq_{0}_desc";
    private static readonly string MILITARY_SCREEN_LOC_KEY = "military_screen_equipment";
    /// <summary>
    /// Filled with the equipment Type name in lower case to build the sprite name.
    /// </summary>
    private static readonly string EQUIP_ICON = "equipment_tile_icon_{0}";
    private static readonly string WEIGHT_LOC_KEY = "equipment_weight";

    private ResourcesWidget _costWidget;
    private BuyResourcesButton _buyResourcesButton;
    private ViewQueuesButton _viewQueuesButton;
    private TimeButton _timeButton;
    private ResearchInProgress _researchWidget;
    private UIAtlas _equipmentAtlas;

    private Mode _mode;

    /// <summary>
    /// Assign the mode through this property, not the field, so the visible group stays in step
    /// with the mode.
    /// </summary>
    private Mode CurrentMode
    {
        get { return _mode; }
        set
        {
            _mode = value;
            UpdateModeState();
        }
    }

    /// <summary>
    /// Removing the callback before adding it means a repeated registration of the same callback
    /// still fires only once per click.
    /// </summary>
    public void RegisterPremiumButtonClick(PremiumButton.OnPremiumButtonClick callback)
    {
        _researchWidget.GetPremiumButton().OnClick -= callback;
        _researchWidget.GetPremiumButton().OnClick += callback;
    }

    /// <summary>
    /// Uses the same remove-then-add step, on the time button Awake created.
    /// </summary>
    public void RegisterResearchButtonClick(UIEventListener.VoidDelegate callback)
    {
        _timeButton.GetEventListener().onClick -= callback;
        _timeButton.GetEventListener().onClick += callback;
    }


    /// <summary>
    /// Setting the atlas also assigns it to the icon sprite.
    /// </summary>
    public UIAtlas EquipmentAtlas
    {
        set
        {
            _equipmentAtlas = value;
            _icon.atlas = _equipmentAtlas;
        }
        get
        {
            return _equipmentAtlas;
        }
    }

    /// <summary>
    /// Creates each child widget once and gives the time button and research widget zero values, so
    /// no stale numbers appear before the first SetData.
    /// </summary>
    private void Awake()
    {
        _costWidget = _costWidgetHolder.InstantiatePrefab<ResourcesWidget>();
        _costWidget.SetFlags(true, false, false, false, false);
        _costWidget.SetState(true);
        _costWidget.SetTitleActive(false);
        
        _buyResourcesButton = _buyResourcesButtonHolder.InstantiatePrefab<BuyResourcesButton>();
        _viewQueuesButton = _viewQueueButtonHolder.InstantiatePrefab<ViewQueuesButton>();
        _viewQueuesButton.LocalizedLabelText = L10NUtils.Localize("view_queues_researchers_description");
        
        _timeButton = _timeButtonHolder.InstantiatePrefab<TimeButton>();
        _timeButton.SetButtonText(L10NUtils.Localize(MILITARY_SCREEN_LOC_KEY));
        _timeButton.SetTimeRemaining(0);
            
        _researchWidget = _inProgressHolder.InstantiatePrefab<ResearchInProgress>();
        _researchWidget.SetData(0, 0, 0);
        
        // Set through the property so the groups are shown or hidden to match CAN_EQUIP from the
        // start.
        CurrentMode = Mode.CAN_EQUIP;
    }

    /// <summary>
    /// Only one group is active at a time, because each group compares against a different value.
    /// </summary>
    private void UpdateModeState()
    {
        _canEquipGroup.SetActive(_mode == Mode.CAN_EQUIP);
        _cannotResearchGroup.SetActive(_mode == Mode.CANNOT_RESEARCH);
        _purchaseGroup.SetActive(_mode == Mode.PURCHASE);
        _inProgressGroup.SetActive(_mode == Mode.IN_PROGRESS);
    }

    /**
     * Also used to set the currently researching info, pass a non-null QueueItem in as
     * last param if researching.
     */
    public void SetData(Equipment equipment, Resources kingdomResources, bool unlocked, bool upgradeable, 
        int freeSlotsCount, int collectSlotsCount, QueueItem item = null)
    {
        // Cases are tried in this order: a queue item gives IN_PROGRESS even when upgradeable,
        // then upgradeable gives PURCHASE, then not unlocked gives CANNOT_RESEARCH, and anything
        // else gives CAN_EQUIP. The spinners are reset first so that neither button keeps its
        // network state from earlier.
        ResetNetworkSpinnerState();
        _name.text = L10NUtils.Localize(String.Format(EQUIP_NAME_LOC_KEY, equipment.Id));
        _description.text = L10NUtils.Localize(String.Format(EQUIP_DESC_LOC_KEY, equipment.Id));
        Belvevik.Shared.Utility.Utilities.ChangeSprite(_icon, String.Format(EQUIP_ICON, equipment.Type.ToString().ToLower()));

        // The localized weight text is itself a format string that receives the localized point
        // count.
        _weight.text = String.Format(L10NUtils.Localize(WEIGHT_LOC_KEY), L10NUtils.LocalizeNumber(equipment.EquipmentPoints));
        
        // The cost is silver only, and the other five bundle amounts are zero.
        ResourceBundle costs = new ResourceBundle(equipment.SilverCost, 0, 0, 0, 0, 0); 

        if (item != null)
        {
            CurrentMode = Mode.IN_PROGRESS;
            _costWidget.SetCosts(costs);
            _researchWidget.SetData(item.TimeRemaining, item.Progress, item.GoldCompletionCost);
        }
        else if (upgradeable)
        {
            CurrentMode = Mode.PURCHASE;
            _costWidget.SetCosts(costs);
            // How the purchase buttons turn out: affordable with 2 free slots shows only the time
            // button; unaffordable with 2 free slots shows only the buy button; 0 free slots hides
            // both and shows the view-queues button, whether or not the cost is affordable.
            bool canAfford = _costWidget.UpdateCanAfford(kingdomResources);
            bool cantAffordAndHasSpace = !canAfford && freeSlotsCount > 0;
            _timeButton.gameObject.SetActive(canAfford && freeSlotsCount > 0);
            _buyResourcesButton.gameObject.SetActive(cantAffordAndHasSpace);
            // The time is updated only when affordable, so otherwise the time button keeps an
            // earlier value; it is hidden in that case anyway.
            if (canAfford)
            {
                // Give the time button the research time required for this equipment.
                _timeButton.SetTimeRemaining(equipment.ResearchTime * 1000);
            }    
            _viewQueuesButton.gameObject.SetActive(freeSlotsCount == 0);
            // CanCollect is set even when the queue button is hidden.
            _viewQueuesButton.CanCollect = collectSlotsCount > 0;
        }
        else if (!unlocked)
        {
            CurrentMode = Mode.CANNOT_RESEARCH;
        }
        else
        {
            CurrentMode = Mode.CAN_EQUIP;
        }            
    }

    /// <summary>
    /// Runs at the start of SetData and from the panel's tab clicks. It returns the time button and
    /// the premium button to their idle state.
    /// </summary>
    public void ResetNetworkSpinnerState()
    {
        _timeButton.GetButton().OnNetworkActivityComplete();
        _researchWidget.GetPremiumButton().ResetButton();
    }
}
