/*
 * Shows a unit's equipment as a scrolling grid with one row per level. Row i holds the i-th
 * weapon, armour, shield and bag that the mediator returns for the unit. Each row is stored as a
 * one-element object[] in _equipmentRowData, and after every change the whole list is handed back
 * to the DigitScrollList with SetDataList. Clicks on tiles go through HandleEquipmentClick to
 * SelectEquipment. In RESEARCH mode that marks one tile as selected; in EQUIPPING mode it
 * radio-selects per type and updates _assignedEquipment and the per-type equipped ids. The UnitId
 * and AssignedEquipmentList setters cast _mediator and call it, so InitWidgetMediator must run
 * first, and Awoken must have created the scroll list before UnitId is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Shared.UI;
using Belvevik.Shared.UI.API;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Shared.Mil2;

public partial class EquipmentSelectWidget : MediatedUi, IMediatedWidget 
{
	/// <summary>
	/// Receives the selected equipment along with its unlocked, researching and upgradeable state,
	/// each looked up from the mediator when the event is raised.
	/// </summary>
	public delegate void EquipmentSelectedDelegate(bool unlocked, bool researching, bool upgradeable, Equipment equipment);
	public EquipmentSelectedDelegate onEquipmentSelected;
	
	[SerializeField]
	private UISprite _bg;
	
	[SerializeField]
    private UIDraggablePanel _dragPanel;
	[SerializeField]
	private PrefabInstantiator _scrollListHolder;
	/// <summary>
	/// Created in Awoken from the holder's prefab and used by setup, refresh and tint cancelling.
	/// </summary>
	private DigitScrollList _scrollListWidget;
	
	public enum Mode { RESEARCH, EQUIPPING }
	
	private static readonly string EQUIPMENT_BUTTON_ROW_ID = "EquipmentButtonRow";
	/// <summary>
	/// Invoke finds the method by this string, so it must stay identical to the name OnTintButtons;
	/// if either is renamed, the tint silently stops firing.
	/// </summary>
	private static readonly string TINT_METHOD = "OnTintButtons";
	
	private int _unitId;
	/// <summary>
	/// Each entry is an object[] whose element 0 is an EquipmentButtonRowData. Every method that
	/// edits a row reads it out of slot 0, changes it and writes it back so that the next
	/// SetDataList sees the change.
	/// </summary>
	private List<object[]> _equipmentRowData = new List<object[]>();
	private Equipment _currentEquipment;
	
	private Mode _mode;
	public Mode SelectMode 
	{
		get { return _mode; }
		set { _mode = value; }
	}
	
	public UIAtlas EquipmentAtlas { get; set; }
	
	public Equipment SelectedEquipment { get { return _currentEquipment; } }
	
	// maintain a list of the equipment that has been assigned
	private List<int> _assignedEquipment = new List<int>(4);
	/// <summary>
	/// The setter stores the given list itself rather than a copy, so later equip changes edit the
	/// caller's list.
	/// </summary>
	public List<int> AssignedEquipmentList 
	{ 
		get { return _assignedEquipment; }
		set 
		{
			_assignedEquipment = value;
			// Each id is sorted into its type's equipped-id field. If two ids share a type, the
			// later one wins. Types missing from the list keep their earlier id.
			foreach (int equipmentId in _assignedEquipment)
			{
				Equipment equipment = (_mediator as Belvevik.Kotr.View.Shared.Mediators.EquipmentSelectWidgetMediator).GetEquipmentFromId(equipmentId);
				if (equipment.Type == EquipmentType.WEAPON)
				{
					_currentlyEquippedWeaponId = equipmentId;
				}
				else if (equipment.Type == EquipmentType.ARMOUR)
				{
					_currentlyEquippedArmourId = equipmentId;
				}
				else if (equipment.Type == EquipmentType.SHIELD)
				{
					_currentlyEquippedShieldId = equipmentId;
				}
				else if (equipment.Type == EquipmentType.BAG)
				{
					_currentlyEquippedBagId = equipmentId;
				}
			}
		}
	}
	/// <summary>
	/// These start at 0 and are the ids UpdateAssignedEquipment looks for when a new item of the
	/// same type replaces an old one.
	/// </summary>
	private int _currentlyEquippedWeaponId;
	private int _currentlyEquippedArmourId;
	private int _currentlyEquippedShieldId;
	private int _currentlyEquippedBagId;
	
	#region Widget Properties
	
	/// <summary>
	/// Returns true for an empty list and false as soon as any assigned item is still locked.
	/// </summary>
	public bool SelectedEquipmentUnlocked
	{
		get 
		{
			foreach (int equipmentId in _assignedEquipment)
			{
				if (!(_mediator as Belvevik.Kotr.View.Shared.Mediators.EquipmentSelectWidgetMediator).IsUnlocked(equipmentId))
				{
					return false;
				}
			}
			
			return true;
		}
	}

	/// <summary>
	/// Sums EquipmentPoints over the assigned items; for example, items worth 3 and 5 give 8, and
	/// an empty list gives 0.
	/// </summary>
	public int SelectedEquipmentWeight
	{
		get
		{
			int totalWeight = 0;
			foreach (int equipmentId in _assignedEquipment)
			{
				var equipment = (_mediator as Belvevik.Kotr.View.Shared.Mediators.EquipmentSelectWidgetMediator).GetEquipmentFromId(equipmentId);
				totalWeight = totalWeight + equipment.EquipmentPoints;
			}
			return totalWeight;
		}
	}
	#endregion
	
	public UnitStats GetAssignedEquipmentStats(int unitId)
	{
		return (_mediator as Belvevik.Kotr.View.Shared.Mediators.EquipmentSelectWidgetMediator).GetUnitStatsWithEquipment(unitId, AssignedEquipmentList);
	}
	
	public void SetupScrollList()
	{
		int dragWidth = _bg.width;
		int dragHeight = _bg.height;
		UIPanel panel = _scrollListWidget.GetClippingPanel();

		// The clip range is centre x, centre y, width, height. A 400x300 background gives a centre
		// of (200, -150), so the clipped area runs right and down from the panel origin.
		panel.clipRange = new Vector4(dragWidth * 0.5f, -dragHeight * 0.5f, dragWidth, dragHeight);

		BoxCollider boxCollider = _scrollListWidget.GetTouchBoxCollider();

		boxCollider.size = new Vector3(dragWidth, dragHeight, 0);

		// The touch collider uses the same size and centre as the clip range, so drags register
		// over exactly the visible area.
		boxCollider.center = new Vector3(dragWidth * 0.5f, -dragHeight * 0.5f, -1f);

		_scrollListWidget.ScrollDirection = DigitScrollList.Direction.Vertical;
		_scrollListWidget.WidgetName = EQUIPMENT_BUTTON_ROW_ID;
		
		// Direction and widget name are set before Init, and the item objects are read only after
		// it.
		_scrollListWidget.Init();
		
		List<GameObject> allItemGameObjects = _scrollListWidget.GetWidgetGameObjects();
		
		// cascade the widget clipping
		foreach (GameObject obj in allItemGameObjects)
		{
			EquipmentButtonRow rowItem = obj.GetComponent<EquipmentButtonRow>();
			UIPanel[] equipItemPanels = rowItem.GetButtonPanels();
			for (int i = 0; i < equipItemPanels.Length; ++i)
			{
				// Each tile panel clips against the drag panel, so tiles scrolled outside it are
				// cut off.
				equipItemPanels[i].cascadeClipping = true;
				equipItemPanels[i].parentClippingPanel = _dragPanel.panel;
			}
		}
	}
	
	protected override void Awoken()
	{
		base.Awoken();
		
		// Created here, before Start runs SetupScrollList.
		_scrollListWidget = _scrollListHolder.InstantiatePrefab<DigitScrollList>();
	}
	
	private void Start()
	{
		SetupScrollList();
	}
	
	#region IWidget Implementation
	public void InitWidgetMediator() 
	{
		_mediator = new Belvevik.Kotr.View.Shared.Mediators.EquipmentSelectWidgetMediator(this);
		_mediator.RegisterEvents();
		// UpdateInterval is set together with the mediator.
		UpdateInterval = 1.0f;
	}
	
	public void DestroyWidgetMediator() 
	{
		RemoveMediator();
	}
	#endregion
	
	public int UnitId
	{
		get { return _unitId; }
		set { UpdateUnitId(value); }
	}
	
	private void UpdateUnitId(int newUnitId)
	{
		_unitId = newUnitId;
		// The selection is cleared before the rows are rebuilt, so no tile from the previous unit
		// stays selected.
		_currentEquipment = null;
		
		List<Equipment> weaponEquip = (_mediator as Belvevik.Kotr.View.Shared.Mediators.EquipmentSelectWidgetMediator).GetEquipmentForTroop(_unitId, EquipmentType.WEAPON);
		List<Equipment> armourEquip = (_mediator as Belvevik.Kotr.View.Shared.Mediators.EquipmentSelectWidgetMediator).GetEquipmentForTroop(_unitId, EquipmentType.ARMOUR);
		List<Equipment> shieldEquip = (_mediator as Belvevik.Kotr.View.Shared.Mediators.EquipmentSelectWidgetMediator).GetEquipmentForTroop(_unitId, EquipmentType.SHIELD);
		List<Equipment> bagEquip = (_mediator as Belvevik.Kotr.View.Shared.Mediators.EquipmentSelectWidgetMediator).GetEquipmentForTroop(_unitId, EquipmentType.BAG);
		
		// For example, 3 weapons, 2 armours, no shields and 1 bag give maxSlots 3 and a total of
		// 6. Row 2 then shows a weapon and an armour, row 3 only a weapon, and every shield slot
		// is invisible.
		int maxSlots = Math.Max(weaponEquip.Count, Math.Max(armourEquip.Count, Math.Max(shieldEquip.Count, bagEquip.Count)));
		int totalUnlockedEquipment = weaponEquip.Count + armourEquip.Count + shieldEquip.Count + bagEquip.Count;
		
		// Tweens still running from the previous rows are stopped before the data is replaced.
		CancelTint();
		
		_equipmentRowData.Clear();
		
		for (int i = 0; i < maxSlots; ++i)
		{
			EquipmentButtonRowData row = new EquipmentButtonRowData();
			
			// Levels are 1-based: list index 0 becomes level 1.
			row.level = i + 1;

			UpdateEquipDataForLevel(row.level, ref row.weaponData, i < weaponEquip.Count ? weaponEquip[i] : null);
			UpdateEquipDataForLevel(row.level, ref row.armourData, i < armourEquip.Count ? armourEquip[i] : null);
			UpdateEquipDataForLevel(row.level, ref row.shieldData, i < shieldEquip.Count ? shieldEquip[i] : null);
			UpdateEquipDataForLevel(row.level, ref row.bagData, i < bagEquip.Count ? bagEquip[i] : null);

			_equipmentRowData.Add(new object[] { row });
		}
		
		// With no equipment, maxSlots is 0 and the list is empty, so the first-row lookup in
		// SelectFirstAvailableEquipment would have no row. Selection happens before SetDataList so
		// that the chosen flag is part of the data pushed.
		if (SelectMode == Mode.RESEARCH && totalUnlockedEquipment > 0)
		{
			SelectFirstAvailableEquipment();
		}
		else if (SelectMode == Mode.EQUIPPING && totalUnlockedEquipment > 0)
		{
			SelectFirstAvailableEquippedEquipment();
		}
		
		_scrollListWidget.SetDataList(_equipmentRowData);
		
		if (SelectMode == Mode.RESEARCH)
		{
			// kick off the tint
			ScheduleTint();
		}
	}
	
	private void TintUpgradeableButtons()
	{
		const float ANIM_DELTA = 0.25f;
		// Upgradeable tiles get staggered delays in row order, then weapon, armour, shield, bag
		// order. For example, an upgradeable weapon and bag in row 1 and an armour in row 2 get
		// 0.25, 0.5 and 0.75 seconds.
		float currentDelay = ANIM_DELTA;
		
		for (int i = 0; i < _equipmentRowData.Count; ++i)
		{
			object[] dataRow = _equipmentRowData[i];
			EquipmentButtonRowData data = (EquipmentButtonRowData) dataRow[0];
			
			if (data.weaponData.upgradeable)
			{
				data.weaponData.doTint = true;
				data.weaponData.tintDelay = currentDelay;
				currentDelay += ANIM_DELTA;
			}
			if (data.armourData.upgradeable)
			{
				data.armourData.doTint = true;
				data.armourData.tintDelay = currentDelay;
				currentDelay += ANIM_DELTA;
			}
			if (data.shieldData.upgradeable)
			{
				data.shieldData.doTint = true;
				data.shieldData.tintDelay = currentDelay;
				currentDelay += ANIM_DELTA;
			}
			if (data.bagData.upgradeable)
			{
				data.bagData.doTint = true;
				data.bagData.tintDelay = currentDelay;
				currentDelay += ANIM_DELTA;
			}
			
			dataRow[0] = data;
		}
	}
	
	private void ResetTintData()
	{
		// OnTintButtons calls this only after SetDataList has received the tinted rows; it runs
		// each row's ResetTint and stores the result back.
		for (int i = 0; i < _equipmentRowData.Count; ++i)
		{
			object[] dataRow = _equipmentRowData[i];
			EquipmentButtonRowData data = (EquipmentButtonRowData) dataRow[0];
			data.ResetTint();
			dataRow[0] = data;
		}
	}
	
	private void SelectFirstAvailableEquipment()
	{
		// Only row 0 is checked. It holds index 0 of every type list, so whenever any list is
		// non-empty it has a visible tile. The search order is weapon, armour, shield, then bag.
		EquipmentButtonRowData row = (EquipmentButtonRowData) _equipmentRowData[0][0];
		if (row.weaponData.visible)
		{
			row.weaponData.selected = true;
			_currentEquipment = row.weaponData.equipment;
		}
		else if (row.armourData.visible)
		{
			row.armourData.selected = true;
			_currentEquipment = row.armourData.equipment;
		}
		else if (row.shieldData.visible)
		{
			row.shieldData.selected = true;
			_currentEquipment = row.shieldData.equipment;
		}
		else if (row.bagData.visible)
		{
			row.bagData.selected = true;
			_currentEquipment = row.bagData.equipment;
		}
		
		// maintain data consistency for the first row
		_equipmentRowData[0][0] = row;
		
		// notify widget listeners which equipment is selected
		NotifyEquipmentSelected();
	}
	
	private void UpdateEquipDataForLevel(int level, ref EquipmentButtonData data, Equipment equipment)
	{
		// An empty slot only gets visible = false; its other fields keep the defaults of the newly
		// created row.
		data.visible = equipment != null;
		
		if (data.visible)
		{
			data.level = level;
			data.upgradeable = IsUpgradeable(equipment);
			data.unlocked = IsUnlocked(equipment.Id);
			data.equipment = equipment;
			data.equipmentAtlas = EquipmentAtlas;
			data.onClick = HandleEquipmentClick;
			data.researching = (_mediator as Belvevik.Kotr.View.Shared.Mediators.EquipmentSelectWidgetMediator).IsEquipmentResearching(equipment.Id);
			data.researchProgress = (_mediator as Belvevik.Kotr.View.Shared.Mediators.EquipmentSelectWidgetMediator).GetEquipmentResearchProgress(equipment.Id);
			data.highlightLocked = (SelectMode == Mode.EQUIPPING); // highlight locked items only in the equip screen
			
			if (SelectMode == Mode.RESEARCH)
			{
				// This is reached only from UpdateUnitId after _currentEquipment was cleared, so
				// it is false there. SelectFirstAvailableEquipment sets the selection afterwards.
				data.selected = _currentEquipment != null && _currentEquipment.Id == equipment.Id;
				data.isEquippable = false;
				data.equipped = false;
			}
			else if (SelectMode == Mode.EQUIPPING)
			{
				// In EQUIPPING mode, selected is left untouched here and a tile counts as equipped
				// when its id is in the assigned list.
				data.isEquippable = true;
				// check if this equipment is in the already assigned list
				for (int i = 0; i < _assignedEquipment.Count; i++)
				{
					if (equipment.Id == _assignedEquipment[i])
					{
						data.equipped = true;
					}
				}
			}
		}
	}
	
	public void UpdateUnlockedEquipment()
	{
		// A unit id of 0 is treated as no unit, and nothing is rebuilt.
		if (_unitId != 0)
		{
			UpdateUnitId(_unitId);
		}
	}
	
	public void ScrollToStart()
	{
	}
	
	public void NotifyEquipmentComplete(int equipmentId)
	{
		// reset any researching status of the button
		for (int i = 0; i < _equipmentRowData.Count; ++i)
		{
			object[] dataRow = _equipmentRowData[i];
			EquipmentButtonRowData data = (EquipmentButtonRowData) dataRow[0];
			// The else-if chain clears at most one tile per row, matching the first type that has
			// this id.
			if (data.weaponData.equipment != null && data.weaponData.equipment.Id == equipmentId)
			{
				data.weaponData.researching = false;
				data.weaponData.researchProgress = 0.0f;
			}
			else if (data.armourData.equipment != null && data.armourData.equipment.Id == equipmentId)
			{
				data.armourData.researching = false;
				data.armourData.researchProgress = 0.0f;
			}
			else if (data.shieldData.equipment != null && data.shieldData.equipment.Id == equipmentId)
			{
				data.shieldData.researching = false;
				data.shieldData.researchProgress = 0.0f;
			}
			else if (data.bagData.equipment != null && data.bagData.equipment.Id == equipmentId)
			{
				data.bagData.researching = false;
				data.bagData.researchProgress = 0.0f;
			}
			dataRow[0] = data;
		}
		
		_scrollListWidget.SetDataList(_equipmentRowData);
		// A 0.5 s tint follows the refresh even when the mode is EQUIPPING, where OnTintButtons
		// does nothing.
		ScheduleTint();
	}
	
	private void ScheduleTint()
	{
		// Each call queues its own delayed invoke, so two calls within 0.5 s tint twice.
		Invoke(TINT_METHOD, 0.5f);
	}
	
	private void OnTintButtons()
	{
		if (SelectMode == Mode.RESEARCH)
		{
			TintUpgradeableButtons();
			_scrollListWidget.SetDataList(_equipmentRowData);
			ResetTintData();
		}
		else if (SelectMode == Mode.EQUIPPING)
		{
		}
	}
	
	private void CancelTint()
	{
		List<GameObject> allItemGameObjects = _scrollListWidget.GetWidgetGameObjects();
		foreach (GameObject obj in allItemGameObjects)
		{
			EquipmentButtonRow rowItem = obj.GetComponent<EquipmentButtonRow>();
			rowItem.StopRunningTintTweens();
		}
	}

	public void UpdatePendingEquipmentResearch(List<QueueItem> researchQueue)
	{
		// Every queue item is compared with every tile. Matching tiles are marked as researching
		// with the item's progress, and tiles without a queue entry keep whatever state they had.
		foreach (QueueItem item in researchQueue)
		{
			for (int i = 0; i < _equipmentRowData.Count; ++i)
			{
				object[] dataRow = _equipmentRowData[i];
				EquipmentButtonRowData data = (EquipmentButtonRowData) dataRow[0];
				UpdatePendingEquipmentButton(item, ref data.weaponData);
				UpdatePendingEquipmentButton(item, ref data.armourData);
				UpdatePendingEquipmentButton(item, ref data.shieldData);
				UpdatePendingEquipmentButton(item, ref data.bagData);
				dataRow[0] = data;
			}
		}
		
		_scrollListWidget.SetDataList(_equipmentRowData);
	}
	
	private void UpdatePendingEquipmentButton(QueueItem queueItem, ref EquipmentButtonData data)
	{
		if (data.equipment != null && data.equipment.Id == queueItem.ItemId)
		{
			data.researching = true;
			data.researchProgress = queueItem.Progress;
		}
	}
	
	#region Callback for select an equipment item
	
	private void SelectEquipment(EquipmentStatusButton button)
	{
		if (SelectMode == Mode.RESEARCH)
		{
			foreach (object[] dataRow in _equipmentRowData)
			{
				EquipmentButtonRowData rowData = (EquipmentButtonRowData) dataRow[0];
				
				// only for the equipment that was selected, set flag to indicate so
				// this is so that we can e.g. (only) update the equipment type icons
				if (rowData.level == button.Level)
				{
					rowData.SetSelectedResearch(button.EquipmentType);
				}
				else
				{
					rowData.UnselectResearch();
				}
				dataRow[0] = rowData;
		    }
			
			_scrollListWidget.SetDataList(_equipmentRowData);
			
			// this is the new equipment that we're currently equipping
			_currentEquipment = button.Equipment;
			// send the notification
			NotifyEquipmentSelected();
		}
		else if (SelectMode == Mode.EQUIPPING)
		{
			for (int i = 0; i < _equipmentRowData.Count; i++ )
			{
				object[] dataRow = _equipmentRowData[i];
				EquipmentButtonRowData rowData = (EquipmentButtonRowData) dataRow[0];
				// Every row holding the clicked id triggers a full radio pass over all rows plus
				// an update of the equipped id for that type.
				if (rowData.Contains(button.Equipment.Id))
				{
					RadioSelectAndEquipButtons(button.Equipment.Id, button.Equipment.Type, rowData.level);
					if (button.Equipment.Type == EquipmentType.WEAPON)
					{
						UpdateAssignedEquipment(ref _currentlyEquippedWeaponId, button.Equipment.Id);
					}
					else if (button.Equipment.Type == EquipmentType.ARMOUR)
					{
						UpdateAssignedEquipment(ref _currentlyEquippedArmourId, button.Equipment.Id);
					}
					else if (button.Equipment.Type == EquipmentType.SHIELD)
					{
						UpdateAssignedEquipment(ref _currentlyEquippedShieldId, button.Equipment.Id);
					}
					else if (button.Equipment.Type == EquipmentType.BAG)
					{
						UpdateAssignedEquipment(ref _currentlyEquippedBagId, button.Equipment.Id);
					}
				}
			}
			_scrollListWidget.SetDataList(_equipmentRowData);
			
			// this is the new equipment that we're currently equipping
			_currentEquipment = button.Equipment;
			// send the notification
			NotifyEquipmentSelected();
		}
	}
	
	/// <summary>
	/// Swaps the old id for the new one at the same list position; if the old id is not in the
	/// list, the new id is appended instead.
	/// </summary>
	private void UpdateAssignedEquipment(ref int equipmentId, int newEquipmentId)
	{
		int ind = _assignedEquipment.IndexOf(equipmentId);
		equipmentId = newEquipmentId;
		if (ind < 0)
		{
			_assignedEquipment.Add(newEquipmentId);
		}
		else
		{
			_assignedEquipment[ind] = newEquipmentId;
		}
	}
	
	private void RadioSelectAndEquipButtons(int newlySelectedButtonId, EquipmentType type, int levelSelected)
	{
		for (int i = 0; i < _equipmentRowData.Count; ++i)
		{
			object[] dataRow = _equipmentRowData[i];
			EquipmentButtonRowData data = (EquipmentButtonRowData) dataRow[0];
			data.RadioSelectButtons(newlySelectedButtonId);
			// The equip state for the clicked type is set on the clicked level's row and cleared
			// on the others.
			data.SetEquipButtons(type, levelSelected == data.level);
			dataRow[0] = data;
		}
	}
	
	private void NotifyEquipmentSelected()
	{
		// Nothing is raised when there is no listener or no current equipment.
		if (onEquipmentSelected != null && _currentEquipment != null)
		{
			onEquipmentSelected(IsUnlocked(_currentEquipment.Id),
			                    IsResearching(_currentEquipment.Id),
			                    IsUpgradeable(_currentEquipment),
			                    _currentEquipment);
		}
	}
	
	private void HandleEquipmentClick(GameObject go)
	{
		// The clicked object must carry an EquipmentStatusButton, since SelectEquipment reads its
		// Level, EquipmentType and Equipment.
		SelectEquipment(go.GetComponent<EquipmentStatusButton>());
	}
	
	#endregion
	
	#region Mediator access
	
	private bool IsResearching(int equipmentId)
	{
		return (_mediator as Belvevik.Kotr.View.Shared.Mediators.EquipmentSelectWidgetMediator).IsEquipmentResearching(equipmentId);
	}
	
	private bool IsUnlocked(int equipmentId)
	{
		return (_mediator as Belvevik.Kotr.View.Shared.Mediators.EquipmentSelectWidgetMediator).IsUnlocked(equipmentId);
	}
	
	private bool IsUpgradeable(Equipment equipment)
	{
		return (_mediator as Belvevik.Kotr.View.Shared.Mediators.EquipmentSelectWidgetMediator).IsUpgradeable(equipment);
	}
	
	#endregion
	
}
