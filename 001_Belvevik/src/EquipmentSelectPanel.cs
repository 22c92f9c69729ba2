/*
 * Lets the player change the equipment assigned to one unit slot, then confirm or cancel. SetData
 * saves one copy of the slot's equipment as the baseline and loads another copy into the select
 * widget. Each selection runs UpdateData, which redraws the weight bar and warning, decides
 * whether the selection is valid, refreshes the stats and raises onValueChanged. Confirm submits
 * the widget's current list; cancel restores the saved list and submits that, both through
 * onSubmit. Re-enabling the panel resets the widget to a fresh copy of the baseline.
 */
using System;
using System.Collections.Generic;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using UnityEngine;
using Belvevik.Shared.UI.API;

public class EquipmentSelectPanel : MonoBehaviour
{
    #region Serialized fields

    [SerializeField]
    private UILabel _title;
    
    [SerializeField]
    private GameObject _equipDetailsGroup;
    
    [SerializeField]
    private UILabel _equipmentNameLabel;
    
    [SerializeField]
    private UILabel _equipmentWeightLabel;
    
    [SerializeField]
    private UILabel _equipmentWeightTitleLabel;
    
    [SerializeField]
    private PrefabInstantiator _equipSelectHolder;

    [SerializeField]
    private PrefabInstantiator _statsHolder;
    
    [SerializeField]
    private SimpleProgressBar _weightProgressBar;
    
    [SerializeField]
    private UnityEngine.Color _normalProgressColor;
    
    [SerializeField]
    private UnityEngine.Color _overweightProgressColor;
    
    [SerializeField]
    private UILabel _weightLabel;
    
    [SerializeField]
    private UIEventListener _confirmButton;
    
    [SerializeField]
    private UIEventListener _cancelButton;

    [SerializeField]
    private ProgressBarTweener _progressTween;

    [SerializeField]
    private TweenColor _progressColorTween;

    [SerializeField]
    private PrefabInstantiator _warningHolder;

    #endregion

    /// <summary>
    /// Compares the saved and current list lengths, then each saved item with the same index in the
    /// current list.
    /// </summary>
    public bool HasArmyChanged { get { return HasChangeOccurred(); } }
    /// <summary>
    /// Only UpdateData changes this value. It is true exactly when no warning is showing.
    /// </summary>
    public bool ValidSelection { get { return _validSelection; } }

    private EquipmentWarningWidget _warning;
    private EquipmentSelectWidget _equipSelectWidget;
    private StatsInfo _statsInfo;
    private UIAtlas _equipmentAtlas;
    private AssetBundleManager _assetManager;
    
    private EquipmentSelectData _data;
    /// <summary>
    /// The baseline for cancel, Reset and HasArmyChanged. SetData replaces it with a new copy.
    /// </summary>
    private List<int> _oldAssignedEquipment = new List<int>();
    /// <summary>
    /// Starts as true, so the selection reads as valid before the first UpdateData.
    /// </summary>
    private bool _validSelection = true;

    private static readonly string UNIT_LOC_KEY = "unit_TRINITY_UNIT_short_{0}";
    private static readonly string EQUIP_TITLE_LOC_KEY = "equipment_select_unit_title";
    private static readonly string EQUIP_WEIGHT_LOC_KEY = "equipment_screen_weight";
    private static readonly string OVERWEIGHT_TITLE_LOC = "equipment_select_overweight_title";
    private static readonly string OVERWEIGHT_DESC_LOC = "equipment_select_overweight_desc";
    private static readonly string INVALID_TITLE_LOC = "equipment_select_invalid_title";
    private static readonly string INVALID_DESC_LOC = "equipment_select_invalid_desc";
    private static readonly string EQUIP_NAME_LOC_KEY = "eq_{0}_title";

    /// <summary>
    /// Raised at the end of every UpdateData with the slot index, unit Id, unit count and current
    /// list.
    /// </summary>
    public ModifySlotWidget.ModifySlotWidgetValueChanged onValueChanged;
    /// <summary>
    /// Raised on confirm or cancel, along with the action taken.
    /// </summary>
    public ModifySlotWidget.ModifySlotWidgetDismissedCallBack onSubmit;
    
    private void OnBundleChange(UnityEngine.Object obj)
    {
        _equipmentAtlas.replacement = (_assetManager.LoadAsset("ngui_atlases/equipment_atlas", typeof(UIAtlas)) as GameObject).GetComponent<UIAtlas>();
    }

