using System;
using System.Collections.Generic;

using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Shared.Mediators;
using Belvevik.Kotr.View.Shared.Mil2;
using Belvevik.Shared.UI;
using Belvevik.Shared.UI.API;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;

using UnityEngine;
using Resources = Belvevik.Kotr.Model.Resources;

public partial class EquipmentGrid : MediatedUi, IMediatedWidget
{
	/// <summary>
	/// delegate for when equipment is selected
	/// </summary>
	/// <param name="state">Equip, Unequip</param>
	/// <param name="unlocked">unlocked or needs to be researched</param>
	/// <param name="equipment">the equipment</param>
	public delegate void EquipmentSelectedDelegate(bool state, bool unlocked, bool researching, Equipment equipment);

	/// <summary>
	/// UNSET is the starting value, so the first SetInfoColumnMode call is never skipped.
	/// </summary>
	private enum InfoColumnViewMode
	{
		UNSET,
		MESSAGE,
		COST_AND_RESEARCH,
		RESEARCH_IN_PROGRESS,
		STATS_AND_WEIGHT
	}

	/// <summary>
	/// This is the number of tiers per row. It sizes the header and button arrays and the loops
	/// over them.
	/// </summary>
	private const int MAX_UPGRADES = 6;

	[SerializeField]
	private DigitWidgetContainer	_gridHolder;

	[SerializeField]
	private DigitWidgetContainer	_infoColumn;

	[SerializeField]
	private Divider					_verticalDivider;

	[SerializeField]
	private UIPanel					_sizePanelForContainer;

	[SerializeField]
	private UIPanel 				_clippingPanel;

	[SerializeField]
	private UISprite				_overlay;

	/// <summary>
	/// a bit hacky, but the buttons take care of checking if there's chevrons, 
	/// and the actual scrollbar needs chevrons to know when it should disappear or not
	/// </summary>
	[SerializeField]
	private UIScrollBar				_scrollBar;

	//num Row
	private DigitWidgetContainer	_numbersRow;

	////Weapons Row
	//icon at the front
	private DigitWidgetContainer	_weaponRow;

	private CenteredSpriteContainerFixedSize[]				_headers;

	private CenteredSpriteContainerFixedSize 				_weaponIcon;
	private EquipmentStatusButton[] 						_weaponButtons;

	//Armor Row
	private CenteredSpriteContainerFixedSize 				_armourIcon;
	private EquipmentStatusButton[]							_armourButtons;
	private DigitWidgetContainer							_armourRow;

	//Shield Row
	private CenteredSpriteContainerFixedSize 				_shieldIcon;
	private EquipmentStatusButton[]							_shieldButtons;
	private DigitWidgetContainer							_shieldRow;

	// bag row
	private CenteredSpriteContainerFixedSize 				_bagIcon;
	private EquipmentStatusButton[]							_bagButtons;
	private DigitWidgetContainer							_bagRow;

	//dividers
	private Divider											_weaponsArmourDivider;
	private Divider											_ArmourShieldDivider;
	private Divider											_ShieldBagDivider;

	//equipment Info
	private EquipmentInfoDisplay							_equipmentInfoDisplay;

	//divider
	private Divider 										_infoDivider;

	//equipment message (for equipped already or unlocked message)
	private EquipmentMessage								_equipmentMessage;

	//equipment cost
	private ResourcesWidget									_equipmentCost;

	//divider 
	private Divider											_costDivider;

	//research button
	private TimeButton										_researchButton;

	//researching (time and button to skip)
	private ResearchInProgress								_researchInProgress;

	//equipment stat mods
	private EquipmentStats									_equipmentStats;

	//divider
	private Divider											_statsDivider;

	//equipment weight
	private ArmyPoints										_equipmentWeight;

	private UIAtlas 										_equipmentAtlas;

	private IUIStateManager									_stateManager;
	

	//toggle lists for switching view modes...
	private List<DigitWidgetContainer.GameObjectBoolCombo>	_infoAndMessage;
	private List<DigitWidgetContainer.GameObjectBoolCombo>	_infoCostAndResearch;
	private List<DigitWidgetContainer.GameObjectBoolCombo>	_infoResearching;
	private List<DigitWidgetContainer.GameObjectBoolCombo>	_infoStatsWeight;

	/// <summary>
	/// These are the ids of unlocked equipment, used for equip and prerequisite checks.
	/// </summary>
	private int[]											_unlockedEquipment;
	/// <summary>
	/// A slot id of 0 means nothing is equipped in that slot.
	/// </summary>
	private int												_currentlyEquippedWeapon;
	private int												_currentlyEquippedArmour;
	private int												_currentlyEquippedShield;
	private int												_currentlyEquippedBag;

	private InfoColumnViewMode								_viewMode;

	private Resources										_resources;
	private Equipment										_currentEquipment;

	private EquipmentSelectedDelegate						_onEquipmentSelected;

	/// <summary>
	/// the current equipped weapon's level.
	/// </summary>
	/// <value>The currently equipped weapon level.</value>
	public int CurrentlyEquippedWeaponLevel {
		// These level getters cast the mediator created in InitWidgetMediator, which runs in
		// Awake. Before that the cast gives null.
		get { return (_mediator as EquipmentGridMediator).GetEquipmentLevelFromId(_currentlyEquippedWeapon); }
	}

	/// <summary>
	/// the current equipped armour's level.
	/// </summary>
	/// <value>The currently equipped armour level.</value>
	public int CurrentlyEquippedArmourLevel {
		get { return (_mediator as EquipmentGridMediator).GetEquipmentLevelFromId(_currentlyEquippedArmour); }
	}

	/// <summary>
	/// the current equipped sheild's level.
	/// </summary>
	/// <value>The currently equipped shield level.</value>
	public int CurrentlyEquippedShieldLevel {
		get { return (_mediator as EquipmentGridMediator).GetEquipmentLevelFromId(_currentlyEquippedShield); }
	}
	
	/// <summary>
	/// the current equipped bag's level.
	/// </summary>
	/// <value>The currently equipped bag level.</value>
	public int CurrentlyEquippedBagLevel {
		get { return (_mediator as EquipmentGridMediator).GetEquipmentLevelFromId(_currentlyEquippedBag); }
	}
	
