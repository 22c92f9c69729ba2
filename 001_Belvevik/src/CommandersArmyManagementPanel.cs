/*
 * Runs a panel for editing one commander's army. Awake instantiates the widgets, groups them into
 * columns inside the serialized row container, and InitToggleLists records which widgets each view
 * mode shows. Clicks on the troop grid, the troop selector, the count input, the equipment grid
 * and the confirm/cancel buttons edit a working copy of the army slots (_modifiedArmy) and of the
 * available troop counts (_modifiedTroopPool). After each edit, stats are recalculated through
 * UpdateUIOnTroopNumberChanged and the layout is switched through SetMode. A mediator created in
 * InitWidgetMediator supplies commander data, point costs and base equipment, and it takes
 * submissions; its callbacks resync the working copy, and _hasArmyChanged decides whether model
 * data may overwrite pending edits.
 */
using UnityEngine;
using Belvevik.StateManager.Client;
using Belvevik.StateManager.API;
using System;
using System.Collections.Generic;
using System.Linq;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.UI.API;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.View.Shared.Mil2;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Shared.Mediators;
using Belvevik.Kotr.Services;

/// <summary>
/// InitWidgetMediator and DestroyWidgetMediator are the IMediatedWidget entry points that create
/// and remove the mediator this panel reads from and submits to.
/// </summary>
public class CommandersArmyManagementPanel : MediatedUi , IMediatedWidget {
	// Data that the panel needs
	#region Properties

	public bool HasArmyChanged{ get{return _hasArmyChanged;} }
	/// <summary>
	/// Returns 0 when no commander has been set by UpdatePanel, so callers can read 0 as "no
	/// commander".
	/// </summary>
	public int CurrentCommanderId{ get{ return ( _currentCommander != null ) ? _currentCommander.Id : 0; } }

	#endregion

	// Datamember
	#region Member

	//ROW WIDGET
	[SerializeField]
	DigitWidgetContainer _row;

	//COLUMN WIDGET
	DigitWidgetContainer _commanderCol;

	//COMMANDER INFO
	//COMMANDER VISUALS
	CommanderVisuals _commanderVisuals;
	CommanderInfo _commanderInfo;

	//TROOP GRID DIVIDER
	Divider _commanderGridDivider;

	//TROOPS GRID COL
	DigitWidgetContainer _troopsGridCol;
	//TROOP GRID
	TroopGrid _troopsGrid;
	//ARMY STATUS
	Belvevik.Kotr.View.Shared.Mil2.ArmyStatus _armyStatus;
	//TROOP SELECTOR
	TroopSelector _troopsSelector;

	/// <summary>
	/// Sits directly in the row rather than in a column and is active only in the
	/// ShowingTroopAndEquipmentSelect row list; its CurrentEquipmentOnSlot is the staging list that
	/// HandleConfirmEquipClick copies into the slot.
	/// </summary>
	EquipmentGrid _equipmentSelector;


	//TROOP MANAGEMENT COL
	DigitWidgetContainer _troopSetupCol;

	/// <summary>
	/// Placeholder shown in the no-troop column when an empty slot is being edited.
	/// </summary>
	GameObject _noCommanderSelected;

	//TROOP NO COOMANDER COL
	DigitWidgetContainer _noTroopCol;

		//TROOP VISUALS
		TroopsVisuals _troopVisual;
		
		/// <summary>
		/// Count input for the selected slot. Setup is re-run with that slot's limits whenever a
		/// unit is chosen, and every value change is routed to ChangedTroopNumber.
		/// </summary>
		NumberInput _minusMinMax;

		//CancelConfirm
		EquipmentStatusPanel _equipmentConfirmCancel;




	//TROOP NO COOMANDER COL
	DigitWidgetContainer _troopNoCommanderCol;

	//ARMY INFO COL
	DigitWidgetContainer _armyInfoCol;

	/// <summary>
	/// Divider between the troop setup column and the army info column; it is hidden in the
	/// commander layout and shown in the three editing layouts.
	/// </summary>
	Divider _troopSetupArmyInfoDivider;

		//STATS INFO
		StatsInfo _statsInfo;
		/// <summary>
		/// Shown in every army info layout, together with _statsInfo.
		/// </summary>
		ArmyPoints _armyPoints;
		
		/// <summary>
		/// Tall filler (156 high) that is enabled only in the confirm layout, where it takes the
		/// place of the heal widget.
		/// </summary>
		PaddingWidget _paddingIfNotHealing;
		/// <summary>
		/// Short spacer (15 high) that is enabled only in the heal layout, above _healArmy.
		/// </summary>
		PaddingWidget _paddingIfHealing;
		
		/// <summary>
		/// Heal button and cost display; its costs and handler are refreshed in UpdatePanel and,
		/// while healing is possible, every frame in Update.
		/// </summary>
		HealAllWidget _healArmy;
		
		/// <summary>
		/// Army-level confirm/cancel; its clicks go to HandleConfirmArmyClick and
		/// HandleCancelArmyClick, which submit or discard the working army.
		/// </summary>
		ConfirmCancelWidget _confirmCancelArmy;


		#region ViewModeLists
		
		/// <summary>
		/// Each list pairs a child GameObject with an active flag for
		/// DigitWidgetContainer.SetWidgetsActive. The four row lists match the four view modes, and
		/// each names the same eight row children with different flags.
		/// </summary>
		List<DigitWidgetContainer.GameObjectBoolCombo> _commanderAndArmyStatusListRow;
		List<DigitWidgetContainer.GameObjectBoolCombo> _troopAndTroopSelectorRow;
		List<DigitWidgetContainer.GameObjectBoolCombo> _troopAndNoSelectedRow;
		List<DigitWidgetContainer.GameObjectBoolCombo> _troopAndEquipmentSelectorRow;
		
		/// <summary>
		/// Grid column variants: the troop grid stays visible, and either the army status or the
		/// troop selector is shown beneath it.
		/// </summary>
		List<DigitWidgetContainer.GameObjectBoolCombo> _troopGridColumnArmyStatus;
		List<DigitWidgetContainer.GameObjectBoolCombo> _troopGridColumnTroopSelector;
		/// <summary>
		/// Troop setup column variants: the count input is shown while choosing troops, and the
		/// equipment confirm/cancel panel is shown while choosing equipment.
		/// </summary>
		List<DigitWidgetContainer.GameObjectBoolCombo> _troopColumnTroopSelect;
		List<DigitWidgetContainer.GameObjectBoolCombo> _troopColumnEquipmentSelect;
		
		
		/// <summary>
		/// Army info column variants: plain stats and points, stats with the heal widget, or stats
		/// with the army confirm/cancel.
		/// </summary>
		List<DigitWidgetContainer.GameObjectBoolCombo> _armyInfoColumnStatsAndPoints;
		List<DigitWidgetContainer.GameObjectBoolCombo> _armyInfoColumnStatsPointsAndHeal;
		List<DigitWidgetContainer.GameObjectBoolCombo> _armyInfoColumnStatsPointsConfirm;
		
		
		#endregion

		/// <summary>
		/// Used only to instantiate and show the small popup dialogs for refused troop or equipment
		/// choices.
		/// </summary>
		IUIStateManager _stateManager;
		
		/// <summary>
		/// The panel starts in the commander layout, which matches the widgets Awake leaves active.
		/// </summary>
		ViewMode _mode = ViewMode.ShowingCommanderAndArmyStatus;
		/// <summary>
		/// Assigned last in UpdatePanel; most handlers dereference it, so they rely on UpdatePanel
		/// having run with a non-null commander.
		/// </summary>
		CommanderData _currentCommander;
		/// <summary>
		/// Working copy of the army. Its slots are rebuilt as MutableUnitSlot from the model's
		/// TroopSlots, which is why handlers can cast Slots entries to MutableUnitSlot.
		/// </summary>
		ArmyDescriptor _modifiedArmy = new ArmyDescriptor(new List<IUnitSlot>());
		/// <summary>
		/// -1 means no slot is being edited. Handlers that index Slots with this value rely on
		/// TroopSlotSelected or TroopGridSubButtonClicked having stored a real index first.
		/// </summary>
		int _currentlySelectedSlot = -1;
		/// <summary>
		/// While true, UpdatePanel leaves the working slots alone, UpdateTroopSelector merges count
		/// deltas instead of replacing the pool, and HandleConfirmArmyClick submits instead of just
		/// closing.
		/// </summary>
		bool _hasArmyChanged;
		/// <summary>
		/// Last list received by UpdateTroopSelector. It is the baseline for computing per-unit
		/// deltas and the source that HandleCancelArmyClick restores the pool from.
		/// </summary>
		List<UnitInfo> _cachedTroopPoolFromModel;
		/// <summary>
		/// Troops still available after uncommitted edits. Moving troops into a slot lowers a
		/// unit's count and removing them raises it; for example, taking 3 archers from a pool of
		/// 10 leaves 7 here while the cached model list still says 10.
		/// </summary>
		List<UnitInfo> _modifiedTroopPool = new List<UnitInfo>();

