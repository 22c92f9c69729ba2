/*
 * A Unity screen for sending one commander against a PVE camp at a map point. InitUI creates the
 * mediator once and passes the point, name, level, resource and travel path to SetTarget.
 * SetTarget fills in the camp's name, resource label and icon, and its army breakdown for that
 * level. The HUD commanders bar reports choices to CommanderSelected, which shows either travel
 * time and matchup details or a reason the commander cannot attack. RefreshAttackOptions shows the
 * attack group for a capable commander, and enables the button only when no rostered commander
 * already has a pending PVE battle at the same point. AttackPressed raises OnAttack, resets and
 * closes.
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

public class SendPVEAttackScreen : MediatedUi, IUIManaged
{
	[SerializeField]
	private UILabel _errorText;

	[SerializeField]
	private TweenGroup _showHideGroup;
	
	[SerializeField]
	private GameObject _attackButtonGroup;

	[SerializeField]
	private UINetworkImageButton _pveButton;

	[SerializeField]
	private UIEventListener _attackButton;

	[SerializeField]
	private BaseTutorialStateHandler _tutorialHandler;

	[SerializeField]
	private GameObject _chooseCommanderGroup;

	[SerializeField]
	private UISprite _orcSprite;

	[SerializeField]
	private UISprite _resourceIcon;

	[SerializeField]
	private UISprite _resourceBGIcon;

	[SerializeField]
	private UILabel _resourceLabel;

	[SerializeField]
	private UILabel _pveNameLabel;
	
	[SerializeField]
	private UILabel _pveLevelLabel;

	[SerializeField]
	private UILabel _attackTravelTimeLabel;

	[SerializeField]
	private UILabel _commanderNameLabel;

	[SerializeField]
	private UILabel _armySizeLabel;

	[SerializeField]
	private UILabel _cantAttackLabel;

	[SerializeField]
	private PrefabInstantiator _strongVsPrefab;
	/// <summary>
	/// Created in Awake from _strongVsPrefab and filled for each attack-capable commander.
	/// </summary>
	private StrongVsWidget _strongVsWidget;

	[SerializeField]
	private UILabel _armyInfantry;
	[SerializeField]
	private UILabel _armyRanged;
	[SerializeField]
	private UILabel _armyCavalry;
		
	private WorldMapManager _worldMapManager;
	private HudCommandersBar _commandersRow;
	private CommanderData _idleCommanderSelected = null;

	private IUIStateManager _stateManager;
	private TravelPath _travelPath;
	private MapPoint _targetPoint;
	private string _targetName;

	public delegate void AttackPVP(MapPoint point, int withCommanderId, TravelPath tp);
	public AttackPVP OnAttack;
		
	protected override void Awake()
	{
		base.Awake();
		_stateManager = ClientSingleton.Instance.UIStateManager;
		_attackButton.onClick += AttackPressed;

		_commandersRow = (HudCommandersBar)_stateManager.SceneComponents["MapCommanderBar"];

		_strongVsWidget = _strongVsPrefab.InstantiatePrefab<StrongVsWidget>();

		// The bust atlas loaded from the asset bundle becomes the atlas of the camp portrait
		// sprite.
		var bustAtlas = (ClientSingleton.Instance.AssetBundleManager.LoadAsset("ngui_atlases/commander_busts_atlas", typeof(UIAtlas)) as GameObject).GetComponent<UIAtlas>();				
		_orcSprite.atlas = bustAtlas;
		// Runs with no auto-selection, so the button starts disabled and the attack group starts
		// hidden.
		ResetUI(false);
	}

	protected void OnCloseClick(GameObject go) { Close(); }
	public void Close() { _stateManager.HideUI(gameObject); }

	public void SetTarget(MapPoint point, string targetName, int targetLevel, ResourceTypes resourceType, TravelPath path)
	{
		_targetPoint = point;
		_targetName = targetName;
		_travelPath = path;
		ResetUI(true);

		_pveNameLabel.text = _targetName;
		// The enum member's name drives both lookups. For a member named Stone, the key is
		// "send_attack_Stone_resource" and the sprite is "icon_28px_stone".
		string resource = resourceType.ToString();
		_resourceLabel.text = string.Format(L10NUtils.Localize("send_attack_resource"), L10NUtils.Localize(string.Format("send_attack_{0}_resource", resource)));
		_resourceLabel.color = Utilities.GetResourceColor(resourceType);
		_resourceBGIcon.color = _resourceLabel.color;
		Utilities.ChangeSprite(_resourceIcon, "icon_28px_" + resource.ToLower());
		
		UpdateTargetLevel(targetLevel);
	}
	
	/// <summary>
	/// Infantry, cavalry and ranged percentages come from PveService's breakdown for this level,
	/// with a "%" sign appended, and the army size is shown as a localized number.
	/// </summary>
	public void UpdateTargetLevel(int targetLevel)
	{
		_pveLevelLabel.text = targetLevel.ToString();

		_armyInfantry.text = PveService.GetPveCampBreakdown(targetLevel).Infantry + "%";
		_armyCavalry.text = PveService.GetPveCampBreakdown(targetLevel).Cavalry + "%";
		_armyRanged.text = PveService.GetPveCampBreakdown(targetLevel).Ranged + "%";

		_armySizeLabel.text = string.Format(L10NUtils.Localize("battle_report_army_size"), L10NUtils.LocalizeNumber(PveService.GetPveCampBreakdown(targetLevel).ArmySize)).ToUpperDigit();
	}

	private void SelectedComanderUpdated(CommanderData commanderData)
	{
		CommanderSelected(commanderData);
	}

	/// <summary>
	/// The injured message appears only for a commander who is holding or idle and injured. Every
	/// other case that cannot attack shows the unavailable message.
	/// </summary>
	private void CommanderSelected(CommanderData commanderData)
	{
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
			long travelTime = _idleCommanderSelected.TravelTimeMiliseconds(_travelPath.Points.Count);
			// Unlike the district attack screen, this shows the time alone without a localized
			// sentence around it.
			_attackTravelTimeLabel.text = L10NUtils.LocalizeTime(travelTime);

			_strongVsWidget.SetCommanderData(commanderData);
			_commanderNameLabel.text = string.Format(L10NUtils.Localize("pve_send_commander"), L10NUtils.Localize("commander_name_CMD_" + commanderData.Id), "" + commanderData.Level.Id).ToUpperDigit();
		}
		else
		{
			_idleCommanderSelected = null;
			_attackTravelTimeLabel.gameObject.SetActive(false);
			if (commanderData.Commander.State == CommanderState.HOLDING ||
				commanderData.Commander.State == CommanderState.IDLE)
			{
				if(commanderData.Commander.IsInjured)
				{
					_cantAttackLabel.text = L10NUtils.Localize("cannot_attack_injured");
				}
				else
				{
					_cantAttackLabel.text = L10NUtils.Localize("cannot_attack_unavailable");
				}
			}
			else
			{
				_cantAttackLabel.text = L10NUtils.Localize("cannot_attack_unavailable");
			}
		}

		RefreshAttackOptions();
	}

	/// <summary>
	/// Roster slots with a CommanderId of 0 or less are skipped as empty. The first pending PVE
	/// battle whose defender target is at _targetPoint disables the button.
	/// </summary>
	private void RefreshAttackOptions()
	{
		bool enable = _idleCommanderSelected != null && _idleCommanderSelected.CanAttack;
		_attackButtonGroup.SetActive(enable);

		bool alreadyInProgress = false;
		foreach(CommanderRosterSlot slot in CommanderService.GetCommanderRoster())
		{
			if(slot.CommanderId > 0)
			{
				CommanderData commanderData = CommanderService.GetCommander(slot.CommanderId);
				if(commanderData.PendingBattle != null && commanderData.PendingBattle.BattleType.Equals("PVE"))
				{
					MapPoint battleTarget = PveService.GetTargetById(commanderData.PendingBattle.DefenderUserId).Position;
					if(battleTarget == _targetPoint)
					{
						alreadyInProgress = true;
						break;
					}
				}
			}
		}
		

		_pveButton.SetState((enable && !alreadyInProgress) ? UINetworkImageButton.State.kEnabled : UINetworkImageButton.State.kDisabled);
		// The choose-commander prompt is the opposite of the attack group: it is visible whenever
		// no capable commander is selected.
		_chooseCommanderGroup.SetActive(!enable);
	}

	/// <summary>
	/// No shield check happens here. The button state is refreshed even when nothing was sent.
	/// </summary>
	private void AttackPressed(GameObject go)
	{
		if (_idleCommanderSelected != null && _idleCommanderSelected.CanAttack)
		{
			if (OnAttack != null)
			{
				OnAttack.Invoke(_targetPoint, _idleCommanderSelected.Id, _travelPath);
				ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/Attack_Button", typeof(AudioClip)) as AudioClip);

				ResetUI();

				_worldMapManager.ClearPlannedPath();
				Close();
			}
		}

		RefreshAttackOptions();
	}

	public void InitUI(params object[] args)
	{
		//Worldmap manager, target point, node name, node level, resource, travel path
		if (args.Length < 6)
		{
			Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.ERROR, string.Format("InitUI for SendPVEAttackScreen requires all the args describing the target to open"));
			return;
		}
		// The mediator is created before SetTarget, and only on the first call.
		if (_mediator == null)
		{
			_mediator = new SendPVPAttackScreenMediator(this);
			UpdateInterval = 1.0f;
		}
		_worldMapManager = (WorldMapManager)args[0];
		// The resource arrives as a boxed int and is converted to ResourceTypes.
		SetTarget((MapPoint)args[1], (string)args[2], (int)args[3], (ResourceTypes)(int)args[4], (TravelPath)args[5]);
	}
	/// <summary>
	/// The attack group is hidden after RefreshAttackOptions, so it stays hidden even if that call
	/// showed it. The selected commander is cleared last.
	/// </summary>
	private void ResetUI(bool autoSelect = false)
	{
		if (_commandersRow != null)
		{
			_commandersRow.SuscribeCommanderSelect(CommanderSelected, false);
			_commandersRow.SubscribeSelectedCommanderChange(SelectedComanderUpdated, false);
			if (autoSelect) _commandersRow.SelectValidAttackCommander();
			_cantAttackLabel.text = L10NUtils.Localize("attack_screen_select_commander");
		}

		_pveButton.OnNetworkActivityComplete();
		_pveButton.SetState(UINetworkImageButton.State.kDisabled);
		RefreshAttackOptions();
		_attackButtonGroup.SetActive(false);
		_idleCommanderSelected = null;
	}

	public void ShowUI(OnAnimationCompleted callback)
	{
		ResetUI();

		gameObject.transform.localScale = GetComponent<TweenScale>().from;
		_showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
		_showHideGroup.Play(true);
		// The bar gets a screen-change event, then a commander is auto-selected one frame later.
		_commandersRow.TriggerDummyScreenChangeEvent();
		StartCoroutine(AutoSelectCommander());
	}

	private IEnumerator AutoSelectCommander()
	{
		yield return null;
		_commandersRow.SelectValidAttackCommander();

	}

	/// <summary>
	/// Unlike the district attack screen, hiding here adds no secondary callback and leaves the
	/// world map radials alone.
	/// </summary>
	public void HideUI(OnAnimationCompleted callback)
	{
		_showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
		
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