	/// <summary>
	/// The total armour weight of all equipment of all slots
	/// </summary>
	/// <value>The current equipment weight.</value>
	public int CurrentEquipmentWeight { get; private set; }
	
	/// <summary>
	/// The id of all the equipments equipped here.
	/// </summary>
	/// <value>The current equipment on slot. can get and set. sort of.
	/// when setting, it takes the ids, and then iterates through the 
	/// upgrade arrays for each equipment id and assigns that to their proper slots
	/// </value>
	public List<int> CurrentEquipmentOnSlot { 
		// The ids come out in the order weapon, armour, shield, bag. Empty slots (0) are left out,
		// so the list holds 0 to 4 entries.
		get 
		{
			List<int> ret = new List<int>();

			if (_currentlyEquippedWeapon != 0)
			{
				ret.Add(_currentlyEquippedWeapon);
			}
			
			if (_currentlyEquippedArmour != 0)
			{
				ret.Add(_currentlyEquippedArmour);
			}
			
			if (_currentlyEquippedShield != 0)
			{
				ret.Add(_currentlyEquippedShield);
			}
			
			if (_currentlyEquippedBag != 0)
			{
				ret.Add(_currentlyEquippedBag);
			}
			
			return ret;
		} 
		// Every slot and the weight are reset first, so ids left out of the list leave their slot
		// empty (0). Ids the mediator cannot resolve are skipped, and each resolved id adds its
		// EquipmentPoints to the weight.
		set
		{
			//reset numbers
			_currentlyEquippedWeapon = 0; 
			_currentlyEquippedArmour = 0; 
			_currentlyEquippedShield = 0; 
			_currentlyEquippedBag = 0; 
			CurrentEquipmentWeight = 0;

			//the ints are equipment indecies
			foreach (int index in value)
			{
				Equipment equipment = (_mediator as EquipmentGridMediator).GetEquipmentFromId(index);

				if (equipment != null)
				{
					switch (equipment.Type)
					{
						case EquipmentType.WEAPON:	_currentlyEquippedWeapon = index; 	CurrentEquipmentWeight += equipment.EquipmentPoints; break;
						case EquipmentType.ARMOUR:	_currentlyEquippedArmour = index;	CurrentEquipmentWeight += equipment.EquipmentPoints; break;
						case EquipmentType.SHIELD:	_currentlyEquippedShield = index;	CurrentEquipmentWeight += equipment.EquipmentPoints; break;
						case EquipmentType.BAG:		_currentlyEquippedBag = index;		CurrentEquipmentWeight += equipment.EquipmentPoints; break;
						default: break;
					}
				}
			}
		} 
	}

	/// <summary>
	/// the id of the unit on this menu, strictly informational
	/// </summary>
	/// <value>The unit identifier.</value>
	public int UnitId { 
		get
		{
			return _unitId;
		}
		set
		{
			UpdateUnitId(value);
		}
	}

	/// <summary>
	/// set to true if kotr army equipping menu, used to set the 
	/// info display to default mode, likely STATS_AND_WEIGHT, because that's the only one that wont look bad
	/// </summary>
	/// <value><c>true</c> if equipping; otherwise, <c>false</c>.</value>
	public bool Equipping { get; set; }

	/// <summary>
	/// The max weight you can equip on a unit here, set by armyscreen
	/// </summary>
	/// <value>The max equipment weight for unit.</value>
	public int MaxEquipmentWeightForUnit { get; private set; }

	private List<int>	_equipmentBeingShown = new List<int>();
	private int 		_unitId;

	/// <summary>
	/// Sets the width of the draggable scroll area, and adjust dependant other locations. if you dun want it there - dont use this function
	/// </summary>
	/// <value>The width of the scroll area.</value>
	public int ScrollAreaWidth
	{ 
		set
		{
			// The clip range is centre x, centre y, width, height. The centre x is half the width
			// so the region starts at x = 0. For example, 600 gives a centre of 300 and a width of
			// 600, spanning y from 0 down to -412. Integer division drops the half pixel for odd
			// widths.
			_clippingPanel.clipRange = new Vector4(value / 2, -206f, value, 412f);
			_overlay.width = value;
			_overlay.height = 411;

			_scrollBar.background.width = value;

			_verticalDivider.transform.localPosition = new Vector3(value, 0f);

			_infoColumn.transform.localPosition = new Vector3(value + 1, 0f);

			// The full width is the scroll area, plus 1 px for the vertical divider, plus 190 px
			// for the info column, which matches the 190 given to the info dividers. For example,
			// 600 gives 791, centred at 395.5.
			float totalWidth = (float)(value + 1 + 190);
			_sizePanelForContainer.clipRange = new Vector4(totalWidth / 2f, -206f, totalWidth, 412f);
		}
	}
	
	public void InitWidgetMediator()
	{
		_mediator = new EquipmentGridMediator(this);
		
		_mediator.RegisterEvents();
		
		// The mediator is refreshed once per second.
		UpdateInterval = 1.0f;
	}
	
	public void DestroyWidgetMediator()
	{
		RemoveMediator();
	}

