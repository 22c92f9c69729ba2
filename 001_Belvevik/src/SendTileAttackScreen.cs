/*
 * Drives a Unity screen for sending a commander to a resource tile. InitUI takes the world map
 * manager, target point, name, level, resource type and travel path, calls SetTarget, and creates
 * a SendTileAttackScreenMediator when none exists. The commander bar reports selections to
 * CommanderSelected, which stores an attack-capable commander and shows its travel time.
 * UpdateTile stores the tile and fills the owner, resource and fill-rate labels.
 * RefreshAttackOptions combines the stored tile and commander to decide which button groups
 * appear. Attack and swap presses pass through a shield check before OnAttack is raised and the
 * screen closes.
 */
using System;
using System.Collections;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Kotr.Model.ResourceTiles;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.WorldMap.Mediators;
using Belvevik.Lumberjack;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using UnityEngine;

public class SendTileAttackScreen : MediatedUi, IUIManaged
{
    public delegate void AttackTile(MapPoint point, int withCommanderId, TravelPath tp);

	public delegate void RecallCommander(int commanderId);
	[SerializeField]
	private UILabel _errorText;

    [SerializeField]
	private UIImageButton _closeButton;

	[SerializeField]
	private TweenGroup _showHideGroup;

	[SerializeField]
	private UILabel _title;

    [SerializeField]
	private GameObject _chooseCommanderGroup;

    [SerializeField]
	private GameObject _carryFilledGroup;

    [SerializeField]
	private SimpleProgressBar _carryFilled;

    [SerializeField]
	private UISprite _resourceIcon;

    [SerializeField]
	private UILabel _tileTitleLabel;

    [SerializeField]
	private UILabel _tileLevelLabel;

    [SerializeField]
	private UILabel _resQTYLabel;

    [SerializeField]
	private UILabel _resFillRateLabel;

    [SerializeField]
	private GameObject _occupied;

    [SerializeField]
	private GameObject _unoccupied;

    [SerializeField]
	private GameObject _foodImage;

    [SerializeField]
	private GameObject _oreImage;

    [SerializeField]
	private GameObject _silverImage;

    [SerializeField]
	private GameObject _stoneImage;

    [SerializeField]
	private GameObject _timberImage;

    [SerializeField]
	private SigilSpriteController _sigilController;

    [SerializeField]
	private UILabel _occupyingPlayerName;

    [SerializeField]
	private UILabel _occupyingCommanderName;

    [SerializeField]
	private UILabel _occupyingCommanderLvlQty;

    [SerializeField]
	private UILabel _occupyingArmyPointsQty;

    [SerializeField]
	private SimpleProgressBar _commanderArmyPointsProgress;

    [SerializeField]
	private UINetworkImageButton _tileAttackButton;

    [SerializeField]
	private UINetworkImageButton _returnCommanderButton;

    [SerializeField]
	private UINetworkImageButton _swapCommanderButton;

    [SerializeField]
	private GameObject _attackButtonGroup;

    [SerializeField]
	private GameObject _returnButtonGroup;

    [SerializeField]
	private GameObject _swapButtonGroup;

    [SerializeField]
	private UIEventListener _swapButtonEL;

    [SerializeField]
	private UIEventListener _attackButtonEL;

    [SerializeField]
	private UIEventListener _returnButtonEL;

    [SerializeField]
	private UILabel _attackTravelTimeLabel;

    [SerializeField]
	private GameObject _commanderDetailsColumnHolder;

	/// <summary>
	/// Raised by ContinueWithAttack with the target point, the selected commander's id and the
	/// stored travel path.
	/// </summary>
	public AttackTile OnAttack;

	/// <summary>
	/// Raised by ReturnPressed with the id of the commander occupying the tile.
	/// </summary>
	public RecallCommander OnRecall;

	private WorldMapManager _worldMapManager;

	private ResourceTile _resourceTile;

	private HudCommandersBar _commandersRow;

	private CommanderData _idleCommanderSelected;

	private IUIStateManager _stateManager;

	private TravelPath _travelPath;

	private MapPoint _targetPoint;

	/// <summary>
	/// -1 means the occupying commander has not yet been selected in the bar since the last
	/// ResetUI.
	/// </summary>
	private int _firstSelectedCommanderId = -1;

	/// <summary>
	/// Set by ControllerInfoCallback and read by UpdateTile to show the tile owner's name.
	/// </summary>
	private KingdomInfo _controllerInfo;