		/// <summary>
		/// Sprite atlas shared by every divider built in Awake.
		/// </summary>
		UIAtlas _troopsAtlas;
		#endregion
		
		/// <summary>
		/// Layout states applied by SetMode. ViewMode_MAX is not a layout; it only marks the end
		/// for ToggleMode's wrap-around.
		/// </summary>
		public enum ViewMode{
			ShowingCommanderAndArmyStatus,
			ShowingTroopAndTroopSelect,
			ShowingTroopNoCommanderSelected,
			ShowingTroopAndEquipmentSelect,
			ViewMode_MAX
		}

		#region MonoBehaviour

		/// <summary>
		/// Builds the whole widget tree once. The row gets the commander column, a divider, the
		/// grid column, the equipment selector, a divider, the troop setup column, the no-troop
		/// column, a divider and the army info column, in that order. InitToggleLists then captures
		/// these objects, so it must come after they exist.
		/// </summary>
		protected override void Awake() {
			base.Awake();

			List<GameObject> rowColumns = new List<GameObject>();
			List<GameObject> column = new List<GameObject>();
			_stateManager = ClientSingleton.Instance.UIStateManager;

			// Loads the atlas as a GameObject asset and takes its UIAtlas component; the dividers
			// below depend on it.
			_troopsAtlas = (ClientSingleton.Instance.AssetBundleManager.LoadAsset("ngui_atlases/commander_troop_image_atlas" , typeof(UIAtlas)) as GameObject).GetComponent<UIAtlas>();
			
			// The same column list is cleared and refilled for each column before being handed to
			// AddWidgetsInOrder.
			column.Clear();
			/////COMMANDER COL
			_commanderVisuals = Utilities.InstantiatePrefab ("CommanderVisuals").GetComponent<CommanderVisuals>();
			_commanderInfo= Utilities.InstantiatePrefab ("CommanderInfo").GetComponent<CommanderInfo>();

			Divider commanderVisDivider = Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
			commanderVisDivider.SpriteAtlas = _troopsAtlas;
			commanderVisDivider.SizePixelSize(190, 2, false, 190);

			column.Add (_commanderVisuals.gameObject);
			column.Add (commanderVisDivider.gameObject);
			column.Add (_commanderInfo.gameObject);
			
			_commanderCol = Utilities.InstantiatePrefab("DigitWidgetColumn").GetComponent<DigitWidgetContainer>();
			_commanderCol.AddWidgetsInOrder(column);
			
			_commanderCol.name = "commanderCol";
			rowColumns.Add (_commanderCol.gameObject);
			

			///TROOP GRID FAKE DIVIDER
			_commanderGridDivider = Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
			_commanderGridDivider.SpriteAtlas = _troopsAtlas;
			_commanderGridDivider.SizePixelSize(2, 416, true, 416);

			rowColumns.Add (_commanderGridDivider.gameObject);

			//////TROOP GRID COL
			column.Clear();
			_troopsGrid = Utilities.InstantiatePrefab("TroopGrid").GetComponent<TroopGrid>();
			_troopsGrid.BackgroundSize = new Vector2(516, 320);
			_troopsGrid.OffsetFromBackground = new Vector2(20,-15);
			_troopsGrid.DraggableSize = new Vector2(475, 305);
			_troopsGrid.InitLayout();
			// Clicks on grid slots go to TroopSlotSelected, which decides whether the slot can be
			// edited and which layout to show.
			_troopsGrid.SubscribeTroopSelected(TroopSlotSelected);
			
			_troopsSelector = Utilities.InstantiatePrefab("TroopSelector").GetComponent<TroopSelector>();
			_troopsSelector.OffsetFromBackground = new Vector2(20, 0);
			_troopsSelector.SetGridWidth(400);
			// The selector calls OnTroopSelectClick with the chosen unit id, where 0 means
			// clearing the slot.
			_troopsSelector.RegisterUnitClick(OnTroopSelectClick);

			// The selector starts hidden and the army status starts shown, matching the commander
			// layout's grid column.
			_troopsSelector.gameObject.SetActive(false);

			_armyStatus = Utilities.InstantiatePrefab("ArmyStatus").GetComponent<Belvevik.Kotr.View.Shared.Mil2.ArmyStatus>();
			_armyStatus.gameObject.SetActive(true);

			Divider commanderBotAndTroopsDivider= Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
			commanderBotAndTroopsDivider.SpriteAtlas = _troopsAtlas;
			commanderBotAndTroopsDivider.SizePixelSize(485, 2, false, 516);

			PaddingWidget padding = Utilities.InstantiatePrefab ("PaddingWidget").GetComponent<PaddingWidget> ();
			padding.PaddingWidthHeight = new Vector2 (190, 15);

			
			column.Add (_troopsGrid.gameObject);
			column.Add (commanderBotAndTroopsDivider.gameObject);
			column.Add (padding.gameObject);
			column.Add (_troopsSelector.gameObject);
			column.Add (_armyStatus.gameObject);
			
			_troopsGridCol = Utilities.InstantiatePrefab("DigitWidgetColumn").GetComponent<DigitWidgetContainer>();
			_troopsGridCol.AddWidgetsInOrder(column);
			_troopsGridCol.name = "gridCol";

			// Gives the grid column fixed extents of 516 by 414.
			DigitWidgetContainerBounds bounds = _troopsGridCol.gameObject.AddComponent<DigitWidgetContainerBounds>();
			bounds.Extents = new Rect(0, 0, 516, 414);

			rowColumns.Add (_troopsGridCol.gameObject);


			//EQUIPMENT SELECTOR
			_equipmentSelector = Utilities.InstantiatePrefab("EquipmentGrid").GetComponent<EquipmentGrid>();
			// Equipping mode is on; selections are reported to HandleEquipmentSelected, which
			// writes them into the selected slot.
			_equipmentSelector.Equipping = true;
			_equipmentSelector.ScrollAreaWidth = 324;
			_equipmentSelector.RegisterOnEquipmentSelectedDelegate(HandleEquipmentSelected);
			
			rowColumns.Add (_equipmentSelector.gameObject);
			

			///TROOP GRID FAKE DIVIDER
			Divider equipVisDivider = Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
			equipVisDivider.SpriteAtlas = _troopsAtlas;
			equipVisDivider.SizePixelSize(2, 412, true, 412);
			
			rowColumns.Add (equipVisDivider.gameObject);


			/////TROOP SETUP COL
			column.Clear();
			_troopVisual = Utilities.InstantiatePrefab("TroopsVisuals").GetComponent<TroopsVisuals>();
			// The manage-equipment button switches to the equipment layout through
			// HandleManageEquipmentClick.
			_troopVisual.SubscribeToManageEquipmentClick(HandleManageEquipmentClick);
			_troopVisual.ShowEquipmentAndCosts(true, false, true);

			_minusMinMax = Utilities.InstantiatePrefab("NumberInput").GetComponent<NumberInput>();
			// These starting values are replaced by UpdateTroopVisualAndAddWidgetsOnTroopChange as
			// soon as a unit slot is chosen.
			_minusMinMax.Setup(10, 100, 100, 0);
			_minusMinMax.AddValueChangedCallback(ChangedTroopNumber);

			_equipmentConfirmCancel = (EquipmentStatusPanel)Utilities.InstantiatePrefab("EquipmentStatusPanel").GetComponent<EquipmentStatusPanel>();
			_equipmentConfirmCancel.ConfirmCancel = true;
			// Cancel restores the equipment snapshot taken on entering the equipment layout, and
			// confirm commits the staged selection.
			_equipmentConfirmCancel.CancelEquipmentHandler = HandleCancelEquipClick;
			_equipmentConfirmCancel.ConfirmEquipmentHandler = HandleConfirmEquipClick;

			Divider troopVisDivider = Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
			troopVisDivider.SpriteAtlas = _troopsAtlas;
			troopVisDivider.SizePixelSize(190, 2, false, 190);

			column.Add (_troopVisual.gameObject);
			column.Add (troopVisDivider.gameObject);
			column.Add (_minusMinMax.gameObject);
			column.Add (_equipmentConfirmCancel.gameObject);

			_troopSetupCol = Utilities.InstantiatePrefab("DigitWidgetColumn").GetComponent<DigitWidgetContainer>();
			_troopSetupCol.AddWidgetsInOrder(column);
			_troopSetupCol.name = "troopSetupCol";
			// Starts inactive; SetMode turns it on in the troop-selection and equipment layouts.
			_troopSetupCol.gameObject.SetActive(false);

			rowColumns.Add (_troopSetupCol.gameObject);


			//////NO TROOP SELECTED COL
			column.Clear();

			PaddingWidget padding2 = Utilities.InstantiatePrefab ("PaddingWidget").GetComponent<PaddingWidget> ();
			padding2.PaddingWidthHeight = new Vector2 (190, 150);

			// Shown in the no-troop column when an empty slot is selected.
			_noCommanderSelected = Utilities.InstantiatePrefab("SelectACommanderPrefab");

			column.Add (padding2.gameObject);
			column.Add (_noCommanderSelected);
			
			_noTroopCol = Utilities.InstantiatePrefab("DigitWidgetColumn").GetComponent<DigitWidgetContainer>();
			_noTroopCol.AddWidgetsInOrder(column);
			_noTroopCol.name = "noTroopCol";
			_noTroopCol.gameObject.SetActive(false);

			rowColumns.Add (_noTroopCol.gameObject);


			////TROOP INFO DIVIDER
			_troopSetupArmyInfoDivider = Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
			_troopSetupArmyInfoDivider.SpriteAtlas = _troopsAtlas;
			_troopSetupArmyInfoDivider.SizePixelSize(2, 416, true, 416);

			rowColumns.Add (_troopSetupArmyInfoDivider.gameObject);

			//USUALY ARMY INFO COL
			column.Clear();

			_statsInfo = Utilities.InstantiatePrefab("StatsInfo").GetComponent<StatsInfo>();
			_armyPoints = Utilities.InstantiatePrefab("ArmyPoints").GetComponent<ArmyPoints>();

			Divider statsInfoColumnDivider= Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
			statsInfoColumnDivider.SpriteAtlas = _troopsAtlas;
			statsInfoColumnDivider.SizePixelSize(160, 2, false, 190);

			PaddingWidget padding3 = Utilities.InstantiatePrefab ("PaddingWidget").GetComponent<PaddingWidget> ();
			padding3.PaddingWidthHeight = new Vector2 (190, 15);

			column.Add (_statsInfo.gameObject);
			column.Add (padding3.gameObject);
			column.Add (statsInfoColumnDivider.gameObject);
			column.Add (_armyPoints.gameObject);

			padding3 = Utilities.InstantiatePrefab ("PaddingWidget").GetComponent<PaddingWidget> ();
			padding3.PaddingWidthHeight = new Vector2 (190, 15);

			column.Add (padding3.gameObject);

			statsInfoColumnDivider = Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
			statsInfoColumnDivider.SpriteAtlas = _troopsAtlas;
			statsInfoColumnDivider.SizePixelSize(160, 2, false, 190);
			column.Add (statsInfoColumnDivider.gameObject);
			
			_paddingIfNotHealing = Utilities.InstantiatePrefab ("PaddingWidget").GetComponent<PaddingWidget> ();
			_paddingIfNotHealing.PaddingWidthHeight = new Vector2 (190, 156);
			// The two paddings, the confirm/cancel widget and the heal widget all start inactive;
			// the army info lists in SetMode decide which of them appear.
			_paddingIfNotHealing.gameObject.SetActive(false);

			column.Add (_paddingIfNotHealing.gameObject);

			_confirmCancelArmy = Utilities.InstantiatePrefab("ConfirmCancelWidget").GetComponent<ConfirmCancelWidget>();
			_confirmCancelArmy.SetTitle(L10NUtils.Localize("commander_armies_confirmcancel_title"));
			_confirmCancelArmy.GetCancelEventListener().onClick += HandleCancelArmyClick;
			// Army-level buttons: cancel discards all pending edits and confirm submits them
			// through the mediator.
			_confirmCancelArmy.GetConfirmEventListener().onClick += HandleConfirmArmyClick;
			_confirmCancelArmy.gameObject.SetActive(false);

			column.Add (_confirmCancelArmy.gameObject);


			_paddingIfHealing = Utilities.InstantiatePrefab ("PaddingWidget").GetComponent<PaddingWidget> ();
			_paddingIfHealing.PaddingWidthHeight = new Vector2 (190, 15);
			_paddingIfHealing.gameObject.SetActive(false);
			
			column.Add (_paddingIfHealing.gameObject);


			_healArmy = Utilities.InstantiatePrefab("HealAllWidget").GetComponent<HealAllWidget>();
			_healArmy.gameObject.SetActive(false);
			
			column.Add (_healArmy.gameObject);



			_armyInfoCol = Utilities.InstantiatePrefab("DigitWidgetColumn").GetComponent<DigitWidgetContainer>();
			_armyInfoCol.AddWidgetsInOrder(column);
			_armyInfoCol.name = "armyInfoCol";
			
			rowColumns.Add (_armyInfoCol.gameObject);



			/////ADD TO ROW
			_row.AddWidgetsInOrder(rowColumns);
			
			////INIT ONLY ON AWAKE
			InitToggleLists();
		}