	protected override void Awake ()
	{
		base.Awake ();
		
		_stateManager = ClientSingleton.Instance.UIStateManager;
		
		// The asset comes back as a GameObject, and the atlas is the component on it.
		_equipmentAtlas = (ClientSingleton.Instance.AssetBundleManager.LoadAsset("ngui_atlases/equipment_atlas", typeof(UIAtlas)) as GameObject).GetComponent<UIAtlas> ();
		
		List<GameObject> rows = new List<GameObject>();
		List<GameObject> tmpArray = new List<GameObject>();

		tmpArray.Clear();

		// The 49 px left padding matches the 49 px row icons, so each numeral sits above its
		// button column.
		PaddingWidget padder = Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
		padder.name = "Left Padding";
		padder.PaddingWidthHeight = new Vector2(49, 42);
		tmpArray.Add(padder.gameObject);

		_headers = new CenteredSpriteContainerFixedSize[MAX_UPGRADES];
		for (int i = 0; i < MAX_UPGRADES; i++)
		{
			if (i != 0)
			{
				padder = Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
				padder.name = "SpacingPadder" + i;
				// The 10 px gaps match the padding between buttons in the rows below.
				padder.PaddingWidthHeight = new Vector2(10, 42);
				tmpArray.Add(padder.gameObject);
			}
			
			_headers[i] = Utilities.InstantiatePrefab("CenteredSpriteContainerFixedSize").GetComponent<CenteredSpriteContainerFixedSize>();
			_headers[i].name = "HeaderNumeral" + i;
			_headers[i].SpriteAtlas = _equipmentAtlas;
			// Sprite names run from 01 to 06 and follow MAX_UPGRADES.
			_headers[i].SpriteName = "icon_numeral_large_" + (i + 1).ToString("00");
			_headers[i].OverallWidthHeight = new Vector2(65, 42);
			
			tmpArray.Add(_headers[i].gameObject);
		}
		
		_numbersRow = Utilities.InstantiatePrefab("DigitWidgetRow").GetComponent<DigitWidgetContainer>();
		_numbersRow.AddWidgetsInOrder(tmpArray, true);
		_numbersRow.name = "NumbersRow";
		
		rows.Add(_numbersRow.gameObject);
		

		tmpArray.Clear();
			
		//handle weapon
		_weaponIcon = Utilities.InstantiatePrefab("CenteredSpriteContainerFixedSize").GetComponent<CenteredSpriteContainerFixedSize>();
		_weaponIcon.SpriteAtlas = _equipmentAtlas;
		_weaponIcon.SpriteName = "icon_18px_equipment_weapon";
		_weaponIcon.OverallWidthHeight = new Vector2(49, 65);
		
		tmpArray.Add(_weaponIcon.gameObject);

		_weaponButtons = new EquipmentStatusButton[MAX_UPGRADES];
		for (int i = 0; i < MAX_UPGRADES; i++)
		{
			if (i != 0)
			{
				PaddingWidget tmpPadding = Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
				tmpPadding.name = "WeaponPadding" + i;
				tmpPadding.PaddingWidthHeight = new Vector2(10, 65);
				tmpArray.Add(tmpPadding.gameObject);
			}
			
			_weaponButtons[i] = Utilities.InstantiatePrefab("EquipmentStatusButton").GetComponent<EquipmentStatusButton>();
			_weaponButtons[i].name = "weaponButton" + i;
			// Each button clips inside the scroll panel, and drags on it move that panel instead
			// of being swallowed by the button.
			_weaponButtons[i].GetComponent<UIPanel>().cascadeClipping = true;
			_weaponButtons[i].GetComponent<UIPanel>().parentClippingPanel = _clippingPanel;
			_weaponButtons[i].GetComponent<StatusButton>().onClick += HandleEquipmentClick;
			_weaponButtons[i].GetComponent<StatusButton>().GetDragPanelContents().draggablePanel = _clippingPanel.GetComponent<UIDraggablePanel>();

			tmpArray.Add(_weaponButtons[i].gameObject);
		}


		_weaponRow = Utilities.InstantiatePrefab("DigitWidgetRow").GetComponent<DigitWidgetContainer>();
		// The rows are laid out without animation so the grid appears in place.
		_weaponRow.AnimateReposition = false;
		_weaponRow.name = "WeaponRow";
		_weaponRow.AddWidgetsInOrder(tmpArray, true);
		
		rows.Add(_weaponRow.gameObject);
		

		PaddingWidget newWidget = Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
		newWidget.name = "AfterWeapons";
		newWidget.PaddingWidthHeight = new Vector2(10, 15);
		rows.Add(newWidget.gameObject);
		
		_weaponsArmourDivider = Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
		_weaponsArmourDivider.SpriteAtlas = _equipmentAtlas;
		rows.Add(_weaponsArmourDivider.gameObject);
		
		
		newWidget = Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
		newWidget.name = "BeforeArmour";
		newWidget.PaddingWidthHeight = new Vector2(10, 15);
		rows.Add(newWidget.gameObject);

		tmpArray.Clear();


		//armor
		
		_armourIcon = Utilities.InstantiatePrefab("CenteredSpriteContainerFixedSize").GetComponent<CenteredSpriteContainerFixedSize>();
		_armourIcon.SpriteAtlas = _equipmentAtlas;
		_armourIcon.SpriteName = "icon_18px_equipment_armor";
		_armourIcon.OverallWidthHeight = new Vector2(49, 65);
		
		tmpArray.Add(_armourIcon.gameObject);
		
		_armourButtons = new EquipmentStatusButton[MAX_UPGRADES];
		for (int i = 0; i < MAX_UPGRADES; i++)
		{
			if (i != 0)
			{
				PaddingWidget tmpPadding = Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
				tmpPadding.PaddingWidthHeight = new Vector2(10, 65);
				tmpArray.Add(tmpPadding.gameObject);
			}
			
			_armourButtons[i] = Utilities.InstantiatePrefab("EquipmentStatusButton").GetComponent<EquipmentStatusButton>();
			_armourButtons[i].name = "armourButton" + i;
			_armourButtons[i].GetComponent<UIPanel>().cascadeClipping = true;
			_armourButtons[i].GetComponent<UIPanel>().parentClippingPanel = _clippingPanel;
			_armourButtons[i].GetComponent<StatusButton>().onClick += HandleEquipmentClick;
			_armourButtons[i].GetComponent<StatusButton>().GetDragPanelContents().draggablePanel = _clippingPanel.GetComponent<UIDraggablePanel>();

			tmpArray.Add(_armourButtons[i].gameObject);
		}
		
		_armourRow = Utilities.InstantiatePrefab("DigitWidgetRow").GetComponent<DigitWidgetContainer>();
		_armourRow.AnimateReposition = false;
		_armourRow.name = "_armourRow";
		_armourRow.AddWidgetsInOrder(tmpArray, true);
		
		rows.Add(_armourRow.gameObject);
		
		
		newWidget = Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
		newWidget.name = "AfterArmour";
		newWidget.PaddingWidthHeight = new Vector2(10, 15);
		rows.Add(newWidget.gameObject);
		
		_ArmourShieldDivider = Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
		_ArmourShieldDivider.SpriteAtlas = _equipmentAtlas;
		rows.Add(_ArmourShieldDivider.gameObject);
		
		
		
		newWidget = Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
		newWidget.name = "BeforeShield";
		newWidget.PaddingWidthHeight = new Vector2(10, 15);
		rows.Add(newWidget.gameObject);

		tmpArray.Clear();

		//shield

		_shieldIcon = Utilities.InstantiatePrefab("CenteredSpriteContainerFixedSize").GetComponent<CenteredSpriteContainerFixedSize>();
		_shieldIcon.SpriteAtlas = _equipmentAtlas;
		_shieldIcon.SpriteName = "icon_18px_equipment_shield";
		_shieldIcon.OverallWidthHeight = new Vector2(49, 65);
		
		tmpArray.Add(_shieldIcon.gameObject);
		
		_shieldButtons = new EquipmentStatusButton[MAX_UPGRADES];
		for (int i = 0; i < MAX_UPGRADES; i++)
		{
			if (i != 0)
			{
				PaddingWidget tmpPadding = Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
				tmpPadding.PaddingWidthHeight = new Vector2(10, 65);
				tmpArray.Add(tmpPadding.gameObject);
			}
			
			_shieldButtons[i] = Utilities.InstantiatePrefab("EquipmentStatusButton").GetComponent<EquipmentStatusButton>();
			_shieldButtons[i].name = "shieldButton" + i;
			_shieldButtons[i].GetComponent<UIPanel>().cascadeClipping = true;
			_shieldButtons[i].GetComponent<UIPanel>().parentClippingPanel = _clippingPanel;
			_shieldButtons[i].GetComponent<StatusButton>().onClick += HandleEquipmentClick;
			_shieldButtons[i].GetComponent<StatusButton>().GetDragPanelContents().draggablePanel = _clippingPanel.GetComponent<UIDraggablePanel>();

			tmpArray.Add(_shieldButtons[i].gameObject);
		}

		_shieldRow = Utilities.InstantiatePrefab("DigitWidgetRow").GetComponent<DigitWidgetContainer>();
		_shieldRow.AnimateReposition = false;
		_shieldRow.name = "_shieldRow";
		_shieldRow.AddWidgetsInOrder(tmpArray, true);
		
		rows.Add(_shieldRow.gameObject);
		
		
		newWidget = Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
		newWidget.name = "AfterShield";
		newWidget.PaddingWidthHeight = new Vector2(10, 15);
		rows.Add(newWidget.gameObject);
		
		_ShieldBagDivider = Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
		_ShieldBagDivider.SpriteAtlas = _equipmentAtlas;
		rows.Add(_ShieldBagDivider.gameObject);
		
		
		
		newWidget = Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
		newWidget.name = "BeforeBag";
		newWidget.PaddingWidthHeight = new Vector2(10, 15);
		rows.Add(newWidget.gameObject);

		tmpArray.Clear();
		
		//bag
		
		
		_bagIcon = Utilities.InstantiatePrefab("CenteredSpriteContainerFixedSize").GetComponent<CenteredSpriteContainerFixedSize>();
		_bagIcon.SpriteAtlas = _equipmentAtlas;
		_bagIcon.SpriteName = "icon_18px_equipment_bag";
		_bagIcon.OverallWidthHeight = new Vector2(49, 65);
		
		tmpArray.Add(_bagIcon.gameObject);
		
		_bagButtons = new EquipmentStatusButton[MAX_UPGRADES];
		for (int i = 0; i < MAX_UPGRADES; i++)
		{
			if (i != 0)
			{
				PaddingWidget tmpPadding = Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
				tmpPadding.PaddingWidthHeight = new Vector2(10, 65);
				tmpArray.Add(tmpPadding.gameObject);
			}
			
			_bagButtons[i] = Utilities.InstantiatePrefab("EquipmentStatusButton").GetComponent<EquipmentStatusButton>();
			_bagButtons[i].name = "bagButton" + i;
			_bagButtons[i].GetComponent<UIPanel>().cascadeClipping = true;
			_bagButtons[i].GetComponent<UIPanel>().parentClippingPanel = _clippingPanel;
			_bagButtons[i].GetComponent<StatusButton>().onClick += HandleEquipmentClick;
			_bagButtons[i].GetComponent<StatusButton>().GetDragPanelContents().draggablePanel = _clippingPanel.GetComponent<UIDraggablePanel>();

			tmpArray.Add(_bagButtons[i].gameObject);
		}

		_bagRow = Utilities.InstantiatePrefab("DigitWidgetRow").GetComponent<DigitWidgetContainer>();
		_bagRow.AnimateReposition = false;
		_bagRow.name = "_bagRow";
		_bagRow.AddWidgetsInOrder(tmpArray, true);
		
		rows.Add(_bagRow.gameObject);
		
		
		_gridHolder.AddWidgetsInOrder(rows, true);


		rows.Clear();



		_equipmentInfoDisplay = Utilities.InstantiatePrefab("EquipmentInfoDisplay").GetComponent<EquipmentInfoDisplay>();
		rows.Add(_equipmentInfoDisplay.gameObject);

		_infoDivider = Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
		_infoDivider.SpriteAtlas = _equipmentAtlas;
		_infoDivider.SizePixelSize(160, 2, false, 190, Divider.FivePointPivot.Center);
		rows.Add(_infoDivider.gameObject);

		_equipmentMessage = Utilities.InstantiatePrefab("EquipmentMessage").GetComponent<EquipmentMessage>();
		rows.Add(_equipmentMessage.gameObject);

		_equipmentCost = Utilities.InstantiatePrefab("ResourcesWidget").GetComponent<ResourcesWidget>();
		_equipmentCost.SetFlags(true, false, false, false, false);
		_equipmentCost.SetTitle(L10NUtils.Localize("settlement_military_units_cost_label"));
		// Info widgets start hidden, and SetInfoColumnMode decides which ones show.
		_equipmentCost.gameObject.SetActive(false);
		rows.Add(_equipmentCost.gameObject);

		_costDivider = Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
		_costDivider.SpriteAtlas = _equipmentAtlas;
		_costDivider.SizePixelSize(160, 2, false, 190, Divider.FivePointPivot.Center);
		_costDivider.gameObject.SetActive(false);
		rows.Add(_costDivider.gameObject);

		_researchButton = Utilities.InstantiatePrefab("TimeButton").GetComponent<TimeButton>();
		_researchButton.GetEventListener().onClick += StartResearchingEquipment;
		_researchButton.SetButtonText(L10NUtils.Localize("equipment_screen_research"));
		_researchButton.gameObject.SetActive(false);
		rows.Add(_researchButton.gameObject);

		_researchInProgress = Utilities.InstantiatePrefab("ResearchInProgress").GetComponent<ResearchInProgress>();
		_researchInProgress.gameObject.SetActive(false);
		rows.Add(_researchInProgress.gameObject);

		_equipmentStats = Utilities.InstantiatePrefab("EquipmentStats").GetComponent<EquipmentStats>();
		_equipmentStats.gameObject.SetActive(false);
		rows.Add(_equipmentStats.gameObject);

		_statsDivider = Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
		_statsDivider.SpriteAtlas = _equipmentAtlas;
		_statsDivider.SizePixelSize(160, 2, false, 190, Divider.FivePointPivot.Center);
		_statsDivider.gameObject.SetActive(false);
		rows.Add(_statsDivider.gameObject);

		_equipmentWeight = Utilities.InstantiatePrefab("ArmyPoints").GetComponent<ArmyPoints>();
		_equipmentWeight.gameObject.SetActive(false);
		rows.Add(_equipmentWeight.gameObject);

		_infoColumn.AddWidgetsInOrder(rows, true);

		// The toggle lists need every info widget created above, so this has to come after them.
		InitToggleLists();

		InitWidgetMediator();
	}

