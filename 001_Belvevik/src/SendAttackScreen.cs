/*
 * A Unity screen for choosing which districts of a target kingdom to attack and which commander to
 * send. InitUI unpacks six arguments into SetTarget, which resets the selection and asks the HUD
 * commanders bar to pick an attack-capable commander; the bar reports choices back through
 * CommanderSelected. Clicks on the round district map toggle one of four production districts by
 * quadrant, and the keep button toggles the keep, which can only ride along with another district.
 * UpdateSelectedDistrictVisuals turns the district list and commander into hints, highlights and
 * the attack button state. AttackPressed may show a shield warning first, then ContinueWithAttack
 * raises OnAttack and closes the screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belvevik.Kotr;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.WorldMap.Mediators;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;
using Belvevik.StateManager.API;

public class SendAttackScreen : MediatedUi, IUIManaged
{

	[SerializeField]
	private UIImageButton _closeButton = null;

	[SerializeField]
	private TweenGroup _showHideGroup;

	[SerializeField]
	private UILabel _yourKingdomLabel;

	[SerializeField]
	private SigilSpriteController _sigilController;

	[SerializeField]
	private List<UILabel> _wallLevelLabels;

	[SerializeField]
	private Vector2 _centerOffset = new Vector2(25f, 29f);
	/// <summary>
	/// Kept squared so OnClick can compare it with sqrMagnitude without a square root. For example,
	/// a hit at (200, 200) gives 80000, which is more than 75625, so it is ignored.
	/// </summary>
	private float _circleRadiusSq = 275f*275f;

	[SerializeField]
	private List<GameObject> _selectedDisticts;

	[SerializeField]
	private GameObject _commanderDetailsColumnHolder;

	[SerializeField]
	private GameObject _chooseDistrictsHint;

	[SerializeField]
	private GameObject _chooseCommanderHint;

	[SerializeField]
	private GameObject _districtColors;

	[SerializeField]
	private GameObject _outerArrows;

	[SerializeField]
	private UIImageButton _attackButtonGroup;

	[SerializeField]
	private UIEventListener _attackButton;

	[SerializeField]
	private UIEventListener _keepDistrictButton;

	[SerializeField]
	private UILabel _attackTravelTimeLabel;
	private WorldMapManager _worldMapManager;
	private HudCommandersBar _commandersRow;
	private CommanderData _idleCommanderSelected = null;
	/// <summary>
	/// The order matters: OnClick and KeepDistrictClicked use indices 0 to 4 by position, and
	/// UpdateSelectedDistrictVisuals pairs index i with _selectedDisticts[i]. That means
	/// _selectedDisticts needs at least five objects in this order.
	/// </summary>
	private List<string> _districtIds = new List<string>() { Utilities.DISTRICT_TIMBER_PRODUCTION, Utilities.DISTRICT_STONE_PRODUCTION, Utilities.DISTRICT_ORE_PRODUCTION, Utilities.DISTRICT_FOOD_PRODUCTION, Utilities.DISTRICT_KEEP };
	/// <summary>
	/// Holds the districts chosen for the attack. UpdateSelectedDistrictVisuals clears it when the
	/// keep is the only entry.
	/// </summary>
	private List<string> _selectedDistricsIds = new List<string>(5);
	
	private IUIStateManager _stateManager;
	private TravelPath _travelPath;


	public string TargetKingdomId;
	public string TargetKingdomName;
	public int TargetKingdomLevel;
	private bool _inLevelRange = true;

	/// <summary>
	/// The handler receives the _selectedDistricsIds instance itself, and ResetUI clears that list
	/// right after the invoke. A handler that needs the ids later has to copy them.
	/// </summary>
	public delegate void AttackDistricts(string targetKingdomId, List<string> districtIDs, int withCommanderId, TravelPath tp);
	public AttackDistricts OnAttack;

	public TweenGroup.AllTweensCompleted SecondaryShowCallback { get; set; }
	public TweenGroup.AllTweensCompleted SecondaryHideCallback { get; set; }


	/// <summary>
	/// The keep is added only when some other district is already selected. With an empty list, a
	/// click changes nothing except refreshing the visuals.
	/// </summary>
	private void KeepDistrictClicked(GameObject go)
	{
		if (_selectedDistricsIds.Contains(_districtIds[4]))
		{
			_selectedDistricsIds.Remove(_districtIds[4]);
		}
		else 
		{
			if(_selectedDistricsIds.Count > 0)
				_selectedDistricsIds.Add(_districtIds[4]);
		}

		UpdateSelectedDistrictVisuals();
	}

	/// <summary>
	/// Runs directly with a null argument, or as the confirm callback of the shield popup; the
	/// argument is not used. An out-of-range target only opens the level banding popup. Otherwise
	/// it needs an attack-capable commander and at least one district that is not just the keep.
	/// When OnAttack has no handler, nothing happens at all.
	/// </summary>
	private void ContinueWithAttack(GameObject go)
	{
		if (!_inLevelRange)
		{
			Belvevik.StateManager.Client.ControllerData ctrlData = new Belvevik.StateManager.Client.ControllerData();
			ctrlData.TypeOfUI = Belvevik.StateManager.Client.UITypes.POPUP;
			ctrlData.Animated = true;
			var popup = _stateManager.InstantiateUI("PopupWindowSmall", ctrlData, "LevelBandingPopup");
			_stateManager.ShowUI(popup);
		}
		else if (_idleCommanderSelected != null && _idleCommanderSelected.CanAttack && _selectedDistricsIds.Count > 0)
		{
			if (_selectedDistricsIds.Count == 1 && _selectedDistricsIds.Contains(_districtIds[4]))
				return;

			if (OnAttack != null)
			{
				OnAttack.Invoke(TargetKingdomId, _selectedDistricsIds, _idleCommanderSelected.Id, _travelPath);
				ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/Attack_Button", typeof(AudioClip)) as AudioClip);

				// Resetting before Close clears the districts and commander so the next opening
				// starts empty.
				ResetUI();

				_worldMapManager.ClearPlannedPath();
				Close();
			}
		}
	}

	private void AttackPressed(GameObject go)
	{		
		// While a shield is active, the attack waits for the player to confirm in a popup. The
		// popup gets the remaining time and ContinueWithAttack as its callback.
		if (SettlementService.GetShieldTimeRemaining() > 0)
		{
			var popup = _stateManager.InstantiateUI("ShieldAttackPopup", SettlementService.GetShieldTimeRemaining(), new UIEventListener.VoidDelegate(ContinueWithAttack), false);
			_stateManager.ShowUI(popup);
		}
		else
		{
			ContinueWithAttack(null);
		}
	}

	/// <summary>
	/// Converts the last UI hit point into offset screen units. The point is scaled by half the
	/// screen height, and the map centre offset is subtracted. For example, with a height of 768
	/// and a hit at (0.2, 0.1), the result is (51.8, 9.4), which is inside the radius and has x ≥ 0
	/// and y &gt; 0, so Ore is toggled.
	/// </summary>
	private void OnClick()
	{	
		float halfScreenY = Utilities.GetNonRetinaScreenSize().y * 0.5f;
		Vector2 hitPosition = new Vector3(UICamera.lastHit.point.x * halfScreenY - _centerOffset.x, UICamera.lastHit.point.y * halfScreenY - _centerOffset.y);
		// Clicks on or outside the circle do not change the selection.
		if (hitPosition.sqrMagnitude >= _circleRadiusSq)
			return;

		// Quadrants: x < 0 and y > 0 is timber, x < 0 and y ≤ 0 is stone, x ≥ 0 and y > 0 is ore,
		// and x ≥ 0 and y ≤ 0 is food.
		if (hitPosition.x < 0)
		{
			//Timber
			if (hitPosition.y > 0)
			{
				if (_selectedDistricsIds.Contains(_districtIds[0]))
				{
					_selectedDistricsIds.Remove(_districtIds[0]);
				}
				else
				{
					_selectedDistricsIds.Add(_districtIds[0]);
				}		
			}
			//Stone
			else
			{
				if (_selectedDistricsIds.Contains(_districtIds[1]))
				{
					_selectedDistricsIds.Remove(_districtIds[1]);
				}
				else
				{
					_selectedDistricsIds.Add(_districtIds[1]);

				}
			}
		}
		//Ore
		else if (hitPosition.y > 0)
		{
			if (_selectedDistricsIds.Contains(_districtIds[2]))
			{
				_selectedDistricsIds.Remove(_districtIds[2]);
			}
			else
			{
				_selectedDistricsIds.Add(_districtIds[2]);
			}
		}
		//Food
		else
		{
			if (_selectedDistricsIds.Contains(_districtIds[3]))
			{
				_selectedDistricsIds.Remove(_districtIds[3]);
			}
			else
			{
				_selectedDistricsIds.Add(_districtIds[3]);
			}
		}

		UpdateSelectedDistrictVisuals();
	}

	private void UpdateSelectedDistrictVisuals()
	{
		// Deselecting the last production district would leave only the keep, so the keep is
		// dropped as well.
		if (_selectedDistricsIds.Count == 1 && _selectedDistricsIds.Contains(_districtIds[4]))
			_selectedDistricsIds.Clear();

		_chooseDistrictsHint.SetActive(_selectedDistricsIds.Count < 1);
		_districtColors.SetActive(_selectedDistricsIds.Count < 1);

		// Travel time is computed only when attacking is possible, from the commander and the
		// number of points in _travelPath.
		bool enableAttack = _selectedDistricsIds.Count > 0 && _idleCommanderSelected != null && _idleCommanderSelected.CanAttack;
		_attackButtonGroup.enabled = enableAttack;
		_attackTravelTimeLabel.gameObject.SetActive(enableAttack);		
		if (enableAttack)
		{
			long travelTime = _idleCommanderSelected.TravelTimeMiliseconds(_travelPath.Points.Count);
			_attackTravelTimeLabel.text = string.Format(L10NUtils.Localize("send_attack_travel_time"), L10NUtils.LocalizeTime(travelTime));
		}

		int i = 0;
		foreach (var districtId in _districtIds)
		{
			_selectedDisticts[i].SetActive(_selectedDistricsIds.Contains(districtId));
			i++;
		}				
	}

	protected override void Awake()
	{
		base.Awake();
		_stateManager = ClientSingleton.Instance.UIStateManager;
		// Removing before adding keeps at most one AttackPressed subscription from this instance.
		_attackButton.onClick -= AttackPressed;
		_attackButton.onClick += AttackPressed;
		_attackButtonGroup.enabled = false;
		_attackTravelTimeLabel.gameObject.SetActive(false);
		
		_keepDistrictButton.onClick += KeepDistrictClicked;

		// The cast throws if the scene component registered under this key is not a
		// HudCommandersBar.
		_commandersRow = (HudCommandersBar)_stateManager.SceneComponents["MapCommanderBar"];
		UIEventListener.Get(_closeButton.gameObject).onClick -= OnCloseClick;
		UIEventListener.Get(_closeButton.gameObject).onClick += OnCloseClick;
	}

	protected void OnCloseClick(GameObject go) { Close(); }
	public void Close() { _stateManager.HideUI(gameObject); }

	/// <summary>
	/// _travelPath is stored before ResetUI so that any travel-time computation during the reset
	/// uses the new path.
	/// </summary>
	public void SetTarget(string kingdomId, string kingdomName, int kingdomLevel, bool inLevelRange, TravelPath path)
	{
		_sigilController.SetupSigilOwner(kingdomId, kingdomName, true);
		TargetKingdomId = kingdomId;
		TargetKingdomName = kingdomName;
		_travelPath = path;
		_inLevelRange = inLevelRange;
		ResetUI(true);
		UpdatePlayerLevel(kingdomLevel);
	}

	/// <summary>
	/// Stores the value in TargetKingdomLevel and shows it with TargetKingdomName, so the name must
	/// already be set, as SetTarget does.
	/// </summary>
	public void UpdatePlayerLevel(int playerLevel)
	{
		TargetKingdomLevel = playerLevel;
		_yourKingdomLabel.text = string.Format(L10NUtils.Localize("defenses_screen_kingdom_name"), TargetKingdomName, TargetKingdomLevel);
	}

	private void ViewArmy(int commanderId)
	{
		CommanderScreenArgs args;
		args = new CommanderScreenArgs();
		args.commanderIdToShow = commanderId;
		args.mode = CommandersScreen.ScreenMode.ARMY_MANAGEMENT;
		var commanderScreen = ClientSingleton.Instance.UIStateManager.InstantiateUI("CommandersScreen", args);
		_stateManager.ShowUI(commanderScreen);
	}

	private void SelectedComanderUpdated(CommanderData commanderData)
	{
		CommanderSelected(commanderData);
	}

	/// <summary>
	/// A null commander hides the details column. A commander that cannot attack only clears the
	/// selection and shows the hint. Both cases end in UpdateSelectedDistrictVisuals, so the attack
	/// button follows the new state.
	/// </summary>
	private void CommanderSelected(CommanderData commanderData)
	{
		if (commanderData == null)
		{
			_idleCommanderSelected = null;
			_chooseCommanderHint.SetActive(true);
			_commanderDetailsColumnHolder.SetActive(false);			
			UpdateSelectedDistrictVisuals();
			return;
		}

		if (commanderData.CanAttack)
		{
			_idleCommanderSelected = commanderData;

			_chooseCommanderHint.SetActive(false);

			_attackTravelTimeLabel.gameObject.SetActive(true);
			long travelTime = _idleCommanderSelected.TravelTimeMiliseconds(_travelPath.Points.Count);
			_attackTravelTimeLabel.text = string.Format(L10NUtils.Localize("send_attack_travel_time"), L10NUtils.LocalizeTime(travelTime));
		}
		else
		{
			_idleCommanderSelected = null;
			_chooseCommanderHint.SetActive(true);

			_attackTravelTimeLabel.gameObject.SetActive(false);
		}		
		
		UpdateSelectedDistrictVisuals();
	}

	/// <summary>
	/// Expects the world map manager, target id, name, level, in-range flag and travel path in that
	/// order. With fewer than six arguments it logs and leaves the previous state; arguments of the
	/// wrong type make the casts throw.
	/// </summary>
	public void InitUI(params object[] args)
	{
		//Worldmap manager, target id, target name, target level, in level range, travel path
		if (args.Length < 6)
		{
			Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.ERROR, string.Format("InitUI for SendAttacksScreen requires all the args describing the target Kingdom to open"));
			return;
		}
		_worldMapManager = (WorldMapManager)args[0];
		string targetKingdomId = (string)args[1];
		string targetName = (string)args[2];
		int targetLevel = (int)args[3];
		bool inLevelRange = (bool)args[4];
		TravelPath path = (TravelPath)args[5];
		SetTarget(targetKingdomId, targetName, targetLevel, inLevelRange, path);

		// The mediator is created only once and is then updated every second.
		if (_mediator == null)
		{
			_mediator = new SendAttackScreenMediator(this);
			UpdateInterval = 1.0f;
		}
	}
	/// <summary>
	/// Clears the bar's selection before re-subscribing and, if requested, auto-selecting. The
	/// district list is emptied before the visual refresh, so the attack button ends up disabled
	/// whatever commander is set.
	/// </summary>
	private void ResetUI(bool autoSelect = false)
	{
		if(_commandersRow != null)
		{
			_commandersRow.ClearSelectedCommander();
			_commandersRow.SuscribeCommanderSelect(CommanderSelected, false);
			_commandersRow.SubscribeSelectedCommanderChange(SelectedComanderUpdated, false);
			if(autoSelect) _commandersRow.SelectValidAttackCommander();
		}

		_attackButtonGroup.enabled = false;
		_attackTravelTimeLabel.gameObject.SetActive(false);

		_chooseDistrictsHint.SetActive(true);
		_chooseCommanderHint.SetActive(true);
		_selectedDistricsIds.Clear();
		UpdateSelectedDistrictVisuals();
		_idleCommanderSelected = null;
	}

	public void ShowUI(OnAnimationCompleted callback)
	{
		ResetUI();
		
		((SendAttackScreenMediator)_mediator).ManualRefresh();	

		// Starting from the tween's initial scale keeps the show animation from jumping.
		gameObject.transform.localScale = GetComponent<TweenScale>().from;
		// Rebuilds the callback as a TweenGroup delegate from its target and method. Assigning it
		// replaces any earlier handler, and then the secondary callback is added.
		_showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
		if (SecondaryShowCallback != null)
		{
			_showHideGroup.onFinished += SecondaryShowCallback;
		}
		_showHideGroup.Play(true);
		StartCoroutine(AutoSelectCommander());
	}

	private IEnumerator AutoSelectCommander()
	{
		// Waiting one frame lets the show sequence finish before the bar picks a commander.
		yield return null;
		_commandersRow.SelectValidAttackCommander();

	}

	public void HideUI(OnAnimationCompleted callback)
	{

		// Hiding also dismisses the world map radials, removes the mediator and unsubscribes from
		// the commanders bar, whose selection is cleared.
		_worldMapManager.DismissRadials();
		
		_showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
		if (SecondaryHideCallback != null)
		{
			_showHideGroup.onFinished += SecondaryHideCallback;
		}

		_showHideGroup.Play(false);
		RemoveMediator();
		if (_commandersRow != null)
		{
			_commandersRow.SuscribeCommanderSelect(CommanderSelected, true);
			_commandersRow.SubscribeSelectedCommanderChange(SelectedComanderUpdated, true);
			_commandersRow.ClearSelectedCommander();
		}
	}
}