    /// <summary>
    /// Loads the atlas once and hands it to the select widget. The warning starts hidden, and
    /// UpdateData decides its visibility from then on.
    /// </summary>
    private void Awake()
    {
        _assetManager = ClientSingleton.Instance.AssetBundleManager;        
        _equipmentAtlas = (_assetManager.LoadAsset("ngui_atlases/equipment_atlas", typeof(UIAtlas)) as GameObject).GetComponent<UIAtlas>();
        _assetManager.SubscribeToBundleChange("equipment_atlas");
        
        _equipSelectWidget = _equipSelectHolder.InstantiatePrefab<EquipmentSelectWidget>();
        _equipSelectWidget.SelectMode = EquipmentSelectWidget.Mode.EQUIPPING;
        _equipSelectWidget.EquipmentAtlas = _equipmentAtlas;
        _equipSelectWidget.onEquipmentSelected -= OnEquipmentSelected;
        _equipSelectWidget.onEquipmentSelected += OnEquipmentSelected;
        
        _confirmButton.onClick -= OnConfirm;
        _confirmButton.onClick += OnConfirm;
        
        _cancelButton.onClick -= OnCancel;
        _cancelButton.onClick += OnCancel;

        _statsInfo = _statsHolder.InstantiatePrefab<StatsInfo>();
        _statsInfo.ShowSize = false;
        _statsInfo.ShowSpeedMax = false;

        _warning = _warningHolder.InstantiatePrefab<EquipmentWarningWidget>();
        _warning.gameObject.SetActive(false);
    }

    /// <summary>
    /// Example: a baseline of [4,9] against a current list of [4,7] has equal counts, so changed
    /// starts false; index 0 matches, and index 1 differs and ends the loop with true. When the
    /// counts differ, the loop never runs. A null baseline always reports no change.
    /// </summary>
    private bool HasChangeOccurred()
    {
        bool changed = _oldAssignedEquipment != null &&
            _oldAssignedEquipment.Count != _equipSelectWidget.AssignedEquipmentList.Count;
        
        // A differing length is a change; otherwise items are compared one by one.
        if (_oldAssignedEquipment != null && _oldAssignedEquipment.Count > 0)
        {
            for (int i = 0; !changed && i < _oldAssignedEquipment.Count; i++)
            {
                changed = _oldAssignedEquipment[i] != _equipSelectWidget.AssignedEquipmentList[i];
            }
        }                        
        return changed;
    }

    /// <summary>
    /// Submits the widget's current list with the slot, unit and count that SetData stored.
    /// </summary>
    private void OnConfirm(GameObject go)
    {
        NotifySubmit(ModifySlotWidget.Action.CONFIRMED, _data.slotIndex, _data.unitSlot.UnitId, _data.unitCount, 
            _equipSelectWidget.AssignedEquipmentList);
    }
    
    /// <summary>
    /// Puts the baseline back into the widget before reporting it, so the widget and the submitted
    /// list agree.
    /// </summary>
    private void OnCancel(GameObject go)
    {
        _equipSelectWidget.AssignedEquipmentList = _oldAssignedEquipment;
        NotifySubmit(ModifySlotWidget.Action.CANCELLED, _data.slotIndex, _data.unitSlot.UnitId, _data.unitCount,
            _oldAssignedEquipment);
    }

    /// <summary>
    /// Checks for null because onSubmit may have no subscribers.
    /// </summary>
    private void NotifySubmit(ModifySlotWidget.Action action, int slotIdx, int unitId, int unitCount, List<int> equipment)
    {
        if (onSubmit != null)
        {
            onSubmit(action, slotIdx, unitId, unitCount, equipment);
        }
    }

    /// <summary>
    /// Checks for null for the same reason, since onValueChanged may have no subscribers.
    /// </summary>
    private void NotifyChange(int slotIdx, int unitId, int unitCount, List<int> equipment)
    {
        if (onValueChanged != null)
        {
            onValueChanged(slotIdx, unitId, unitCount, equipment);
        }
    }

    /// <summary>
    /// Throws away the widget's edits each time the panel is enabled. Unity runs Awake before
    /// OnEnable, so the widget already exists here.
    /// </summary>
    private void OnEnable()
    {
        Reset();
    }
    
    public void Reset()
    {
        // Hands over a new list, so edits in the widget are not made to the baseline list object.
        _equipSelectWidget.AssignedEquipmentList = new List<int>(_oldAssignedEquipment);
    }
    
    public void SetData(EquipmentSelectData data)
    {
        // The localized title is a format string that receives the unit's localized short name;
        // unit 5 uses the key unit_TRINITY_UNIT_short_5.
        _title.text = string.Format(L10NUtils.Localize(EQUIP_TITLE_LOC_KEY), 
            L10NUtils.Localize(string.Format(UNIT_LOC_KEY, data.unitSlot.UnitId)).ToUpperDigit());
        
        _data = data;
        // Makes two separate copies: the baseline keeps the loaded values while the widget's list
        // gets edited.
        _oldAssignedEquipment = new List<int>(_data.unitSlot.Equipment);
        _equipSelectWidget.AssignedEquipmentList = new List<int>(_data.unitSlot.Equipment);
        _equipSelectWidget.UnitId = _data.unitSlot.UnitId;
        
        // The weight bar, warning and stats are refreshed for every slot, including one with no
        // equipment.
        UpdateData();
    }