	void Start()
	{
		// The scroll position is reset in Start, after Awake has filled the grid.
		_clippingPanel.GetComponent<UIDraggablePanel>().ResetPosition();
	}

	/// <summary>
	/// inits the toggle lists, and puts which gameobjects should by default be enabled in each list
	/// </summary>
	private void InitToggleLists()
	{
		// Each list covers all eight info widgets, so switching modes sets each one's visibility.
		_infoAndMessage = new List<DigitWidgetContainer.GameObjectBoolCombo>();
		_infoCostAndResearch = new List<DigitWidgetContainer.GameObjectBoolCombo>();
		_infoResearching = new List<DigitWidgetContainer.GameObjectBoolCombo>();
		_infoStatsWeight = new List<DigitWidgetContainer.GameObjectBoolCombo>();

		//info message
		_infoAndMessage.Add(new DigitWidgetContainer.GameObjectBoolCombo(_equipmentMessage.gameObject, true));
		_infoAndMessage.Add(new DigitWidgetContainer.GameObjectBoolCombo(_equipmentCost.gameObject, false));
		_infoAndMessage.Add(new DigitWidgetContainer.GameObjectBoolCombo(_costDivider.gameObject, false));
		_infoAndMessage.Add(new DigitWidgetContainer.GameObjectBoolCombo(_researchButton.gameObject, false));
		_infoAndMessage.Add(new DigitWidgetContainer.GameObjectBoolCombo(_researchInProgress.gameObject, false));
		_infoAndMessage.Add(new DigitWidgetContainer.GameObjectBoolCombo(_equipmentStats.gameObject, false));
		_infoAndMessage.Add(new DigitWidgetContainer.GameObjectBoolCombo(_statsDivider.gameObject, false));
		_infoAndMessage.Add(new DigitWidgetContainer.GameObjectBoolCombo(_equipmentWeight.gameObject, false));

		//info cost/research button
		_infoCostAndResearch.Add(new DigitWidgetContainer.GameObjectBoolCombo(_equipmentMessage.gameObject, false));
		_infoCostAndResearch.Add(new DigitWidgetContainer.GameObjectBoolCombo(_equipmentCost.gameObject, true));
		_infoCostAndResearch.Add(new DigitWidgetContainer.GameObjectBoolCombo(_costDivider.gameObject, true));
		_infoCostAndResearch.Add(new DigitWidgetContainer.GameObjectBoolCombo(_researchButton.gameObject, true));
		_infoCostAndResearch.Add(new DigitWidgetContainer.GameObjectBoolCombo(_researchInProgress.gameObject, false));
		_infoCostAndResearch.Add(new DigitWidgetContainer.GameObjectBoolCombo(_equipmentStats.gameObject, false));
		_infoCostAndResearch.Add(new DigitWidgetContainer.GameObjectBoolCombo(_statsDivider.gameObject, false));
		_infoCostAndResearch.Add(new DigitWidgetContainer.GameObjectBoolCombo(_equipmentWeight.gameObject, false));

		//info research progress
		_infoResearching.Add(new DigitWidgetContainer.GameObjectBoolCombo(_equipmentMessage.gameObject, false));
		_infoResearching.Add(new DigitWidgetContainer.GameObjectBoolCombo(_equipmentCost.gameObject, false));
		_infoResearching.Add(new DigitWidgetContainer.GameObjectBoolCombo(_costDivider.gameObject, false));
		_infoResearching.Add(new DigitWidgetContainer.GameObjectBoolCombo(_researchButton.gameObject, false));
		_infoResearching.Add(new DigitWidgetContainer.GameObjectBoolCombo(_researchInProgress.gameObject, true));
		_infoResearching.Add(new DigitWidgetContainer.GameObjectBoolCombo(_equipmentStats.gameObject, false));
		_infoResearching.Add(new DigitWidgetContainer.GameObjectBoolCombo(_statsDivider.gameObject, false));
		_infoResearching.Add(new DigitWidgetContainer.GameObjectBoolCombo(_equipmentWeight.gameObject, false));

		//info mode
		_infoStatsWeight.Add(new DigitWidgetContainer.GameObjectBoolCombo(_equipmentMessage.gameObject, false));
		_infoStatsWeight.Add(new DigitWidgetContainer.GameObjectBoolCombo(_equipmentCost.gameObject, false));
		_infoStatsWeight.Add(new DigitWidgetContainer.GameObjectBoolCombo(_costDivider.gameObject, false));
		_infoStatsWeight.Add(new DigitWidgetContainer.GameObjectBoolCombo(_researchButton.gameObject, false));
		_infoStatsWeight.Add(new DigitWidgetContainer.GameObjectBoolCombo(_researchInProgress.gameObject, false));
		_infoStatsWeight.Add(new DigitWidgetContainer.GameObjectBoolCombo(_equipmentStats.gameObject, true));
		_infoStatsWeight.Add(new DigitWidgetContainer.GameObjectBoolCombo(_statsDivider.gameObject, true));
		_infoStatsWeight.Add(new DigitWidgetContainer.GameObjectBoolCombo(_equipmentWeight.gameObject, true));
	}


