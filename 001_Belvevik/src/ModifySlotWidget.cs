using System.Collections.Generic;
using UnityEngine;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility.Locale;

/// <summary>
/// Edits one army slot: previous and next buttons step through the reserve troops, a number input
/// sets the count. The count is capped by the troops in reserve (plus those already in the slot)
/// and by the army points left (plus those the slot already uses). Each change is reported through
/// OnValueChangedCallback; confirm reports COMPLETE, cancel CANCELLED.
/// </summary>
public class ModifySlotWidget : MonoBehaviour
{
	public enum Action
	{
		COMPLETE,
		CONFIRMED,
		CANCELLED
	}

	public delegate void ModifySlotWidgetValueChanged(int slotIdx, int unitId, int unitCount, List<int> equipment);
	public delegate void ModifySlotWidgetDismissedCallBack(Action action, int slotIdx, int unitId, int unitCount, List<int> equipment);

	public ModifySlotWidgetValueChanged OnValueChangedCallback;
	public ModifySlotWidgetDismissedCallBack OnDismissedCallback;

	[SerializeField]
	private UILabel _troopLabel;
	[SerializeField]
	private UIEventListener _previousButton;
	[SerializeField]
	private UIEventListener _nextButton;
	[SerializeField]
	private NumberInput _numberInput;
	[SerializeField]
	private UINetworkImageButton _confirmButton;
	[SerializeField]
	private UIImageButton _cancelButton;

	private List<UnitInfo> _reserves = new List<UnitInfo>();
	private int _slotIdx;
	private int _originalUnitId;
	private int _originalCount;
	private int _unitId;
	private int _count;
	private List<int> _equipment = new List<int>();
	private int _freeArmyPoints;
	private CommanderLevel _commanderLevel;

	public bool SlotHasChanged { get; set; }

	public bool HasArmyChanged
	{
		get { return SlotHasChanged && (_unitId != _originalUnitId || _count != _originalCount); }
	}

	private IMilitaryService MilitaryService
	{
		get { return (IMilitaryService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.MILITARY_SERVICE); }
	}

	private ICommanderService CommanderService
	{
		get { return (ICommanderService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.COMMANDER_SERVICE); }
	}

	void Awake()
	{
		_previousButton.onClick -= OnPreviousClick;
		_previousButton.onClick += OnPreviousClick;
		_nextButton.onClick -= OnNextClick;
		_nextButton.onClick += OnNextClick;
		UIEventListener.Get(_confirmButton.gameObject).onClick -= OnConfirmClick;
		UIEventListener.Get(_confirmButton.gameObject).onClick += OnConfirmClick;
		UIEventListener.Get(_cancelButton.gameObject).onClick -= OnCancelClick;
		UIEventListener.Get(_cancelButton.gameObject).onClick += OnCancelClick;
		_numberInput.AddValueChangedCallback(OnCountChanged);
	}

	public void Setup(List<UnitInfo> reserves, int slotIdx, int unitId, int count, List<int> equipment, int commanderLevelId, int freeArmyPoints)
	{
		_reserves = reserves;
		_slotIdx = slotIdx;
		_originalUnitId = unitId;
		_originalCount = count;
		_unitId = unitId;
		_count = count;
		_equipment = new List<int>(equipment);
		_freeArmyPoints = freeArmyPoints;
		_commanderLevel = CommanderService.GetCommanderLevels().Find(level => level.Id == commanderLevelId);
		SlotHasChanged = false;
		ShowUnit();
	}

	public void NotifyNetworkActivityComplete()
	{
		_confirmButton.OnNetworkActivityComplete();
	}

	/// <summary>
	/// Troops of this unit that the slot can hold: the reserve plus what the slot already holds of
	/// it, and no more than the free army points (plus the slot's own) pay for.
	/// </summary>
	public int GetMaxCount(int unitId)
	{
		if (unitId <= 0)
		{
			return 0;
		}
		int inSlot = unitId == _originalUnitId ? _originalCount : 0;
		UnitInfo reserve = _reserves.Find(info => info.Id == unitId);
		int available = (reserve != null ? reserve.Count : 0) + inSlot;
		int perTroop = MilitaryService.GetUnitSpec(unitId).ArmyPoints;
		int byPoints = perTroop <= 0 ? available : (_freeArmyPoints + inSlot * perTroop) / perTroop;
		return Mathf.Min(available, byPoints);
	}

	/// <summary>
	/// A troop the commander's level does not allow cannot be picked.
	/// </summary>
	public bool IsTroopCommandable(int unitId)
	{
		return _commanderLevel != null && _commanderLevel.TroopRestrictions.Contains(unitId);
	}

	private void ShowUnit()
	{
		_troopLabel.text = _unitId > 0 ? L10NUtils.Localize("unit_TRINITY_UNIT_short_" + _unitId) : string.Empty;
		int max = GetMaxCount(_unitId);
		_count = Mathf.Min(_count, max);
		_numberInput.Setup(_count, max, max, 0);
		_numberInput.EnableInteraction(max > 0);
	}

	private void OnPreviousClick(GameObject go)
	{
		StepUnit(-1);
	}

	private void OnNextClick(GameObject go)
	{
		StepUnit(1);
	}

	/// <summary>
	/// Moves to the next commandable reserve troop in the given direction; a new troop starts with
	/// one troop and its base equipment.
	/// </summary>
	private void StepUnit(int direction)
	{
		int index = _reserves.FindIndex(info => info.Id == _unitId);
		for (int step = 1; step <= _reserves.Count; step++)
		{
			int next = ((index + direction * step) % _reserves.Count + _reserves.Count) % _reserves.Count;
			int unitId = _reserves[next].Id;
			if (unitId != _unitId && IsTroopCommandable(unitId) && GetMaxCount(unitId) > 0)
			{
				_unitId = unitId;
				_count = 1;
				_equipment = MilitaryService.GetBaseEquipmentForUnit(unitId);
				SlotHasChanged = true;
				ShowUnit();
				NotifyChange();
				return;
			}
		}
	}

	private void OnCountChanged(int value)
	{
		_count = value;
		SlotHasChanged = true;
		NotifyChange();
	}

	private void NotifyChange()
	{
		if (OnValueChangedCallback != null)
		{
			OnValueChangedCallback(_slotIdx, _unitId, _count, _equipment);
		}
	}

	private void OnConfirmClick(GameObject go)
	{
		if (OnDismissedCallback != null)
		{
			OnDismissedCallback(Action.COMPLETE, _slotIdx, _unitId, _count, _equipment);
		}
	}

	private void OnCancelClick(GameObject go)
	{
		SlotHasChanged = false;
		if (OnDismissedCallback != null)
		{
			OnDismissedCallback(Action.CANCELLED, _slotIdx, _originalUnitId, _originalCount, _equipment);
		}
	}
}