    /// <summary>
    /// Recomputes everything first, shows the details group on the first selection, and then shows
    /// the chosen item's name and weight.
    /// </summary>
    private void OnEquipmentSelected(bool unlocked, bool researching, bool upgradeable, Equipment equipment)
    {
        UpdateData();
        
        if (!_equipDetailsGroup.gameObject.activeSelf)
        {
            _equipDetailsGroup.SetActive(true);
        }

        // The name is set before LineCount is read, so the label positions follow the new text's
        // wrapping.
        _equipmentNameLabel.text = L10NUtils.Localize(String.Format(EQUIP_NAME_LOC_KEY, equipment.Id)).ToUpperDigit();
        
        // Adjust the positions of the equipment weight labels as needed.
        if (_equipmentNameLabel.LineCount == 1)
        {
            // For a one-line name the labels sit at y -18 and -20. A wrapped name moves them 20
            // units lower, to -38 and -40, and x stays the same.
            _equipmentWeightLabel.transform.localPosition = new UnityEngine.Vector3(60, -18, 0);
            _equipmentWeightTitleLabel.transform.localPosition = new UnityEngine.Vector3(0, -20, 0);
        }
        else
        {
            _equipmentWeightLabel.transform.localPosition = new UnityEngine.Vector3(60, -38, 0);
            _equipmentWeightTitleLabel.transform.localPosition = new UnityEngine.Vector3(0, -40, 0);
        }
        
        _equipmentWeightLabel.text = L10NUtils.LocalizeNumber(equipment.EquipmentPoints);
    }

    /// <summary>
    /// Order matters here. The lock check sets the warning first, the overweight check can replace
    /// it only while the selection is unlocked, and _validSelection is read from the warning's
    /// final visibility.
    /// </summary>
    private void UpdateData()
    {
        bool selectionUnlocked = _equipSelectWidget.SelectedEquipmentUnlocked;
        _warning.gameObject.SetActive(!selectionUnlocked);
        if (!selectionUnlocked)
        {
            _warning.Init(L10NUtils.Localize(INVALID_TITLE_LOC), 
                L10NUtils.Localize(INVALID_DESC_LOC));
        }
        
        int weight = _equipSelectWidget.SelectedEquipmentWeight;
        _weightLabel.text = string.Format(L10NUtils.Localize(EQUIP_WEIGHT_LOC_KEY), weight, _data.unitSpec.EquipmentPoints);
        // Each tween starts from the bar's current value or colour, so a change animates from
        // where the bar is now.
        _progressTween.from = _weightProgressBar.Progress;
        // Progress is the weight over the unit's capacity, capped at 1. For example, 30 of 40
        // points gives 0.75, while 50 of 40 shows a full bar and switches to the overweight
        // colour.
        _progressTween.to = Mathf.Min(1f, weight / (float) _data.unitSpec.EquipmentPoints);
        _progressTween.Reset();
        _progressTween.Play(true);
        
        _progressColorTween.from = _weightProgressBar.GetSpriteColor();
        _progressColorTween.to = weight > _data.unitSpec.EquipmentPoints ? 
            _overweightProgressColor : 
            _normalProgressColor;
        _progressColorTween.Reset();
        _progressColorTween.Play(true);
        
        // Can't have both equipment errors at once, so we only display one.
        var illegalEquipWeight = weight > _data.unitSpec.EquipmentPoints;
        // Locked and overweight keeps the locked warning. Unlocked and overweight shows the
        // overweight warning. Unlocked and within weight hides the warning.
        if (selectionUnlocked)
        {
            _warning.gameObject.SetActive(illegalEquipWeight);
            if (illegalEquipWeight)
            {
                _warning.Init(L10NUtils.Localize(OVERWEIGHT_TITLE_LOC), L10NUtils.Localize(OVERWEIGHT_DESC_LOC));
            }
        }
        
        // Enables or disables the confirm button's image component to match.
        _validSelection = !_warning.gameObject.activeSelf;
        _confirmButton.GetComponent<UIImageButton>().enabled = _validSelection;
        
        // Stats are computed from the equipment currently assigned in the widget for this unit.
        _statsInfo.SetAllTroops(_equipSelectWidget.GetAssignedEquipmentStats(_data.unitSlot.UnitId));
        
        // Listeners are told on every recompute, including the one that SetData triggers.
        NotifyChange(_data.slotIndex, _data.unitSlot.UnitId, _data.unitCount, _equipSelectWidget.AssignedEquipmentList);
    }
}