	#region ui handling

	private void ResearchSpeedupButtonClicked(GameObject go)
	{
		if(SettlementService.GetCurrentResources().PremiumCurrency >= (_mediator as EquipmentGridMediator).GetSpeedupCost(_currentEquipment.Id)) {
			(_mediator as EquipmentGridMediator).SpeedupResearch(
				(_mediator as EquipmentGridMediator).GetResearchTaskId(_currentEquipment.Id));
		}
		else {
			Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("get_gold_title"), L10NUtils.Localize("get_gold_body"));
		}
	}

	private void HandleEquipmentClick(GameObject go)
	{
		SelectEquipment(go.GetComponent<EquipmentStatusButton>().Equipment, go);
	}

	#endregion ui handling



	#region methods

	public void UpdateUnlockedEquipment (int[] newUnlockedArray)
	{
		_unlockedEquipment = newUnlockedArray;
		
		// A unit id of 0 means no unit, and the layout is not rebuilt for it. Otherwise the unit
		// is reapplied so the buttons reflect the new unlocked list.
		if (_unitId != 0)
		{
			UpdateUnitId(_unitId);
		}
	}

	/// <summary>
	/// Select the equipment functionality
	/// this is the most important/complicated function on the screen.
	/// decides everything about what to display in the bottom left area, what to disable, and what the equipping status of the unit should look like
	/// </summary>
	/// <param name="equipment">Equipment.</param>
	/// <param name="button">Button.</param>
	private void SelectEquipment(Equipment equipment, GameObject button)
	{
		_equipmentInfoDisplay.SetData(equipment);

		bool unlocked = false;
		bool state = false; //equip/unequip
		bool researching = false;

		//see if its unlocked and store it in unlocked bool variable
		for (int i = 0; i < _unlockedEquipment.Length; i++)
		{
			if (_unlockedEquipment[i] == equipment.Id)
			{
				unlocked = true;
				break;
			}
		}

		//if really equipping (from army status, stations and garrisons)
		//then get its descriptions
		//else just display its name and cost and description about how to research it
		if (Equipping)
		{

			SetInfoColumnMode(InfoColumnViewMode.STATS_AND_WEIGHT);

			bool statLeft = false;
			string leftStat = string.Empty;
			int leftStatValue = 0;
			string centerStat = string.Empty;
			int centerStatValue = 0;

			// The first non-zero modifier, in the order attack, hit points, carry, speed, goes to
			// the left stat. Each later one overwrites the centre stat. For example, attack 5,
			// armour 3 and speed 2 show attack 5 on the left and speed 2 in the centre.
			if (equipment.AttackMod != 0)
			{
				statLeft = true;
				leftStat = L10NUtils.Localize("stats_attack_label");
				leftStatValue = equipment.AttackMod;
			}
			
			if (equipment.ArmourMod != 0)
			{
				if (!statLeft)
				{
					statLeft = true;
					leftStat = L10NUtils.Localize("stats_hit_points_label");
					leftStatValue = equipment.ArmourMod;
				}
				else
				{
					centerStat = L10NUtils.Localize("stats_hit_points_label");
					centerStatValue = equipment.ArmourMod;
				}
			}
			
			if (equipment.CarryMod != 0)
			{
				if (!statLeft)
				{
					statLeft = true;
					leftStat = L10NUtils.Localize("stats_carry_label");
					leftStatValue = equipment.CarryMod;
				}
				else
				{
					centerStat = L10NUtils.Localize("stats_carry_label");
					centerStatValue = equipment.CarryMod;
				}
			}

			if (equipment.SpeedMod != 0)
			{
				if (!statLeft)
				{
					statLeft = true;
					leftStat = L10NUtils.Localize("stats_speed_label");
					leftStatValue = equipment.SpeedMod;
				}
				else
				{
					centerStat = L10NUtils.Localize("stats_speed_label");
					centerStatValue = equipment.SpeedMod;
				}
			}

			_equipmentStats.SetData(leftStat, leftStatValue, centerStat, centerStatValue);

			// Only unlocked items change the slot. state is true when the item was not already in
			// its slot. Selecting the equipped item again gives false, and the slot keeps the same
			// id.
			for (int i = 0; i < _unlockedEquipment.Length; i++)
			{
				if (_unlockedEquipment[i] == equipment.Id)
				{
					switch(equipment.Type)
					{
						case EquipmentType.WEAPON:	state = _currentlyEquippedWeapon != equipment.Id;	_currentlyEquippedWeapon = equipment.Id;	break;
						case EquipmentType.ARMOUR:	state = _currentlyEquippedArmour != equipment.Id;	_currentlyEquippedArmour = equipment.Id;	break;
						case EquipmentType.SHIELD:	state = _currentlyEquippedShield != equipment.Id;	_currentlyEquippedShield = equipment.Id;	break;
						case EquipmentType.BAG:		state = _currentlyEquippedBag != equipment.Id;		_currentlyEquippedBag = equipment.Id;		break;
						default: break;
					}

					break;
				}
			}

			researching = (_mediator as EquipmentGridMediator).IsEquipmentResearching(equipment.Id);

			RecalculateEquipmentWeight();
		}
		else
		{
			// Outside equipping mode the weight shows only the selected item, not a sum over the
			// slots.
			CurrentEquipmentWeight = equipment.EquipmentPoints;

			if (unlocked)
			{
				//if its unlocked, then display a message
				SetInfoColumnMode(InfoColumnViewMode.MESSAGE);
				_equipmentMessage.SetData(L10NUtils.Localize("equipment_available_title"), L10NUtils.Localize("equipment_available_body"));
			}
			else
			{
				//if its not unlocked, but can be, set the researchable info column params
				//if we meet the pre-reqs
				bool found = false;

				// The item can be researched only when its PreReqId is already in the unlocked
				// list.
				for (int i = 0; i < _unlockedEquipment.Length; i++)
				{
					if (_unlockedEquipment[i] == equipment.PreReqId)
					{
						found = true;
						break;
					}
				}
				
				//if we have the pre-req id unlocked, then display the cost and research button
				if (found)
				{
					//check first if its already researching
					researching = (_mediator as EquipmentGridMediator).IsEquipmentResearching(equipment.Id);
					
					if (!researching)
					{
						SetInfoColumnMode(InfoColumnViewMode.COST_AND_RESEARCH);
						
						_equipmentCost.SetCosts(new ResourceBundle(equipment.SilverCost, 0, 0, 0, 0, 0), false);
						_equipmentCost.UpdateCanAfford(_resources);

						// This clears any waiting state left on the button before it is enabled
						// for the new item.
						_researchButton.NotifyNetworkActivityComplete();

						_researchButton.SetEnabled(IsResearchable(equipment.SilverCost, _resources));

						// ResearchTime is in seconds and the button takes milliseconds. For
						// example, 90 gives 90000. The long literal keeps large times from
						// overflowing int.
						_researchButton.SetTimeRemaining(equipment.ResearchTime * 1000L);
					}
					else
					{
						SetInfoColumnMode(InfoColumnViewMode.RESEARCH_IN_PROGRESS);
						researching = true;
					}
				}
				else
				{
					//if not, display message that you gotta research something else
					
					SetInfoColumnMode(InfoColumnViewMode.MESSAGE);
					
					_equipmentMessage.SetData(L10NUtils.Localize("equipment_needs_prev_research_title"), L10NUtils.Localize("equipment_needs_prev_research_body"));
				}
			}
		}

		//for all the equipment buttons here, set the ones that 
		//are that are not the same id as the selected one to be not selected
		//the ones with the same id to be selected
		for (int i = 0; i < MAX_UPGRADES; i++)
		{
			// Every row is matched by id, so exactly the buttons that show this item are
			// highlighted.
			_weaponButtons[i].GetComponent<StatusButton>().Selected = _weaponButtons[i].EquipmentId == equipment.Id;
			_armourButtons[i].GetComponent<StatusButton>().Selected = _armourButtons[i].EquipmentId == equipment.Id;
			_shieldButtons[i].GetComponent<StatusButton>().Selected = _shieldButtons[i].EquipmentId == equipment.Id;
			_bagButtons[i].GetComponent<StatusButton>().Selected = _bagButtons[i].EquipmentId == equipment.Id;
		}

		_currentEquipment = equipment;


		// An immediate refresh fills the progress panel without waiting for the next update tick.
		if (researching)
		{
			(_mediator as EquipmentGridMediator).ForceUpdateResearchProgress();
		}

		//if theres an on select delegate method, notify it
		if (_onEquipmentSelected != null)
		{
			_onEquipmentSelected(state, unlocked, researching, equipment);
		}
	}

	/// <summary>
	/// delegate to be called on EquipmentSelected
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void RegisterOnEquipmentSelectedDelegate(EquipmentSelectedDelegate callback)
	{
		// Removing first keeps one callback from being registered twice. Removing a delegate that
		// is not in the list leaves it unchanged, so the first registration also works.
		_onEquipmentSelected -= callback;
		_onEquipmentSelected += callback;
	}

	/// <summary>
	/// Toggles the visibilty of the various secondary info gameobjects depending on the mode
	/// </summary>
	/// <param name="mode">Mode.</param>
	private void SetInfoColumnMode(InfoColumnViewMode mode)
	{
		// _viewMode starts as UNSET, so the first call always applies its list. Later calls with
		// the same mode do nothing, which keeps COST_AND_RESEARCH from clearing research data on
		// every reselect.
		if (mode == _viewMode)
		{
			return;
		}

		switch (mode)
		{
		case InfoColumnViewMode.MESSAGE:
			_infoColumn.SetWidgetsActive(_infoAndMessage, true);
			break;
		case InfoColumnViewMode.COST_AND_RESEARCH:
			_researchInProgress.ClearData();
			_infoColumn.SetWidgetsActive(_infoCostAndResearch, true);
			break;
		case InfoColumnViewMode.RESEARCH_IN_PROGRESS:
			_infoColumn.SetWidgetsActive(_infoResearching, true);
			break;
		case InfoColumnViewMode.STATS_AND_WEIGHT:
			_infoColumn.SetWidgetsActive(_infoStatsWeight, true);
			break;
		}

		_viewMode = mode;
	}

	/// <summary>
	/// for the settlement screen and army screen
	/// lets the grid know what resources it should check against for the current info panel(if not researching)
	/// </summary>
	/// <param name="resources">Resources.</param>
	public void UpdateCurrentResources (Resources resources)
	{
		_resources = resources;

		// The affordability check runs only in cost mode, because only there is _currentEquipment
		// an item with a shown cost.
		if (_viewMode == InfoColumnViewMode.COST_AND_RESEARCH)
		{
			_equipmentCost.UpdateCanAfford(_resources);

			bool canAfford = IsResearchable(_currentEquipment.SilverCost, _resources);

			_researchButton.SetEnabled(canAfford);
		}
	}

	/// <summary>
	/// Determines if research button for this equipment should be enabled.
	/// </summary>
	/// <returns><c>true</c> if this instance is researchable the specified silverCost currentResources; otherwise, <c>false</c>.</returns>
	/// <param name="silverCost">Silver cost.</param>
	/// <param name="currentResources">Current resources.</param>
	private bool IsResearchable(int silverCost, Resources currentResources)
	{
		// A zero cost is always researchable and never reads currentResources. Any other cost
		// needs the resources to have been supplied.
		return (silverCost == 0 || currentResources.Silver >= silverCost);
	}

	#endregion methods



	#region Equipment Management

	/// <summary>
	/// Recalculates the equipment weight, when the equipped equipment changes
	/// this is the army armory mode version
	/// </summary>
	private void RecalculateEquipmentWeight()
	{
		// The weight is rebuilt from scratch over the four slots, skipping empty ones.
		CurrentEquipmentWeight = 0;

		if (_currentlyEquippedWeapon != 0)
		{
			CurrentEquipmentWeight += (_mediator as EquipmentGridMediator).GetEquipmentFromId(_currentlyEquippedWeapon).EquipmentPoints;
		}
		
		if (_currentlyEquippedArmour != 0)
		{
			CurrentEquipmentWeight += (_mediator as EquipmentGridMediator).GetEquipmentFromId(_currentlyEquippedArmour).EquipmentPoints;
		}
		
		if (_currentlyEquippedShield != 0)
		{
			CurrentEquipmentWeight += (_mediator as EquipmentGridMediator).GetEquipmentFromId(_currentlyEquippedShield).EquipmentPoints;
		}
		
		if (_currentlyEquippedBag != 0)
		{
			CurrentEquipmentWeight += (_mediator as EquipmentGridMediator).GetEquipmentFromId(_currentlyEquippedBag).EquipmentPoints;
		}
	}

	#endregion Equipment Management
	

	/// <summary>
	/// The research button was clicked, notify mediator that an equipment id should be researched
	/// </summary>
	/// <param name="go">Go.</param>
	public void StartResearchingEquipment (GameObject go)
	{
		// When research is refused, the button is released from its waiting state. The queue
		// window opens in either case, unless it is already showing.
		if((_mediator as EquipmentGridMediator).IsResearchPermitted()) {
			(_mediator as EquipmentGridMediator).StartResearchingEquipment(_currentEquipment.Id);

			SetEquipmentResearching(_currentEquipment.Id, true);
		}
		else {
			_researchButton.GetButton().OnNetworkActivityComplete();
		}
		
		if(!_stateManager.IsShowing("QueueWindow")) {
			GameObject queueWindow = _stateManager.InstantiateUI("QueueWindow");
			ClientSingleton.Instance.UIStateManager.ShowUI(queueWindow);
		}
	}


	/// <summary>
	/// If it gets a research finished response, this is how we find out we can now select equipment
	/// </summary>
	/// <param name="equipmentId">Equipment identifier.</param>
	public void NotifyResearchComplete(int equipmentId)
	{
		// Ids that are not in this grid are ignored.
		if (_equipmentBeingShown.Contains(equipmentId))
		{
			SetEquipmentResearching(equipmentId, false);


			if (!Equipping && _currentEquipment != null && _currentEquipment.Id == equipmentId)
			{
				// In equipping mode the stats view stays, and only the button's researching state
				// changes.
				SetInfoColumnMode(InfoColumnViewMode.MESSAGE);
				_equipmentMessage.SetData(L10NUtils.Localize("equipment_available_title"), L10NUtils.Localize("equipment_available_body"));
			}
		}
	}

	/// <summary>
	/// Notifies the equipment response, calle when research begins
	/// </summary>
	public void NotifyEquipmentResponse ()
	{
		// The button is released from its waiting state before the progress view is shown.
		_researchButton.NotifyNetworkActivityComplete();

		SetInfoColumnMode(InfoColumnViewMode.RESEARCH_IN_PROGRESS);

		(_mediator as EquipmentGridMediator).ForceUpdateResearchProgress();
	}

	/// <summary>
	/// when you speedup a research, call this so that we can notify player that the speedup worked
	/// </summary>
	public void NotifyEquipmentSpeedupResponse()
	{
		// After a speedup the item counts as available, so the message view replaces the progress
		// view.
		SetInfoColumnMode(InfoColumnViewMode.MESSAGE);
		_equipmentMessage.SetData(L10NUtils.Localize("equipment_available_title"), L10NUtils.Localize("equipment_available_body"));

		(_mediator as EquipmentGridMediator).ForceUpdateResearchProgress();
	}




	#region Progress Functions

	public void UpdatePendingEquipmentResearch (List<PendingTask> pendingResearch)
	{
		if (pendingResearch.Count > 0)
		{
			foreach (PendingTask task in pendingResearch)
			{
				// Only tasks for items shown in the grid update button progress. The info column
				// changes only for the selected item.
				if (_equipmentBeingShown.Contains(task.ItemId))
				{
					UpdateStatusButtonProgress(task.ItemId, task.Progress);

					//if theres a match that its selected..
					if (_currentEquipment != null && _currentEquipment.Id == task.ItemId)
					{
						// This is the share left times duration, truncated to int. For example,
						// (1 - 0.75) × 60000 gives 15000 ms.
						int timeInMs = (int)((1 - task.Progress) * task.Duration);
						_researchInProgress.SetData(timeInMs, task.Progress, (_mediator as EquipmentGridMediator).GetSpeedupCost(task.ItemId));
					}
				}
			}
		}
	}

	/// <summary>
	/// Sets the icon of the equipment UI to indicate that its currently being researched
	/// </summary>
	/// <param name="equipmentId">Equipment identifier.</param>
	/// <param name="isResearching">If set to <c>true</c> is researching.</param>
	private void SetEquipmentResearching(int equipmentId, bool isResearching)
	{
		// All four rows are checked, so every button showing the id is updated.
		for (int i = 0; i < MAX_UPGRADES; i++)
		{
			if (_weaponButtons[i].EquipmentId == equipmentId)
			{
				_weaponButtons[i].SetResearching(isResearching);
			}

			if (_armourButtons[i].EquipmentId == equipmentId)
			{
				_armourButtons[i].SetResearching(isResearching);
			}

			if (_shieldButtons[i].EquipmentId == equipmentId)
			{
				_shieldButtons[i].SetResearching(isResearching);
			}

			if (_bagButtons[i].EquipmentId == equipmentId)
			{
				_bagButtons[i].SetResearching(isResearching);
			}
		}
	}

	/// <summary>
	/// sets the visual progress on a button given a certain amount of progress
	/// </summary>
	/// <param name="equipmentId">Equipment identifier.</param>
	/// <param name="progress">Progress.</param>
	private void UpdateStatusButtonProgress(int equipmentId, float progress)
	{
		for (int i = 0; i < MAX_UPGRADES; i++)
		{
			if (_weaponButtons[i].EquipmentId == equipmentId)
			{
				_weaponButtons[i].SetProgress(progress);
			}
			
			if (_armourButtons[i].EquipmentId == equipmentId)
			{
				_armourButtons[i].SetProgress(progress);
			}
			
			if (_shieldButtons[i].EquipmentId == equipmentId)
			{
				_shieldButtons[i].SetProgress(progress);
			}
			
			if (_bagButtons[i].EquipmentId == equipmentId)
			{
				_bagButtons[i].SetProgress(progress);
			}
		}
	}

	#endregion Progress Functions

}