		#endregion

		#region Widget Methods

		/// <summary>
		/// Creates the mediator bound to this panel, registers its events and sets UpdateInterval
		/// to 1.
		/// </summary>
		public void InitWidgetMediator()
		{
			_mediator = new CommandersArmyManagementMediator(this);
			_mediator.RegisterEvents();
			UpdateInterval = 1;
		}

		/// <summary>
		/// Counterpart of InitWidgetMediator; it removes the mediator so it stops calling back into
		/// this panel.
		/// </summary>
		public void DestroyWidgetMediator()
		{
			RemoveMediator();
		}
		#endregion
		
		/// <summary>
		/// Public entry that routes to CommanderSelected, so re-selecting the same commander only
		/// refreshes the panel.
		/// </summary>
		public void RefreshSelectedCommander(CommanderData commander)
		{
			CommanderSelected(commander);
		}
	
		/// <summary>
		/// Fills the view-mode lists with the GameObjects created in Awake, so it works only after
		/// Awake has built them. In each list, true means active in that layout.
		/// </summary>
		void InitToggleLists(){

						_commanderAndArmyStatusListRow = new List<DigitWidgetContainer.GameObjectBoolCombo>();
						_troopAndTroopSelectorRow = new List<DigitWidgetContainer.GameObjectBoolCombo>();
						_troopAndNoSelectedRow = new List<DigitWidgetContainer.GameObjectBoolCombo>();
						_troopAndEquipmentSelectorRow = new List<DigitWidgetContainer.GameObjectBoolCombo>();
						
						_troopGridColumnArmyStatus = new List<DigitWidgetContainer.GameObjectBoolCombo>();
						_troopGridColumnTroopSelector = new List<DigitWidgetContainer.GameObjectBoolCombo>();
						_armyInfoColumnStatsAndPoints = new List<DigitWidgetContainer.GameObjectBoolCombo>();
						_armyInfoColumnStatsPointsAndHeal = new List<DigitWidgetContainer.GameObjectBoolCombo>();
						_armyInfoColumnStatsPointsConfirm = new List<DigitWidgetContainer.GameObjectBoolCombo>();

						_troopColumnTroopSelect = new List<DigitWidgetContainer.GameObjectBoolCombo>();
						_troopColumnEquipmentSelect = new List<DigitWidgetContainer.GameObjectBoolCombo>();
						

						// Commander layout: commander column, its divider, the grid column and the
						// army info column are shown, while the equipment and troop setup columns
						// are hidden.
						_commanderAndArmyStatusListRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderCol.gameObject, true));
						_commanderAndArmyStatusListRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderGridDivider.gameObject, true));
						_commanderAndArmyStatusListRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_equipmentSelector.gameObject, false));
						_commanderAndArmyStatusListRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_troopsGridCol.gameObject, true));
						_commanderAndArmyStatusListRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_troopSetupCol.gameObject, false));
						_commanderAndArmyStatusListRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_noTroopCol.gameObject, false));
						_commanderAndArmyStatusListRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_troopSetupArmyInfoDivider.gameObject, false));
						_commanderAndArmyStatusListRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_armyInfoCol.gameObject, true));
						
						// Troop selection layout: the commander column is swapped for the troop
						// setup column and its divider.
						_troopAndTroopSelectorRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderCol.gameObject, false));
						_troopAndTroopSelectorRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderGridDivider.gameObject, false));
						_troopAndTroopSelectorRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_equipmentSelector.gameObject, false));
						_troopAndTroopSelectorRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_troopsGridCol.gameObject, true));
						_troopAndTroopSelectorRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_troopSetupCol.gameObject, true));
						_troopAndTroopSelectorRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_noTroopCol.gameObject, false));
						_troopAndTroopSelectorRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_troopSetupArmyInfoDivider.gameObject, true));
						_troopAndTroopSelectorRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_armyInfoCol.gameObject, true));
						
						// Empty slot layout: like troop selection, but with the no-troop column in
						// place of the troop setup column.
						_troopAndNoSelectedRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderCol.gameObject, false));
						_troopAndNoSelectedRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderGridDivider.gameObject, false));
						_troopAndNoSelectedRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_equipmentSelector.gameObject, false));
						_troopAndNoSelectedRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_troopsGridCol.gameObject, true));
						_troopAndNoSelectedRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_troopSetupCol.gameObject, false));
						_troopAndNoSelectedRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_noTroopCol.gameObject, true));
						_troopAndNoSelectedRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_troopSetupArmyInfoDivider.gameObject, true));
						_troopAndNoSelectedRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_armyInfoCol.gameObject, true));
						
						// Equipment layout: the equipment selector replaces the grid column, and
						// the troop setup column stays visible.
						_troopAndEquipmentSelectorRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderCol.gameObject, false));
						_troopAndEquipmentSelectorRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderGridDivider.gameObject, false));
						_troopAndEquipmentSelectorRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_equipmentSelector.gameObject, true));
						_troopAndEquipmentSelectorRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_troopsGridCol.gameObject, false));
						_troopAndEquipmentSelectorRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_troopSetupCol.gameObject, true));
						_troopAndEquipmentSelectorRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_noTroopCol.gameObject, false));
						_troopAndEquipmentSelectorRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_troopSetupArmyInfoDivider.gameObject, true));
						_troopAndEquipmentSelectorRow.Add(new DigitWidgetContainer.GameObjectBoolCombo(_armyInfoCol.gameObject, true));
						
						// Grid column in the commander layout: army status is shown under the
						// grid.
						_troopGridColumnArmyStatus.Add(new DigitWidgetContainer.GameObjectBoolCombo(_troopsGrid.gameObject, true));
						_troopGridColumnArmyStatus.Add(new DigitWidgetContainer.GameObjectBoolCombo(_armyStatus.gameObject, true));
						_troopGridColumnArmyStatus.Add(new DigitWidgetContainer.GameObjectBoolCombo(_troopsSelector.gameObject, false));
						
						// Grid column while editing: the troop selector replaces the army status.
						_troopGridColumnTroopSelector.Add(new DigitWidgetContainer.GameObjectBoolCombo(_troopsGrid.gameObject, true));
						_troopGridColumnTroopSelector.Add(new DigitWidgetContainer.GameObjectBoolCombo(_armyStatus.gameObject, false));
						_troopGridColumnTroopSelector.Add(new DigitWidgetContainer.GameObjectBoolCombo(_troopsSelector.gameObject, true));
						
						// Plain army info: stats and points only.
						_armyInfoColumnStatsAndPoints.Add(new DigitWidgetContainer.GameObjectBoolCombo(_statsInfo.gameObject, true));
						_armyInfoColumnStatsAndPoints.Add(new DigitWidgetContainer.GameObjectBoolCombo(_armyPoints.gameObject, true));
						_armyInfoColumnStatsAndPoints.Add(new DigitWidgetContainer.GameObjectBoolCombo(_paddingIfNotHealing.gameObject, false));
						_armyInfoColumnStatsAndPoints.Add(new DigitWidgetContainer.GameObjectBoolCombo(_paddingIfHealing.gameObject, false));
						_armyInfoColumnStatsAndPoints.Add(new DigitWidgetContainer.GameObjectBoolCombo(_healArmy.gameObject, false));
						_armyInfoColumnStatsAndPoints.Add(new DigitWidgetContainer.GameObjectBoolCombo(_confirmCancelArmy.gameObject, false));
						
						// Heal army info: stats, points, a short spacer and the heal widget.
						_armyInfoColumnStatsPointsAndHeal.Add(new DigitWidgetContainer.GameObjectBoolCombo(_statsInfo.gameObject, true));
						_armyInfoColumnStatsPointsAndHeal.Add(new DigitWidgetContainer.GameObjectBoolCombo(_armyPoints.gameObject, true));
						_armyInfoColumnStatsPointsAndHeal.Add(new DigitWidgetContainer.GameObjectBoolCombo(_paddingIfNotHealing.gameObject, false));
						_armyInfoColumnStatsPointsAndHeal.Add(new DigitWidgetContainer.GameObjectBoolCombo(_paddingIfHealing.gameObject, true));
						_armyInfoColumnStatsPointsAndHeal.Add(new DigitWidgetContainer.GameObjectBoolCombo(_healArmy.gameObject, true));
						_armyInfoColumnStatsPointsAndHeal.Add(new DigitWidgetContainer.GameObjectBoolCombo(_confirmCancelArmy.gameObject, false));
						
						// Confirm army info: stats, points, the tall filler and the army
						// confirm/cancel.
						_armyInfoColumnStatsPointsConfirm.Add(new DigitWidgetContainer.GameObjectBoolCombo(_statsInfo.gameObject, true));
						_armyInfoColumnStatsPointsConfirm.Add(new DigitWidgetContainer.GameObjectBoolCombo(_armyPoints.gameObject, true));
						_armyInfoColumnStatsPointsConfirm.Add(new DigitWidgetContainer.GameObjectBoolCombo(_paddingIfNotHealing.gameObject, true));
						_armyInfoColumnStatsPointsConfirm.Add(new DigitWidgetContainer.GameObjectBoolCombo(_paddingIfHealing.gameObject, false));
						_armyInfoColumnStatsPointsConfirm.Add(new DigitWidgetContainer.GameObjectBoolCombo(_healArmy.gameObject, false));
						_armyInfoColumnStatsPointsConfirm.Add(new DigitWidgetContainer.GameObjectBoolCombo(_confirmCancelArmy.gameObject, true));
						
					
						
						// While choosing troops the count input is shown; while choosing equipment
						// it gives way to the equipment confirm/cancel panel.
						_troopColumnTroopSelect.Add(new DigitWidgetContainer.GameObjectBoolCombo(_troopVisual.gameObject, true));
						_troopColumnTroopSelect.Add(new DigitWidgetContainer.GameObjectBoolCombo(_minusMinMax.gameObject, true));
						_troopColumnTroopSelect.Add(new DigitWidgetContainer.GameObjectBoolCombo(_equipmentConfirmCancel.gameObject, false));
						
						_troopColumnEquipmentSelect.Add(new DigitWidgetContainer.GameObjectBoolCombo(_troopVisual.gameObject, true));
						_troopColumnEquipmentSelect.Add(new DigitWidgetContainer.GameObjectBoolCombo(_minusMinMax.gameObject, false));
						_troopColumnEquipmentSelect.Add(new DigitWidgetContainer.GameObjectBoolCombo(_equipmentConfirmCancel.gameObject, true));
	}

		/// <summary>
		/// Handles a troop picked in the selector for the selected slot. An id of 0 empties the
		/// slot and refunds its troops to the pool. A different unit is checked in order for
		/// commandability, pool stock and free army points; any failure shows a popup and returns
		/// false, leaving the slot unchanged. Picking the slot's current unit falls through with no
		/// change or refresh. Successful edits set _hasArmyChanged and switch the layout.
		/// </summary>
		bool OnTroopSelectClick(int unitId) {
				bool ret = false;
				MutableUnitSlot currentSlot = _modifiedArmy.Slots[_currentlySelectedSlot] as MutableUnitSlot;
				if (unitId == 0) {
						if(currentSlot.UnitId != 0){
								// Refund example: a slot holding 4 units of type 7, with the pool
								// showing 2 of type 7, leaves the pool at 6.
								int primIndex = _modifiedTroopPool.FindIndex(obj => obj.Id == currentSlot.UnitId);
								_modifiedTroopPool[primIndex] = new UnitInfo (_modifiedTroopPool [primIndex].Id, _modifiedTroopPool [primIndex].Count + currentSlot.Count, _modifiedTroopPool [primIndex].Unlocked);
				
						}
						// Only the count is cleared here; the slot's UnitId becomes 0 further
						// down, where unitId is assigned.
						currentSlot.Count = 0;
							_hasArmyChanged = true;
							ret = true;
								if (_mode != ViewMode.ShowingTroopNoCommanderSelected) {
										SetMode (ViewMode.ShowingTroopNoCommanderSelected);
								}
						
				} else if (unitId != _modifiedArmy.Slots [_currentlySelectedSlot].UnitId) {
						if (_troopsSelector.IsTroopCommandable(unitId)) {
						//allowed because high enough level
								int primIndex = _modifiedTroopPool.FindIndex(obj => obj.Id == unitId);
								var mediator = _mediator as CommandersArmyManagementMediator;
								// The pool has no stock of this unit, so the slot keeps its
								// current contents.
								if(_modifiedTroopPool[primIndex].Count <= 0){
												ControllerData controllerData = new ControllerData();
												controllerData.TypeOfUI = Belvevik.StateManager.Client.UITypes.DIALOG;
												controllerData.Animated = false;
												GameObject popup = _stateManager.InstantiateUI ("PopupWindowSmall", controllerData, new object[]{
													"NoTroopPopup",
													unitId
												});
												_stateManager.ShowUI (popup);
											return false;
								}else if(_currentCommander.Level.ArmyPoints - _currentCommander.CommanderStats.ArmyPointsUsed >= mediator.GetArmyPointsPerTroop(unitId)) {
																
										// The check above compares free points (level points minus
										// used points) with one troop's cost; for example, with 50
										// level points, 42 used and a cost of 5, the 8 free points
										// pass. Any units already in the slot go back to the pool
										// before the new unit is placed.
										if (currentSlot.UnitId != 0) {
												int oldIndex = _modifiedTroopPool.FindIndex(obj => obj.Id == currentSlot.UnitId);
												_modifiedTroopPool[oldIndex] = new UnitInfo (_modifiedTroopPool [oldIndex].Id, _modifiedTroopPool [oldIndex].Count + currentSlot.Count, _modifiedTroopPool [oldIndex].Unlocked);
										}
										// A newly chosen unit starts as one troop with the
										// mediator's base equipment, and the equipment selector is
										// pointed at that equipment.
										currentSlot.Count = 1;
																currentSlot.Equipment = mediator.GetBaseEquipmentForUnit(unitId);
																currentSlot.Modified = true;
																_equipmentSelector.CurrentEquipmentOnSlot = currentSlot.Equipment;
																// That one troop is taken out of the pool.
																_modifiedTroopPool[primIndex] = new UnitInfo (_modifiedTroopPool [primIndex].Id, _modifiedTroopPool [primIndex].Count - 1, _modifiedTroopPool [primIndex].Unlocked);
										_hasArmyChanged = true;
										ret = true;
												if (_mode != ViewMode.ShowingTroopAndTroopSelect) {
												SetMode (ViewMode.ShowingTroopAndTroopSelect);
														}
										
								}else{
												// The commander lacks free army points for even one
												// troop of this unit.
												ControllerData controllerData = new ControllerData();
												controllerData.TypeOfUI = Belvevik.StateManager.Client.UITypes.DIALOG;
												controllerData.Animated = false;
												GameObject popup = _stateManager.InstantiateUI ("PopupWindowSmall", controllerData, new object[]{
													"NoArmyPointsPopup",
													unitId
												});
												_stateManager.ShowUI (popup);
											return false;
								}
						} else {
								// The unit is not in the commander's commandable set; the popup is
								// given the commander along with the unit id.
								ControllerData controllerData = new ControllerData();
								controllerData.TypeOfUI = Belvevik.StateManager.Client.UITypes.DIALOG;
								controllerData.Animated = false;
								GameObject popup = _stateManager.InstantiateUI ("PopupWindowSmall", controllerData, new object[]{
										"CantCommandPopup",
										unitId,
										_currentCommander
								});
								
								_stateManager.ShowUI (popup);
								return false;
						}

				}


				// Every path that reaches this point assigns the id, which for 0 completes
				// clearing the slot.
				currentSlot.UnitId = unitId;
				if (ret) {
						// Stats and pool counts are recalculated before the count input limits are
						// rebuilt, because those limits read the pool.
						UpdateUIOnTroopNumberChanged ();
						if (unitId != 0) {
								UpdateTroopVisualAndAddWidgetsOnTroopChange (unitId, _currentlySelectedSlot);
						}
				}
				// The count input is only usable while the slot holds a real unit.
				_minusMinMax.EnableInteraction(unitId > 0);
				return true;
		}
	
	/// <summary>
	/// Applies a count change from the input to the selected slot. The difference moves between
	/// pool and slot: taking a slot from 3 to 5 gives a difference of 2, so a pool of 10 drops to
	/// 8. The first change that differs from the slot's count also shows the army confirm/cancel.
	/// </summary>
	void ChangedTroopNumber(int number){
		if(!_hasArmyChanged){
				if(_modifiedArmy.Slots[_currentlySelectedSlot].Count != number){
					_confirmCancelArmy.SetActiveState (true , true);
				}
				_hasArmyChanged = true;
		}
		
		MutableUnitSlot currentSlot = _modifiedArmy.Slots[_currentlySelectedSlot] as MutableUnitSlot;
		int difference = number - currentSlot.Count;
		int primIndex = _modifiedTroopPool.FindIndex (obj => obj.Id == _modifiedArmy.Slots[_currentlySelectedSlot].UnitId);
		_modifiedTroopPool [primIndex] = new UnitInfo (_modifiedTroopPool [primIndex].Id, _modifiedTroopPool [primIndex].Count - difference, _modifiedTroopPool [primIndex].Unlocked);
		// Modified is set from whether this particular call changed the count.
		currentSlot.Modified = !(currentSlot.Count == number);			
		currentSlot.Count = number;
		
		UpdateUIOnTroopNumberChanged();
	}
	
	/// <summary>
	/// Recalculates the commander's stats from the working army, then refreshes the stats panel,
	/// the selected slot's unit stats and the selector's available counts. It reads Slots at
	/// _currentlySelectedSlot, so a slot must be selected.
	/// </summary>
	void UpdateUIOnTroopNumberChanged(){
		_currentCommander.RecalculateCommanderStats( _modifiedArmy );
		_statsInfo.SetAllTroops (_currentCommander.CommanderStats);
		_troopVisual.SetStats (_currentCommander.GetUnitStats(_modifiedArmy.Slots[_currentlySelectedSlot]));

		_troopsSelector.ModelUpdate(_modifiedTroopPool);
	}
	
	/// <summary>
	/// Loads the unit's visuals and sets the count input's bounds. The maximum is the free points
	/// plus this slot's own cost, divided by the per-troop cost and floored, then capped by the
	/// pool plus the slot count. Example: 100 level points, 60 used, 4 troops at 5 each gives (40 +
	/// 20) / 5 = 12; with 6 in the pool the cap is 6 + 4 = 10.
	/// </summary>
	void UpdateTroopVisualAndAddWidgetsOnTroopChange(int unitId, int slotIndex){
		Debug.Log ( StackTraceUtility.ExtractStackTrace());
		_troopVisual.SetData( unitId , MilitaryService.GetUnitSpec( unitId).BattleStats , MilitaryService.GetUnitSpec( unitId ) , true );
		
		int currentSlotCount = _modifiedArmy.Slots[slotIndex].Count;
		int perTroopCost = (_mediator as CommandersArmyManagementMediator).GetArmyPointsPerTroop(unitId);
		
		
		int maxPerTroop = ( (_currentCommander.Level.ArmyPoints - _currentCommander.CommanderStats.ArmyPointsUsed) + (currentSlotCount * perTroopCost ) ) / perTroopCost;
		
		maxPerTroop = Math.Min(maxPerTroop, (GetModifiedTroopPoolCount(unitId) + currentSlotCount) );
		
		_minusMinMax.Setup(currentSlotCount, maxPerTroop, maxPerTroop, 1);

		UpdateEquipmentData();
	}

		/// <summary>
		/// Copies the weapon, armour, shield and bag levels the equipment selector reports into
		/// both the equipment status panel and the troop visual; it is called after the selector's
		/// equipment changes.
		/// </summary>
		void UpdateEquipmentData(){
			_equipmentConfirmCancel.SetLevels(_equipmentSelector.CurrentlyEquippedWeaponLevel, _equipmentSelector.CurrentlyEquippedArmourLevel , _equipmentSelector.CurrentlyEquippedShieldLevel, _equipmentSelector.CurrentlyEquippedBagLevel);
			_troopVisual.SetEquipmentData(_equipmentSelector.CurrentlyEquippedWeaponLevel, _equipmentSelector.CurrentlyEquippedArmourLevel , _equipmentSelector.CurrentlyEquippedShieldLevel, _equipmentSelector.CurrentlyEquippedBagLevel);
		}

		/// <summary>
		/// Opens a slot for editing. Editing is allowed only when the commander is idle or
		/// defending and neither healing nor injured, which is the same rule UpdatePanel uses to
		/// make the grid interactable. The layout changes only when coming from the commander or
		/// equipment layouts, with a filled slot going to troop selection and an empty one going to
		/// the empty slot layout.
		/// </summary>
		void TroopSlotSelected(int unitId, int index){

						bool unlocked = (_currentCommander.Commander.State == CommanderState.IDLE) || (_currentCommander.Commander.State == CommanderState.DEFENDING);
						bool armyReady = !_currentCommander.Commander.IsHealing && !_currentCommander.Commander.IsInjured;
						unlocked &= armyReady;
						if (unlocked) {

								if (_mode != ViewMode.ShowingTroopAndTroopSelect && _mode != ViewMode.ShowingTroopNoCommanderSelected) {
										if (_mode != ViewMode.ShowingTroopAndTroopSelect && unitId > 0) {
												SetMode (ViewMode.ShowingTroopAndTroopSelect);
										} else if (_mode != ViewMode.ShowingTroopNoCommanderSelected && unitId == 0) {
												SetMode (ViewMode.ShowingTroopNoCommanderSelected);
										}
								}

								// The index is stored before the troop refresh because the
								// equipment lookup below reads Slots at _currentlySelectedSlot.
								_troopsSelector.SelectUnit (unitId);
								_currentlySelectedSlot = index;
								_minusMinMax.EnableInteraction(unitId > 0);
								if (unitId > 0) {
										_equipmentSelector.CurrentEquipmentOnSlot = _modifiedArmy.Slots [_currentlySelectedSlot].Equipment;
										UpdateTroopVisualAndAddWidgetsOnTroopChange (unitId, index);
								}
						}

	}
	
	/// <summary>
	/// Empties the slot at index and refunds its troops to the pool, skipping the refund if the
	/// unit is missing from the pool. Removing the slot being edited, or removing a slot when none
	/// is selected, confirms at once from the commander or equipment layouts and otherwise shows
	/// the empty slot layout. Removing a different slot returns the commander or equipment layouts
	/// to troop selection.
	/// </summary>
	void TroopGridSubButtonClicked( int troopID , int index){
		if(troopID != 0){
				_hasArmyChanged = true;
						
						MutableUnitSlot slotToRefund = _modifiedArmy.Slots[index] as MutableUnitSlot;
						int primIndex = _modifiedTroopPool.FindIndex (obj => obj.Id == troopID);
						if(primIndex != -1){
							_modifiedTroopPool[primIndex] = new UnitInfo (_modifiedTroopPool[primIndex].Id, _modifiedTroopPool[primIndex].Count + slotToRefund.Count, _modifiedTroopPool[primIndex].Unlocked);
						}
						
						slotToRefund.Count = 0;
						slotToRefund.UnitId = 0;
						//check if we're still in editing mode of other troops
						if (_currentlySelectedSlot != -1) {
								//update stats
								UpdateUIOnTroopNumberChanged();
						}
						
						// The HandleConfirmArmyClick path submits immediately because
						// _hasArmyChanged was just set, and the flag is then cleared.
						if ( _currentlySelectedSlot == index || _currentlySelectedSlot == -1) {
								if (_mode != ViewMode.ShowingTroopAndTroopSelect && _mode != ViewMode.ShowingTroopNoCommanderSelected) {
										HandleConfirmArmyClick(gameObject);
										_hasArmyChanged = false;
								}else {
										SetMode (ViewMode.ShowingTroopNoCommanderSelected);
								}
						} else {
								if (_mode != ViewMode.ShowingTroopAndTroopSelect && _mode != ViewMode.ShowingTroopNoCommanderSelected) {
										SetMode (ViewMode.ShowingTroopAndTroopSelect);
								}
						}
		}else{
				if (_mode != ViewMode.ShowingTroopNoCommanderSelected) {
						SetMode (ViewMode.ShowingTroopNoCommanderSelected);
				}
		}
		
		// The removed slot becomes the selected one, and the selector is cleared to match its
		// now-empty state.
		_currentlySelectedSlot = index;
		_troopsSelector.SelectUnit(0);
		
	}
	
	/// <summary>
	/// Discards all pending edits by rebuilding the slots from the model army and refilling the
	/// pool from the cached model list. The stats refresh runs while the slot index is still set,
	/// and the index is cleared afterwards.
	/// </summary>
	void HandleCancelArmyClick(GameObject go){
		List<IUnitSlot> slots = new List<IUnitSlot>();
		foreach(var slot in _currentCommander.Commander.Army.TroopSlots){
			MutableUnitSlot mus = new MutableUnitSlot(slot);
			slots.Add(mus);
		}
		_modifiedArmy.Slots = slots;
		
		_hasArmyChanged = false;
		_modifiedTroopPool.Clear ();
		foreach(var info in _cachedTroopPoolFromModel){
			_modifiedTroopPool.Add (info);
		}
		UpdateUIOnTroopNumberChanged();
		_currentlySelectedSlot = -1;

		SetMode(ViewMode.ShowingCommanderAndArmyStatus);
	}
	
	/// <summary>
	/// Sends the working slots to the mediator and returns to the commander layout. _hasArmyChanged
	/// and the slots' Modified flags stay set until NotifySquadUpdateComplete.
	/// </summary>
	public void SubmitChanges(){
		(_mediator as CommandersArmyManagementMediator).SubmitArmy(_currentCommander.Id, _modifiedArmy.Slots);
		SetMode(ViewMode.ShowingCommanderAndArmyStatus);
	}

	/// <summary>
	/// With no pending edits this just closes back to the commander layout and ends the button's
	/// network activity state, because no response will come.
	/// </summary>
	void HandleConfirmArmyClick(GameObject go){
				if (_hasArmyChanged) {
					SubmitChanges ();
				} else {
						SetMode (ViewMode.ShowingCommanderAndArmyStatus);
						_confirmCancelArmy.NotifyNetworkActivityComplete();
				}
	}

		/// <summary>
		/// Restores the selected slot's equipment from the snapshot taken in
		/// HandleManageEquipmentClick, which undoes the live edits made by HandleEquipmentSelected,
		/// then clears the snapshot.
		/// </summary>
		void HandleCancelEquipClick(GameObject go){
				SetMode(ViewMode.ShowingTroopAndTroopSelect);
				_modifiedArmy.Slots[_currentlySelectedSlot].Equipment.Clear();
				_modifiedArmy.Slots[_currentlySelectedSlot].Equipment.AddRange(_cachedEquipmentForSlot);
				_cachedEquipmentForSlot.Clear();
				UpdateUIOnTroopNumberChanged();
		}
		
		/// <summary>
		/// Commits the staged equipment from the selector into the selected slot, marks the slot
		/// and army as changed, and refreshes the stats and equipment levels before returning to
		/// troop selection.
		/// </summary>
		void HandleConfirmEquipClick(GameObject go){
				(_modifiedArmy.Slots[_currentlySelectedSlot] as Belvevik.Kotr.Model.MutableUnitSlot).Equipment.Clear();
				(_modifiedArmy.Slots[_currentlySelectedSlot] as Belvevik.Kotr.Model.MutableUnitSlot).Equipment.AddRange( _equipmentSelector.CurrentEquipmentOnSlot );
				(_modifiedArmy.Slots[_currentlySelectedSlot] as Belvevik.Kotr.Model.MutableUnitSlot).Modified = true;
				_hasArmyChanged = true;
				
				UpdateUIOnTroopNumberChanged();
				UpdateEquipmentData();
				
				SetMode(ViewMode.ShowingTroopAndTroopSelect);
		}


		#region DataSetAccess

		/// <summary>
		/// Returns the pool's count for unitId using List.Find on the working pool.
		/// </summary>
		int GetModifiedTroopPoolCount(int unitId){
				return _modifiedTroopPool.Find (obj => obj.Id == unitId).Count;
		}

		/// <summary>
		/// Mediator callback after a submission has been answered. It clears the change flag and
		/// every slot's Modified flag, then shows the commander layout.
		/// </summary>
		public void NotifySquadUpdateComplete() {
				_confirmCancelArmy.NotifyNetworkActivityComplete();
				_hasArmyChanged = false;
				foreach(var slot in _modifiedArmy.Slots){
					((MutableUnitSlot)slot).Modified = false;
				}
				SetMode(ViewMode.ShowingCommanderAndArmyStatus);
		}

		/// <summary>
		/// Receives the model's troop pool. With no pending edits the working pool is replaced
		/// outright. With pending edits, each unit's change since the last cached list is applied
		/// to the working pool: cached 10, new 12 and working 7 gives 9. Units new to the cache are
		/// appended to the working pool.
		/// </summary>
		public void UpdateTroopSelector(List<UnitInfo> units) {
				if (_hasArmyChanged == false) {
						_modifiedTroopPool.Clear ();
						foreach (var info in units) {
								_modifiedTroopPool.Add (info);
						}
				} else {
					
						foreach (var newInfo in units) {
								UnitInfo oldInfo = _cachedTroopPoolFromModel.Find (obj => obj.Id == newInfo.Id);
								if (oldInfo != null) {
										int diff = newInfo.Count - oldInfo.Count;
										if (diff != 0) {
												int primIndex = _modifiedTroopPool.FindIndex (obj => obj.Id == newInfo.Id);

												//army service has trouble updating the model after an army change
												if ((_modifiedTroopPool [primIndex].Count + diff) < 0) {
														//reset the panel and update all UI
														List<IUnitSlot> resetSlots = new List<IUnitSlot>();
														foreach (var slot in _currentCommander.Commander.Army.TroopSlots) {
																resetSlots.Add(new MutableUnitSlot(slot));
														}
														_modifiedArmy.Slots = resetSlots;
														_hasArmyChanged = false;
														SetMode (ViewMode.ShowingCommanderAndArmyStatus);

														//update pool
														_modifiedTroopPool.Clear ();
														foreach (var info in units) {
																_modifiedTroopPool.Add (info);
														}
														// The pool already holds the full new list at this
														// point, so the remaining units need no delta.
														break;
												} else {
														_modifiedTroopPool [primIndex] = new UnitInfo (_modifiedTroopPool [primIndex].Id, _modifiedTroopPool [primIndex].Count + diff, _modifiedTroopPool [primIndex].Unlocked);
														// Stats are refreshed only when the edited slot uses
														// the unit whose count moved.
														if (_currentlySelectedSlot >= 0 && _modifiedArmy.Slots[_currentlySelectedSlot].UnitId == newInfo.Id) {
																UpdateUIOnTroopNumberChanged ();
														}
												}
										}

								} else {
										_modifiedTroopPool.Add (newInfo);
								}


						}
				}
				// The list is stored as received, so the next call measures its deltas against it.
				_cachedTroopPoolFromModel = units;
				_troopsSelector.ModelUpdate (_modifiedTroopPool);
		}

		/// <summary>
		/// Clears the heal button's network activity state once the heal response arrives.
		/// </summary>
		public void NotifyHealResponseReceived() {
				_healArmy.GetTimeButton().NotifyNetworkActivityComplete();
		}

		/// <summary>
		/// Clears the army status, then resolves the commander through the mediator and resets with
		/// that data.
		/// </summary>
		public void ResetPanel(int commanderId) {
				_armyStatus.Reset();
				ResetPanel((_mediator as CommandersArmyManagementMediator).GetCommanderData(commanderId));
		}

		/// <summary>
		/// Forces the commander layout for this commander, clears the change flag and refreshes
		/// every widget.
		/// </summary>
		public void ResetPanel(CommanderData commander) {
				SetMode (ViewMode.ShowingCommanderAndArmyStatus, commander);
				_hasArmyChanged = false;
				UpdatePanel (commander);
		}

		/// <summary>
		/// Only a different, non-null commander updates the commandable units, resets the layout
		/// and clears the change flag. Re-selecting the same commander keeps pending edits and only
		/// refreshes, and a null commander is passed on to UpdatePanel unchanged.
		/// </summary>
		public void CommanderSelected(CommanderData commander) {
				//allows for switching to the same commander
				if (commander != null && commander != _currentCommander) {
						_troopsSelector.SetCommandableUnits (commander.Level.TroopRestrictions);
						SetMode (ViewMode.ShowingCommanderAndArmyStatus, commander, false);
						_hasArmyChanged = false;
				}
				UpdatePanel (commander);
		}

		/// <summary>
		/// Every frame in which the commander is injured, not healing, and idle or defending (the
		/// case where SetMode shows the heal widget), this re-reads the healing cost and the
		/// remaining heal time and refreshes the heal widget's costs, affordability and button.
		/// </summary>
		void Update() {
			if (_currentCommander != null) {
				if (_currentCommander.Commander.IsInjured && !_currentCommander.Commander.IsHealing) {
					if ((_currentCommander.Commander.State == CommanderState.IDLE) ||
						(_currentCommander.Commander.State == CommanderState.DEFENDING)) {
						CommanderHealingCost healingCost = CommanderService.GetHealingCost(_currentCommander.Id);
						long healTimeLeft = CommanderService.GetCommanderHealTime(_currentCommander.Id);

						var resources = new ResourceBundle(healingCost.SilverCost, healingCost.FoodCost, 0, healingCost.WoodCost, healingCost.OreCost, 0);
						_healArmy.GetResources().SetCosts(resources, false);
						_healArmy.GetResources().SetTitle("Healing costs:");
						bool canAfford = _healArmy.GetResources().UpdateCanAfford( SettlementService.GetCurrentResources() );
						_healArmy.GetResources().SetState(true);
						
						_healArmy.GetTimeButton().SetTimeRemaining(healTimeLeft * 1000);
						_healArmy.GetTimeButton().SetButtonText("Heal All");
						// The handler is removed before it is added, so it is attached at most
						// once; when the heal is unaffordable it stays detached and the button is
						// disabled.
						_healArmy.GetTimeButton().GetEventListener().onClick -= HealButtonClicked;
						if (canAfford) {
							_healArmy.GetTimeButton().GetEventListener().onClick += HealButtonClicked;
						}

						_healArmy.GetTimeButton().SetEnabled(canAfford);
					}
				}
			}
		}

		/// <summary>
		/// Refreshes the panel from commander data. The layout is reset only when the commander
		/// differs or its state, injury or healing flag changed. Slots are rebuilt from the model
		/// only when there are no pending edits. _currentCommander is assigned last, so the
		/// comparisons above see the previous commander.
		/// </summary>
		public void UpdatePanel(CommanderData commander) {
				//only reset the mode elements when commanders change or their statuses change
				if (_currentCommander != null && commander != null) {
				if((_currentCommander.Commander.Id == commander.Id && (_currentCommander.Commander.State != commander.Commander.State || 
						 _currentCommander.Commander.IsInjured != commander.Commander.IsInjured || 
						 _currentCommander.Commander.IsHealing != commander.Commander.IsHealing))
						 || (_currentCommander.Commander.Id != commander.Id)){
							SetMode (ViewMode.ShowingCommanderAndArmyStatus, commander, false);
							_hasArmyChanged = false;

						}
				}
				
				if (commander != null && commander.Commander != null) {
						_commanderVisuals.SetCommanderData(commander, 0);

						_commanderInfo.SetCommanderData(commander);

						_armyStatus.SelectedCommanderId = commander.Id;
						//Troop grid UI
						_troopsGrid.SetGridInteractable(((commander.Commander.State == CommanderState.IDLE) ||
								(commander.Commander.State == CommanderState.DEFENDING))
								&& !commander.Commander.IsHealing
								&& !commander.Commander.IsInjured);

						//Troop Visuals UI
						_statsInfo.SetAllTroops(commander.CommanderStats);
						
						// The heal widget is filled even when the commander is not injured;
						// SetMode decides whether it is shown. Here the time comes from
						// healingCost.Time, while Update uses GetCommanderHealTime.
						CommanderHealingCost healingCost = CommanderService.GetHealingCost(commander.Id);
						var resources = new ResourceBundle(healingCost.SilverCost, healingCost.FoodCost, 0, healingCost.WoodCost, healingCost.OreCost, 0);
						_healArmy.GetResources().SetCosts(resources, false);
						_healArmy.GetResources().SetTitle("Healing costs:");
						bool canAfford = _healArmy.GetResources().UpdateCanAfford( SettlementService.GetCurrentResources() );
						_healArmy.GetResources().SetState(true);
						
						_healArmy.GetTimeButton().SetTimeRemaining(healingCost.Time * 1000);
						_healArmy.GetTimeButton().SetButtonText("Heal All");
						_healArmy.GetTimeButton().GetEventListener().onClick -= HealButtonClicked;
						if (canAfford) {
							_healArmy.GetTimeButton().GetEventListener().onClick += HealButtonClicked;
						}
						
						_healArmy.GetTimeButton().SetEnabled(canAfford);




						if (commander.Commander.Army != null) {
								if(!_hasArmyChanged){
										int index = 0;
										List<IUnitSlot> currentSlots = new List<IUnitSlot>();
										foreach (var slot in commander.Commander.Army.TroopSlots) {
												//switch to modified slot
												MutableUnitSlot modSlot = new MutableUnitSlot(slot);
												currentSlots.Add(modSlot);
												index++;
										}
										_modifiedArmy.Slots = currentSlots;
								}
						}
				}
				// A null commander is stored as well, which makes CurrentCommanderId return 0.
				_currentCommander = commander;
		}

		/// <summary>
		/// Requests a heal for the current commander; the reply ends in NotifyHealResponseReceived.
		/// </summary>
		void HealButtonClicked(GameObject go){
			CommanderService.HealCommander(_currentCommander.Id);
		}

		#endregion
		#region Mode Toggles
		
		
		/// <summary>
		/// Stores the new mode first, then applies the matching visibility lists. The commander
		/// argument is used only by the commander layout and defaults to _currentCommander.
		/// syncRowTransition is passed to the row in the commander and empty slot layouts, while
		/// troop selection derives its own flag and the equipment layout always passes true.
		/// </summary>
		void SetMode(ViewMode mode, CommanderData commander = null, bool syncRowTransition = true) {
				ViewMode previousMode = _mode;
				_mode = mode;
				switch (_mode) {
						
						
						
				case ViewMode.ShowingCommanderAndArmyStatus:
						if (commander == null) {
								commander = _currentCommander;
						}
						_row.SetWidgetsActive(_commanderAndArmyStatusListRow, syncRowTransition);
						
						if (commander != null) {
								// The heal layout is chosen only for an injured, non-healing
								// commander who is idle or defending, the same condition Update
								// uses.
								if (commander.Commander.IsInjured && !commander.Commander.IsHealing) {
										if ((commander.Commander.State == CommanderState.IDLE) ||
												(commander.Commander.State == CommanderState.DEFENDING)) {
											_armyInfoCol.SetWidgetsActive(_armyInfoColumnStatsPointsAndHeal, true);
										} else {
											_armyInfoCol.SetWidgetsActive(_armyInfoColumnStatsAndPoints, true);
										}
								} else {
										_armyInfoCol.SetWidgetsActive(_armyInfoColumnStatsAndPoints, true);
								}
								
								_troopsGridCol.SetWidgetsActive(_troopGridColumnArmyStatus, true);
						}
						
						break;
				case ViewMode.ShowingTroopAndTroopSelect:
						// The row transition flag is false when arriving from the commander layout
						// and true from any other layout.
						_row.SetWidgetsActive(_troopAndTroopSelectorRow, previousMode != ViewMode.ShowingCommanderAndArmyStatus);
						_troopsGridCol.SetWidgetsActive(_troopGridColumnTroopSelector, false);
						_armyInfoCol.SetWidgetsActive(_armyInfoColumnStatsPointsConfirm, true);
						_troopSetupCol.SetWidgetsActive(_troopColumnTroopSelect, true);
						_troopVisual.ShowEquipmentAndCosts( true, false, true);

						// The army confirm/cancel reflects whether edits are pending.
						if (_hasArmyChanged) {
							_confirmCancelArmy.SetActiveState(true, true);
						} else {
							_confirmCancelArmy.SetActiveState(false, true);
						}
						break;
				case ViewMode.ShowingTroopNoCommanderSelected:
						//active: basicsarmyinformation
						//active: troopmodifier
						//active: "no user selected"
						//inactive: Commandervisuals, commanderinfo, troop visuals, no user plate, use visual texts
						_row.SetWidgetsActive(_troopAndNoSelectedRow, syncRowTransition);
						_troopsGridCol.SetWidgetsActive(_troopGridColumnTroopSelector, false);
						_armyInfoCol.SetWidgetsActive(_armyInfoColumnStatsPointsConfirm, true);
						
						if (_hasArmyChanged) {
								_confirmCancelArmy.SetActiveState(true, true);
						} else {
								_confirmCancelArmy.SetActiveState(false, true);
						}
						break;
				// In the equipment layout the army confirm/cancel is turned off and the army info
				// column drops back to stats and points.
				case ViewMode.ShowingTroopAndEquipmentSelect:
						_row.SetWidgetsActive(_troopAndEquipmentSelectorRow, true);
						_armyInfoCol.SetWidgetsActive(_armyInfoColumnStatsAndPoints, true);
						_troopSetupCol.SetWidgetsActive(_troopColumnEquipmentSelect, true);

						_troopVisual.ShowEquipmentAndCosts(false, false, true);
						_confirmCancelArmy.SetActiveState(false, false);
						break;
				}
		}
		
		
		/// <summary>
		/// Advances to the next layout in enum order and wraps after the last one: from
		/// ShowingTroopAndEquipmentSelect (3), the next value 4 equals ViewMode_MAX, so it becomes
		/// 0.
		/// </summary>
		void ToggleMode() {
				int modeNumber = (int)_mode;
				if (++modeNumber == (int)ViewMode.ViewMode_MAX) {
						modeNumber = 0;
				}
				
				ViewMode newMode = (ViewMode)modeNumber;
				SetMode(newMode);
		}

		/// <summary>
		/// When the selector reports an applied selection (state true), the selector's equipment is
		/// written straight into the selected slot, and the equipment confirm is enabled only while
		/// the total weight is within the unit's maximum. A refused choice on locked equipment
		/// shows a popup, which carries the equipment id when that equipment is being researched.
		/// </summary>
		private void HandleEquipmentSelected(bool state, bool unlocked, bool researching, Equipment equipment) {
				if (state) {
						_hasArmyChanged = true;
						_equipmentConfirmCancel.SetConfirmCancelEnabled (_equipmentSelector.CurrentEquipmentWeight <= _equipmentSelector.MaxEquipmentWeightForUnit, true);
						(_modifiedArmy.Slots [_currentlySelectedSlot] as Belvevik.Kotr.Model.MutableUnitSlot).Equipment.Clear ();
						(_modifiedArmy.Slots [_currentlySelectedSlot] as Belvevik.Kotr.Model.MutableUnitSlot).Equipment.AddRange (_equipmentSelector.CurrentEquipmentOnSlot);
						UpdateUIOnTroopNumberChanged ();
						UpdateEquipmentData ();
				} else if(!unlocked) {
								ControllerData controllerData = new ControllerData();
								controllerData.TypeOfUI = Belvevik.StateManager.Client.UITypes.DIALOG;
								controllerData.Animated = false;
						if (!researching) {
								GameObject popup = _stateManager.InstantiateUI ("PopupWindowSmall", controllerData, new object[]{
										"NoEquipPopup"
								});
								
								_stateManager.ShowUI (popup);
						}else{
								GameObject popup = _stateManager.InstantiateUI ("PopupWindowSmall", controllerData, new object[]{
										"ResearchingEquipPopup",
										equipment.Id
								});
								_stateManager.ShowUI (popup);
						}
				}
		}

		/// <summary>
		/// Snapshot of the selected slot's equipment taken when entering the equipment layout;
		/// HandleCancelEquipClick restores it.
		/// </summary>
		private List<int> _cachedEquipmentForSlot = new List<int>();
		/// <summary>
		/// Runs only when entering the equipment layout. It points the selector at the slot's
		/// equipment and unit and snapshots the equipment first, so a later cancel can undo the
		/// live edits made by HandleEquipmentSelected.
		/// </summary>
		void HandleManageEquipmentClick(GameObject go){
				if (_mode != ViewMode.ShowingTroopAndEquipmentSelect) {
						SetMode(ViewMode.ShowingTroopAndEquipmentSelect);
						_equipmentConfirmCancel.SetConfirmCancelEnabled(true, false);
						_equipmentSelector.CurrentEquipmentOnSlot = _modifiedArmy.Slots[_currentlySelectedSlot].Equipment;
						//cache config
						_cachedEquipmentForSlot.Clear();
						_cachedEquipmentForSlot.AddRange(_modifiedArmy.Slots[_currentlySelectedSlot].Equipment);

						_equipmentSelector.UnitId = _modifiedArmy.Slots[_currentlySelectedSlot].UnitId;
				}
		}
	#endregion
}