	public MapPoint TargetPoint
	{
		get
		{
			return _targetPoint;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		_stateManager = ClientSingleton.Instance.UIStateManager;
		
		_title.text = L10NUtils.Localize("send_attack");
		_attackButtonEL.onClick += AttackPressed;
		_swapButtonEL.onClick += AttackPressed;
		_returnButtonEL.onClick += ReturnPressed;

		// The cast throws if the scene component registered as "MapCommanderBar" is not a
		// HudCommandersBar.
		_commandersRow = (HudCommandersBar)_stateManager.SceneComponents["MapCommanderBar"];

		UIEventListener.Get(_closeButton.gameObject).onClick += OnCloseClick;

		ResetUI();
	}

	protected void OnCloseClick(GameObject go)
	{
		Close();
	}

	public void Close()
	{
		_stateManager.HideUI(gameObject);
	}

	public void TileMustHaveDepleted()
	{
	}

	public ResourceTile GetResourceTile()
	{
		return _resourceTile;
	}

	public void SetTarget(MapPoint point, string targetName, int targetLevel, ResourceTypes resourceType, TravelPath path)
	{
		_targetPoint = point;
		_travelPath = path;
		ResetUI(true);
		// The sprite name comes from the lowercased enum name. For example, ORE becomes
		// "icon_28px_ore", the same names UpdateTile uses.
		Utilities.ChangeSprite(_resourceIcon, "icon_28px_" + resourceType.ToString().ToLower());
		_commandersRow.SelectValidAttackCommander();
	}

	private void ViewArmy(int commanderId)
	{
		CommanderScreenArgs commanderScreenArgs = new CommanderScreenArgs();
		commanderScreenArgs.commanderIdToShow = commanderId;
		commanderScreenArgs.mode = CommandersScreen.ScreenMode.ARMY_MANAGEMENT;
		GameObject commandersScreen = ClientSingleton.Instance.UIStateManager.InstantiateUI("CommandersScreen", new object[]
		{
			commanderScreenArgs
		});
		_stateManager.ShowUI(commandersScreen);
	}

	private void ContinueWithAttack(GameObject go)
	{
		// The attack needs a stored commander that can still attack and at least one OnAttack
		// subscriber. Otherwise the press does nothing and the screen stays open.
		if (_idleCommanderSelected != null && _idleCommanderSelected.CanAttack && OnAttack != null)
		{
			// OnAttack is raised before ResetUI, because ResetUI clears _idleCommanderSelected,
			// whose id is passed here.
			OnAttack(_targetPoint, _idleCommanderSelected.Id, _travelPath);
			ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/Attack_Button", typeof(AudioClip)) as AudioClip);
			ResetUI();
			_worldMapManager.ClearPlannedPath();
			Close();
		}
	}

	private void AttackPressed(GameObject go)
	{
		// While a shield is active, a popup is shown that receives the remaining shield time and
		// ContinueWithAttack as its continuation. Without a shield the attack proceeds directly.
		if (SettlementService.GetShieldTimeRemaining() > 0L)
		{
			GameObject shieldPopup = _stateManager.InstantiateUI("ShieldAttackPopup", new object[]
			{
				SettlementService.GetShieldTimeRemaining(),
				new UIEventListener.VoidDelegate(ContinueWithAttack),
				false
			});
			_stateManager.ShowUI(shieldPopup);
		}
		else
		{
			ContinueWithAttack(null);
		}
	}

	private void ReturnPressed(GameObject button)
	{
		if (OnRecall != null)
		{
			// The recalled commander is the one recorded on the tile, not the one selected in the
			// bar. The return group only appears for tiles occupied by the player.
			OnRecall(_resourceTile.UserInfo.CommanderId);
		}
	}

	private void SelectedComanderUpdated(CommanderData commanderData)
	{
        CommanderSelected(commanderData);
	}

	private void CommanderSelected(CommanderData commanderData)
	{
		// A null selection clears the stored commander so RefreshAttackOptions can hide the attack
		// button.
		if (commanderData == null)
		{
			_idleCommanderSelected = null;
			RefreshAttackOptions();
			return;
		}
		if (commanderData.CanAttack)
		{
			_idleCommanderSelected = commanderData;
			_attackTravelTimeLabel.gameObject.SetActive(true);
			// Travel time scales with the number of points in the stored path.
			// TravelTimeMiliseconds receives that count, and the localized time fills the label's
			// placeholder.
			int count = _travelPath.Points.Count;
			long travelTimeMs = _idleCommanderSelected.TravelTimeMiliseconds(count);
			_attackTravelTimeLabel.text = string.Format(L10NUtils.Localize("send_attack_travel_time"), L10NUtils.LocalizeTime(travelTimeMs));
		}
		else
		{
			_idleCommanderSelected = null;
			_attackTravelTimeLabel.gameObject.SetActive(false);
		}
		RefreshAttackOptions();
	}

	private void RefreshAttackOptions()
	{
		// An attack needs a tile, a selected commander and that commander's CanAttack. A tile the
		// player already occupies overrides this to false below.
		bool canAttack = _resourceTile != null && _idleCommanderSelected != null && _idleCommanderSelected.CanAttack;
		if (_resourceTile != null)
		{
			if (_resourceTile.State == ResourceTileState.OCCUPIEDBYME)
			{
				canAttack = false;
				_title.text = L10NUtils.Localize("conquerable_tiles_title_owned");
				// If the bar's selection is the commander already on the tile, Return is offered.
				// Any other selection offers Swap, whose listener also calls AttackPressed.
				if (_commandersRow.SelectedCommanderId == _resourceTile.UserInfo.CommanderId)
				{
					_returnButtonGroup.SetActive(true);
					_returnCommanderButton.OnNetworkActivityComplete();
					_returnCommanderButton.SetState(UINetworkImageButton.State.kNormal);
					_swapButtonGroup.SetActive(false);
					_swapCommanderButton.OnNetworkActivityComplete();
					_swapCommanderButton.SetState(UINetworkImageButton.State.kNormal);
				}
				else
				{
					_returnButtonGroup.SetActive(false);
					_returnCommanderButton.OnNetworkActivityComplete();
					_returnCommanderButton.SetState(UINetworkImageButton.State.kNormal);
					_swapButtonGroup.SetActive(true);
					_swapCommanderButton.OnNetworkActivityComplete();
					_swapCommanderButton.SetState(UINetworkImageButton.State.kNormal);
				}
			}
			else
			{
                if (_resourceTile.State == ResourceTileState.UNOCCUPIED)
				{
					_returnButtonGroup.SetActive(false);
					_title.text = L10NUtils.Localize("conquerable_tiles_title_send_army");
				}
                else if (_resourceTile.State == ResourceTileState.OCCUPIEDOTHER)
				{
					_returnButtonGroup.SetActive(false);
					_title.text = L10NUtils.Localize("conquerable_tiles_title_send_attack");
				}
			}
		}
		// With no tile stored yet, canAttack is false, so the button is disabled and only the
		// commander chooser shows.
		_tileAttackButton.SetState((!canAttack) ? UINetworkImageButton.State.kDisabled : UINetworkImageButton.State.kNormal);
		_attackButtonGroup.SetActive(canAttack);
		// The chooser appears when no tile is known, or when attacking is impossible on a tile the
		// player does not own. For example, an OCCUPIEDOTHER tile with no capable commander shows
		// it, while an OCCUPIEDBYME tile never does.
		bool showCommanderChooser = _resourceTile == null || (!canAttack && _resourceTile.State != ResourceTileState.OCCUPIEDBYME);
		_chooseCommanderGroup.SetActive(showCommanderChooser);
	}

	private void ControllerInfoCallback(string userId, KingdomInfo kingdomInfo)
	{
		_controllerInfo = kingdomInfo;
	}

	public void UpdateTile(ResourceTile details, int remainingTileResourceCount, float commanderFill)
	{
		_resourceTile = details;
		_tileLevelLabel.text = string.Format(L10NUtils.Localize("level_difficulty_qty"), L10NUtils.LocalizeNumber(details.Level));
		_resQTYLabel.text = L10NUtils.LocalizeNumber(remainingTileResourceCount);
		if (_resourceTile.State != ResourceTileState.UNOCCUPIED)
		{
			_occupied.SetActive(true);
			_unoccupied.SetActive(false);
            if (_resourceTile.State == ResourceTileState.OCCUPIEDBYME)
			{
				// The occupying commander is selected in the bar only once per tile commander.
				// Later periodic updates therefore do not override a different commander the
				// player picks.
				if (_firstSelectedCommanderId == -1 || _firstSelectedCommanderId != _resourceTile.UserInfo.CommanderId)
				{
					_commandersRow.SelectCommander(_resourceTile.UserInfo.CommanderId);
					_firstSelectedCommanderId = _resourceTile.UserInfo.CommanderId;
				}
				_carryFilledGroup.SetActive(true);
				_carryFilled.Progress = commanderFill;
				// Approximately tolerates float error, so a carry of about 1.0 counts as full.
				if (Mathf.Approximately(commanderFill, 1f))
				{
					_resFillRateLabel.text = L10NUtils.Localize("conquerable_tiles_filled_carry");
				}
				else
				{
					_resFillRateLabel.text = string.Format(L10NUtils.Localize("rate_per_hour"), L10NUtils.LocalizeNumber(_resourceTile.FillRatePerHour));
				}
			}
			else
			{
				_carryFilledGroup.SetActive(false);
				if (remainingTileResourceCount == 0)
				{
					_resFillRateLabel.text = L10NUtils.Localize("conquerable_tiles_depleted");
				}
				else
				{
					_resFillRateLabel.text = string.Format(L10NUtils.Localize("rate_per_hour"), L10NUtils.LocalizeNumber(_resourceTile.FillRatePerHour));
				}
			}
			// The owner name below comes from the last _controllerInfo stored by
			// ControllerInfoCallback. It stays an empty string until one has been stored.
			KingdomInfoService.Request(_resourceTile.UserInfo.UserId, ControllerInfoCallback, false);
			string ownerName = string.Empty;
			if (_controllerInfo != null)
			{
				ownerName = _controllerInfo.Name;
			}
			_sigilController.SetupSigilOwner(_resourceTile.UserInfo.UserId, ownerName, true);
			_occupyingPlayerName.text = ownerName;
			_occupyingCommanderName.text = L10NUtils.Localize("commander_name_CMD_" + _resourceTile.UserInfo.CommanderId);
			_occupyingCommanderLvlQty.text = L10NUtils.LocalizeNumber(_resourceTile.UserInfo.CommanderLevel);
			_occupyingArmyPointsQty.text = L10NUtils.LocalizeNumber(_resourceTile.UserInfo.ArmyPoints);
			int maxArmyPoints = _resourceTile.UserInfo.MaxArmyPoints;
			// The army ratio is clamped to 1, and a maximum of 0 or less yields 0 instead of
			// dividing. For example, 750 of 1000 gives 0.75, and 1200 of 1000 gives 1.
			_commanderArmyPointsProgress.Progress = ((maxArmyPoints <= 0) ? 0f : Mathf.Min(1f, (float)_resourceTile.UserInfo.ArmyPoints / (float)_resourceTile.UserInfo.MaxArmyPoints));
		}
		else
		{
			_carryFilledGroup.SetActive(true);
			_occupied.SetActive(false);
			_unoccupied.SetActive(true);
			if (remainingTileResourceCount == 0)
			{
				_resFillRateLabel.text = L10NUtils.Localize("conquerable_tiles_depleted");
			}
			else
			{
				_resFillRateLabel.text = string.Format(L10NUtils.Localize("rate_per_hour"), L10NUtils.LocalizeNumber(_resourceTile.FillRatePerHour));
			}
		}
		// A type outside these five leaves the icon, title and images from the previous update in
		// place.
		if (_resourceTile.Type == ResourceTypes.FOOD)
		{
			Utilities.ChangeSprite(_resourceIcon, "icon_28px_food");
			_tileTitleLabel.text = L10NUtils.Localize("conquerable_tile_food");
			_foodImage.SetActive(true);
			_timberImage.SetActive(false);
			_oreImage.SetActive(false);
			_silverImage.SetActive(false);
			_stoneImage.SetActive(false);
		}
		else if (_resourceTile.Type == ResourceTypes.TIMBER)
		{
			Utilities.ChangeSprite(_resourceIcon, "icon_28px_timber");
			_tileTitleLabel.text = L10NUtils.Localize("conquerable_tile_timber");
			_foodImage.SetActive(false);
			_timberImage.SetActive(true);
			_oreImage.SetActive(false);
			_silverImage.SetActive(false);
			_stoneImage.SetActive(false);
		}
		else if (_resourceTile.Type == ResourceTypes.ORE)
		{
			Utilities.ChangeSprite(_resourceIcon, "icon_28px_ore");
			_tileTitleLabel.text = L10NUtils.Localize("conquerable_tile_ore");
			_foodImage.SetActive(false);
			_timberImage.SetActive(false);
			_oreImage.SetActive(true);
			_silverImage.SetActive(false);
			_stoneImage.SetActive(false);
		}
		else if (_resourceTile.Type == ResourceTypes.SILVER)
		{
			Utilities.ChangeSprite(_resourceIcon, "icon_28px_silver");
			_tileTitleLabel.text = L10NUtils.Localize("conquerable_tile_silver");
			_foodImage.SetActive(false);
			_timberImage.SetActive(false);
			_oreImage.SetActive(false);
			_silverImage.SetActive(true);
			_stoneImage.SetActive(false);
		}
		else if (_resourceTile.Type == ResourceTypes.STONE)
		{
			Utilities.ChangeSprite(_resourceIcon, "icon_28px_stone");
			_tileTitleLabel.text = L10NUtils.Localize("conquerable_tile_stone");
			_foodImage.SetActive(false);
			_timberImage.SetActive(false);
			_oreImage.SetActive(false);
			_silverImage.SetActive(false);
			_stoneImage.SetActive(true);
		}
		RefreshAttackOptions();
	}

	public void InitUI(params object[] args)
	{
		// Exactly six leading args are read below, so fewer are logged and ignored.
		if (args.Length < 6)
		{
			Logger.LogUi(LogLevel.ERROR, string.Format("InitUI for SendTileAttackScreen requires all the args describing the target to open"));
			return;
		}
		_commanderArmyPointsProgress.Progress = 0f;
		_carryFilled.Progress = 0f;
		_worldMapManager = (WorldMapManager)args[0];
		SetTarget((MapPoint)args[1], (string)args[2], (int)args[3], (ResourceTypes)(int)args[4], (TravelPath)args[5]);
		// The mediator is created only while _mediator is null, and its update interval is set to
		// one second.
		if (_mediator == null)
		{
			_mediator = new SendTileAttackScreenMediator(this);
			UpdateInterval = 1f;
		}
	}

	/// <summary>
	/// Clears the commander memory and selection, disables and hides all three button groups, and
	/// re-evaluates options. When autoSelect is true, it also asks the bar to pick a commander that
	/// can attack.
	/// </summary>
	private void ResetUI(bool autoSelect = false)
	{
		_firstSelectedCommanderId = -1;
		if (_commandersRow != null)
		{
			// The bar subscriptions are made with false here, and HideUI makes the same calls with
			// true.
			_commandersRow.SuscribeCommanderSelect(CommanderSelected, false);
			_commandersRow.SubscribeSelectedCommanderChange(SelectedComanderUpdated, false);
			if (autoSelect)
			{
				_commandersRow.SelectValidAttackCommander();
			}
		}
		_tileAttackButton.OnNetworkActivityComplete();
		_tileAttackButton.SetState(UINetworkImageButton.State.kDisabled);
		_attackButtonGroup.SetActive(false);
		_returnCommanderButton.OnNetworkActivityComplete();
		_returnCommanderButton.SetState(UINetworkImageButton.State.kDisabled);
		_returnButtonGroup.SetActive(false);
		_swapCommanderButton.OnNetworkActivityComplete();
		_swapCommanderButton.SetState(UINetworkImageButton.State.kDisabled);
		_swapButtonGroup.SetActive(false);
		RefreshAttackOptions();
		_idleCommanderSelected = null;
	}

	public void ShowUI(OnAnimationCompleted callback)
	{
		ResetUI();
        // The scale is set to the tween's start value, so the show animation plays from its
        // beginning each time.
        base.gameObject.transform.localScale = base.GetComponent<TweenScale>().from;
		// The callback is rebuilt as a TweenGroup delegate from the same target and method. This
		// requires the two delegate types to have matching signatures.
		_showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
		_showHideGroup.Play(true);
		StartCoroutine(AutoSelectCommander());
		_commandersRow.TriggerDummyScreenChangeEvent();
	}

	private IEnumerator AutoSelectCommander()
	{
		// The one-frame yield makes the bar's automatic selection run after ShowUI has finished
		// and the frame has advanced.
		yield return null;
		_commandersRow.SelectValidAttackCommander();
	}

	public void HideUI(OnAnimationCompleted callback)
	{
		_showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
		_showHideGroup.Play(false);
		// The mediator is removed and the bar is detached and cleared while the hide animation
		// plays.
		RemoveMediator();
		if (_commandersRow != null)
		{
			_commandersRow.SuscribeCommanderSelect(CommanderSelected, true);
			_commandersRow.SubscribeSelectedCommanderChange(SelectedComanderUpdated, true);
			_commandersRow.ClearSelectedCommander();
		}
	}
}
