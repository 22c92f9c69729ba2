/*
 * Drives a world-map attack screen where the player picks target districts and a commander, can
 * pay silver to scout the target, and then launches an attack through the OnAttack delegate.
 * InitUI receives the target, planned travel path and level-range flag. ShowUI resets selections
 * and fills the commander list. ScoutInfoUpdated, UpdateScoutTime and UpdateCanAffordScout take
 * scouting data from outside and refresh the scout widgets. District clicks and hovers edit the
 * _selectedDistricts and _hoverDistricts index lists, which Validate and the per-frame Update turn
 * into button visibility and glow alpha. An attack passes an optional shield-warning popup and
 * then a level-range check before OnAttack fires and the screen hides.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Belvevik.Kotr.Services;
using Belvevik.Shared.UI;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Model.Scouting;
using Belvevik.Kotr.Utility;
using Belvevik.StateManager.Client;

public class AttackPlayerScreen : MediatedUi, IUIManaged
{
    [SerializeField] private PrefabInstantiator _scoutingPrefabInstantiator;
    /// <summary>
    /// One instantiator per district, read by Awoken in AttackDistricts order for the first five
    /// entries.
    /// </summary>
    [SerializeField] private List<PrefabInstantiator> _scoutReportInstantiators;
	[SerializeField] private PrefabInstantiator _commanderSelectionWidget;

	/// <summary>
	/// _districtColliders, _hoverGlowSprites and _districtPads are indexed by AttackDistricts
	/// value, so element 4 is the keep and inspector order must match the enum.
	/// </summary>
	[SerializeField] private List<UIEventListener> _districtColliders;
	[SerializeField] private List<UISprite> _hoverGlowSprites;
    [SerializeField] private UISprite _keepUnselected;

    [SerializeField] private List<DistrictPad> _districtPads;
	[SerializeField] private UISprite _keepFogMesh;

	[SerializeField] private UIEventListener _attackButton;
	[SerializeField] private UIEventListener _selectButton;
	[SerializeField] private GameObject _errorHolder;

	[SerializeField] private UIEventListener _closeButton;

	[SerializeField] private UILabel _playerName;
	[SerializeField] private UILabel _allianceName;
	[SerializeField] private UILabel _travelTime;
	[SerializeField] private SigilSpriteController _sigil;
	/// <summary>
	/// Set by SetTarget and passed to OnAttack and to the mediator's SendScout.
	/// </summary>
	[HideInInspector] public string TargetKingdomId;

	private AttackPlayerScreenMediator _attackPlayerScreenMediator;
	private ScoutingPrefabHolder _scoutingPrefab;
	private bool _canAffordToScout;

	public delegate void AttackDistrictsDelegate(string targetKingdomId, List<string> districtIDs, int withCommanderId, TravelPath tp);
	public AttackDistrictsDelegate OnAttack;

	/// <summary>
	/// The integer values 0 to 4 double as indices into the district lists and selection lists.
	/// Count (5) is the loop bound, and Keep is the value the code elsewhere compares against as
	/// the literal 4.
	/// </summary>
	private enum AttackDistricts
	{
		Ore,
		Food,
		Stone,
		Timber,
		Keep,
		Count,
	}
	public TweenGroup.AllTweensCompleted SecondaryHideCallback { get; set; }
	private bool _inLevelRange = true;

	private Belvevik.StateManager.API.IUIStateManager _stateManager;

	/// <summary>
	/// Maps a list index to a district identifier. Any value outside 0 to 3, including 4, falls
	/// through to the keep identifier.
	/// </summary>
	private string GetDistrictNameFromIndex(int index)
	{
		AttackDistricts district = (AttackDistricts)index;

		switch (district)
		{
			case AttackDistricts.Food: return Utilities.DISTRICT_FOOD_PRODUCTION;
			case AttackDistricts.Ore: return Utilities.DISTRICT_ORE_PRODUCTION;
			case AttackDistricts.Stone: return Utilities.DISTRICT_STONE_PRODUCTION;
			case AttackDistricts.Timber: return Utilities.DISTRICT_TIMBER_PRODUCTION;
			default: return Utilities.DISTRICT_KEEP;
		}
	}

	/// <summary>
	/// Parallel mapping to resource types. The keep and any other index fall back to silver, so the
	/// keep's scout report is set up as SILVER.
	/// </summary>
	private ResourceTypes GetResourceType(int index)
	{
		AttackDistricts district = (AttackDistricts)index;

		switch (district)
		{
			case AttackDistricts.Food: return ResourceTypes.FOOD;
			case AttackDistricts.Ore: return ResourceTypes.ORE;
			case AttackDistricts.Stone: return ResourceTypes.STONE;
			case AttackDistricts.Timber: return ResourceTypes.TIMBER;
			default: return ResourceTypes.SILVER;
		}
	}

	/// <summary>
	/// Used both as the shield popup's confirm callback and as a direct call with null. The
	/// GameObject argument is not read.
	/// </summary>
	private void ContinueWithAttack(GameObject go)
	{
		CommanderData commander = CommanderService.GetCommander(_selectedCommanderId);

		// The level-range check runs before the commander or districts are looked at, so an
		// out-of-range target only shows the level-banding popup and nothing is sent.
		if (!_inLevelRange)
		{
			ControllerData controllerData = new ControllerData();
			controllerData.TypeOfUI = Belvevik.StateManager.Client.UITypes.POPUP;
			controllerData.Animated = true;
			
			var popupPrefab = _stateManager.InstantiateUI("PopupWindowSmall", controllerData, new object[] { "LevelBandingPopup" });
			
			_stateManager.ShowUI(popupPrefab);
			return;
		}
		
		// The attack fires only if a selected commander exists and can attack, and OnAttack has a
		// subscriber. Otherwise the press does nothing and the screen stays open.
		if (commander != null && commander.CanAttack && OnAttack != null)
		{
			List<string> districtIdentifiers = new List<string>();

			// Converts indices to identifiers in click order. For example, clicking Food and then
			// Ore sends the food identifier first.
			foreach (int index in _selectedDistricts)
			{
				districtIdentifiers.Add(GetDistrictNameFromIndex(index));
			}

			OnAttack(TargetKingdomId, districtIdentifiers, commander.Id, _travelPath);
			ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/attack_button_02", typeof(AudioClip)) as AudioClip);

			_worldMapManager.ClearPlannedPath();

			ClientSingleton.Instance.UIStateManager.HideUI(gameObject);
		}
	}

	/// <summary>
	/// While the own settlement has shield time left, the attack is routed through a warning popup
	/// that is handed ContinueWithAttack to call. With no shield it proceeds at once.
	/// </summary>
	private void AttackPressed(GameObject go)
	{
		if (SettlementService.GetShieldTimeRemaining() > 0)
		{
			GameObject popup = _stateManager.InstantiateUI("ShieldAttackPopup", new object[] { SettlementService.GetShieldTimeRemaining(), new UIEventListener.VoidDelegate(ContinueWithAttack), false});
			_stateManager.ShowUI(popup);
		}
		else
		{
			ContinueWithAttack(null);
		}
	}

	/// <summary>
	/// Builds the child widgets and wires every listener once. The loops assume each serialized
	/// district list holds at least five entries.
	/// </summary>
	protected override void Awoken()
	{
		base.Awoken();

		_stateManager = ClientSingleton.Instance.UIStateManager;

		_scoutingPrefab = _scoutingPrefabInstantiator.InstantiatePrefab<ScoutingPrefabHolder>();
		UIEventListener.Get(_scoutingPrefab.SendScoutButton.gameObject).onClick += HandleScoutClick;
		_scoutingPrefab.ShowScoutInfoButton.onStateChange += ToggleScoutInfo;

		for (int i = 0; i < (int)AttackDistricts.Count; i++)
		{
			_scoutReports.Add(_scoutReportInstantiators[i].InstantiatePrefab<DistrictScoutInfo>());
			_scoutReports[i].SetDistrict(GetResourceType(i));
		}

		_commanderSelection = _commanderSelectionWidget.InstantiatePrefab<CommanderSelection>();
		_commanderSelection.OnValueChangedCallback += OnCommanderSelected;

		for (int count = 0; count < (int)AttackDistricts.Count; count++)
		{
			//we do the chaining so that each district can be connected to its own stub.
			UIEventListener district = _districtColliders[count];
			// The handler finds its index by matching the sender against _districtColliders
			// instead of capturing count, so each collider reports its own position in the list.
			district.onHover += delegate(GameObject go, bool state)
			{
				int index = _districtColliders.FindIndex(obj => obj.gameObject == go);
				OnDistrictHover(index, state);
			};

			district.onClick += delegate(GameObject go)
			{
				int index = _districtColliders.FindIndex(obj => obj.gameObject == go);
				OnDistrictClick(index);
			};
		}
		_selectButton.onClick += delegate(GameObject go)
		{
			LightupDistricts();
		};
		_attackButton.onClick += AttackPressed;
		_closeButton.onClick += (go) => _stateManager.HideUI(gameObject);
	}

	/// <summary>
	/// Opening or closing the scout info plays a sound and reveals or hides all five district
	/// reports together.
	/// </summary>
	private void ToggleScoutInfo(bool state, RadioButton button)
	{
		if (state)
		{
			ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/info_appear_01", typeof(AudioClip)) as AudioClip);
		}
		else
		{
			ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/info_disappear_01", typeof(AudioClip)) as AudioClip);
		}

		for (int i = 0; i < (int)AttackDistricts.Count; i++)
		{
			_scoutReports[i].Reveal(state);
		}
	}

	/// <summary>
	/// Keeps _hoverDistricts free of duplicates. Update reads this list each frame to fade glows in
	/// or out.
	/// </summary>
	private void OnDistrictHover(int index, bool state)
	{
		//keep is only hoverable if districts are selected
		if (index == 4 && _selectedDistricts.Count == 0) return;

		if (state)
		{
			if (!_hoverDistricts.Contains(index))
				_hoverDistricts.Add(index);
		}
		else
		{
			if (_hoverDistricts.Contains(index))
				_hoverDistricts.Remove(index);
		}
	}

	/// <summary>
	/// Seconds to wait after LightupDistricts before the glow sequence starts.
	/// </summary>
	private float _inInitialSequenceDelay = 0.0f;	//used to delay initial districts lit up
	private float _shownTime = 0.0f;

	/// <summary>
	/// Starts the timed glow sequence that Update runs. After delay seconds, every non-keep
	/// district glows for _inInitialSequenceLength seconds.
	/// </summary>
	private void LightupDistricts(float delay = 0.0f)
	{
		_inInitialSequenceDelay = delay;
		_shownTime = Time.time;
		_inInitialSequence = true;
	}

	/// <summary>
	/// Toggles a district in _selectedDistricts and then syncs the pads.
	/// </summary>
	private void OnDistrictClick(int index)
	{
		// Clicking the keep with nothing else selected is refused with a denial sound and a replay
		// of the district glow.
		if (index == 4 && _selectedDistricts.Count == 0)
		{
			ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/selection_denied", typeof(AudioClip)) as AudioClip);
			LightupDistricts();
			return;
		}

		bool state = _selectedDistricts.Contains(index);
		if (!state)
		{
			//do not add if it's already added
			if(!_selectedDistricts.Contains(index))
			{
				_selectedDistricts.Add(index);
				ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/attack_choose_district_02", typeof(AudioClip)) as AudioClip);
			}
		}
		else
		{
			if(_selectedDistricts.Contains(index))
			{
				_selectedDistricts.Remove(index);
				ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/attack_deselect_district_01", typeof(AudioClip)) as AudioClip);
			}

			//if player unselected a district, and keep is the only district selected
			if (_selectedDistricts.Count == 1 && _selectedDistricts.Contains(4))
			{
				_selectedDistricts.Remove(4);
				if (_keepFogMesh != null)
					StartCoroutine(TweenDistrictGlow(_keepFogMesh, Color.black, true, 1f));
				
				_districtPads[4].DistrictEnabled = false;
			}
		}

		// Validate runs before the pad update so the buttons already reflect the new selection.
		Validate();

		_districtPads[index].DistrictEnabled = _selectedDistricts.Contains(index);

		//need to make sure that each individual keep disk reflects the bigger Keep disk
		for (int i = 0; i < (int)AttackDistricts.Keep; i++)
		{
			// Each resource pad's KeepEnabled mirrors the keep pad, so selecting or dropping the
			// keep updates all four at once.
			_districtPads[i].KeepEnabled = _districtPads[(int)AttackDistricts.Keep].DistrictEnabled;
		}
	}

	/// <summary>
	/// Steps alpha toward maxAlpha or 0 at 3 units per second, once per frame. Going from 0 to 1
	/// takes about a third of a second.
	/// </summary>
	private IEnumerator TweenAlpha(UISprite sprite, bool fadeIn, float maxAlpha)
	{
		float fadespeed = 3.0f;
			if (fadeIn)
			{
				while (sprite.alpha < maxAlpha)
				{
					sprite.alpha = Mathf.Min(sprite.alpha + (Time.deltaTime * fadespeed), maxAlpha);
					yield return null;
				}
			}
			else
			{
				while (sprite.alpha > 0)
				{
					sprite.alpha = Mathf.Max(sprite.alpha - (Time.deltaTime * fadespeed), 0.0f);
					yield return null;
				}
			}
	}

	/// <summary>
	/// Fades the sprite's alpha at the same 3-per-second rate as TweenAlpha.
	/// </summary>
	private IEnumerator TweenDistrictGlow(UISprite sprite, Color c, bool fadeIn, float maxAlpha)
	{
		float colorChange = 0.5f;
		c *= colorChange;
		float fadespeed = 3.0f;

		if (fadeIn)
		{
			while (sprite.alpha < maxAlpha)
			{
				sprite.alpha = Mathf.Min(sprite.alpha + (Time.deltaTime * fadespeed), maxAlpha);
				yield return null;
			}
		}
		else
		{
			while (sprite.alpha > 0)
			{
				sprite.alpha = Mathf.Max(sprite.alpha - (Time.deltaTime * fadespeed), 0.0f);
				yield return null;
			}
		}
	}

	/// <summary>
	/// Creates the mediator only once, whichever of InitUI or ShowUI runs first, and sets a
	/// one-second update interval.
	/// </summary>
	private void InitMediator()
	{
		if (_mediator == null)
		{
			_mediator = new AttackPlayerScreenMediator(this);
			_attackPlayerScreenMediator = (AttackPlayerScreenMediator)_mediator;
			UpdateInterval = 1.0f;
		}
	}
	/// <summary>
	/// Clears the typed reference along with the base mediator, so a later InitMediator call builds
	/// a fresh one.
	/// </summary>
	protected void DestroyMediator()
	{
		_attackPlayerScreenMediator = null;
		RemoveMediator();
	}

	/// <summary>
	/// When silver is short, no request is sent and the button gets the same
	/// OnNetworkActivityComplete that SendScoutComplete gives after a real request.
	/// </summary>
	private void HandleScoutClick(GameObject go)
	{
		if (_canAffordToScout)
		{
			_attackPlayerScreenMediator.SendScout(TargetKingdomId);
		}
		else
			_scoutingPrefab.SendScoutButton.OnNetworkActivityComplete();
	}

	/// <summary>
	/// Length of the glow sequence, also used as the grace period after ShowUI before scout info
	/// opens automatically.
	/// </summary>
	private float _inInitialSequenceLength = 1.0f;
	/// <summary>
	/// A null report hides every scout widget. A non-null report fills all five district reports
	/// from the report's per-district data.
	/// </summary>
	public void ScoutInfoUpdated(ScoutReportData report)
	{
		if (report != null)
		{
			_scoutingPrefab.LastScoutedLabel.gameObject.SetActive(true);
			_scoutingPrefab.WasDetectedLabel.gameObject.SetActive(true);
			_scoutingPrefab.WasDetectedLabel.text = L10NUtils.Localize(report.Spotted ? "attack_screen_scout_detected" : "attack_screen_scout_undetected");
			_scoutingPrefab.ShowScoutInfoButton.gameObject.SetActive(true);

			for (int i = 0; i < (int)AttackDistricts.Count; i++)
			{
				_scoutReports[i].SetData(report.GetDistrictScoutInfo(GetDistrictNameFromIndex(i)));
			}

			//only set it to checked if the box is not already open
			if (!_scoutReports[0].IsOpen && Time.time > (_openTime + _inInitialSequenceLength))
			{
				_scoutingPrefab.ShowScoutInfoButton.isChecked = true;
				ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/info_appear_01", typeof(AudioClip)) as AudioClip);
			}
			else
			{
				_scoutingPrefab.ShowScoutInfoButton.isChecked = false;
			}
		}
		else
		{
			for (int i = 0; i < (int)AttackDistricts.Count; i++)
			{
				_scoutReports[i].HideImmediate();
			}

			_scoutingPrefab.LastScoutedLabel.gameObject.SetActive(false);
			_scoutingPrefab.WasDetectedLabel.gameObject.SetActive(false);
			_scoutingPrefab.ShowScoutInfoButton.gameObject.SetActive(false);
		}
	}

	public void SendScoutComplete()
	{
		_scoutingPrefab.SendScoutButton.OnNetworkActivityComplete();
	}

	public void UpdateScoutTime(long millisecondsSinceLastScout)
	{
		_scoutingPrefab.LastScoutedLabel.text = string.Format(L10NUtils.Localize("last_scouted_at"), L10NUtils.LocalizeTimeToTwoDegrees(millisecondsSinceLastScout));
	}

	/// <summary>
	/// Re-enables the scout button that ShowUI disabled. Cost equal to the current silver counts as
	/// affordable, so a cost of 100 with 100 silver allows scouting.
	/// </summary>
	public void UpdateCanAffordScout(int silverCost, Belvevik.Kotr.Model.Resources kingdomResources, int chanceOfSpot)
	{
		_scoutingPrefab.SendScoutButton.SetState(UINetworkImageButton.State.kNormal);
		_canAffordToScout = silverCost <= kingdomResources.Silver;
		_scoutingPrefab.SendScoutButton._label.text = L10NUtils.LocalizeNumber(silverCost);

		if (_canAffordToScout)
		{
			//player can spend silver to scout this kingdom
			_scoutingPrefab.DetectionChanceLabel.text = string.Format(L10NUtils.Localize("scout_spot_chance"), L10NUtils.LocalizeNumber(chanceOfSpot));
			_scoutingPrefab.DetectionChanceLabel.color = Utilities.KOTR_Light_Grey_For_Attack_Screen;
			_scoutingPrefab.SendScoutButton._label.color = Color.white;
		}
		else
		{
			//player does not have silver to send the scout
			_scoutingPrefab.DetectionChanceLabel.text = L10NUtils.Localize("cannot_scout_no_resources");
			_scoutingPrefab.DetectionChanceLabel.color = Utilities.KOTR_Red_Color;
			_scoutingPrefab.SendScoutButton._label.color = Utilities.KOTR_Red_Color_On_Light;
		}
	}

	#region Scouting
	private List<DistrictScoutInfo> _scoutReports = new List<DistrictScoutInfo>();
	#endregion

	/// <summary>
	/// Set in ShowUI and compared in ScoutInfoUpdated.
	/// </summary>
	private float _openTime = 0.0f;
	private void OnCommanderSelected(int commanderId)
	{
		_selectedCommanderId = commanderId;
		Validate();
	}

	/// <summary>
	/// Selected and hovered district indices in click order with no duplicates. A commander id of
	/// -1 means no commander is selected.
	/// </summary>
	private List<int> _selectedDistricts = new List<int>();
	private List<int> _hoverDistricts = new List<int>();
	private int _selectedCommanderId = -1;
	private CommanderSelection _commanderSelection;
	private WorldMapManager _worldMapManager;
	private TravelPath _travelPath;
	private float _maxGlowSpriteAlpha = 1.0f;

	private bool _inInitialSequence = false;

	/// <summary>
	/// Fades the hover glows every frame. Fades run at 1 alpha per second while the sequence is
	/// active and at 3 otherwise.
	/// </summary>
	private void Update()
	{
		// Sequence timing example: after ShowUI calls LightupDistricts(1.0f), from 0 to 1 s only
		// hovered districts glow and the others hold their alpha. From 1 to 2 s every non-keep
		// district fades in. After 2 s the sequence ends and unhovered districts fade out.
		bool initialSequence = false;

		if (_inInitialSequence)
		{
			float timeSinceShown = Time.time - _shownTime;

			if (timeSinceShown > (_inInitialSequenceDelay + _inInitialSequenceLength))
			{
				_inInitialSequence = false;
			}
			else if (timeSinceShown > _inInitialSequenceDelay)
			{
				initialSequence = true;
			}
		}

		float speed = _inInitialSequence ? 1.0f : 3.0f;

		for (int i = 0; i < (int)AttackDistricts.Count; i++)
		{
			if (initialSequence || _hoverDistricts.Contains(i))
			{
				//except is not to light up if it's before keep has been selected
				if (i == 4 && (_inInitialSequence || _selectedDistricts.Count == 0))
					continue;

				//hover fade in
				float alpha = _hoverGlowSprites[i].alpha;
				alpha = Mathf.Min(alpha + (Time.deltaTime * speed), _maxGlowSpriteAlpha);
				_hoverGlowSprites[i].alpha = alpha;
			}
			else
			{
				//only tween the transition on districts when not initialsequence
				if (!_inInitialSequence)
				{
					//hover fade out
					float alpha = _hoverGlowSprites[i].alpha;
					alpha = Mathf.Max(alpha - (Time.deltaTime * speed), 0);
					_hoverGlowSprites[i].alpha = alpha;
				}
			}
		}
	}

	/// <summary>
	/// A commander is valid only if its id is above -1 and the service returns it. The error panel
	/// shows only for an existing commander that cannot attack.
	/// </summary>
	private void Validate()
	{
		bool isValid = true;

		if (_selectedCommanderId <= -1)
		{
			isValid = false;
		}

		CommanderData commander = CommanderService.GetCommander(_selectedCommanderId);
		if (commander == null)
		{
			isValid = false;
		}

		_errorHolder.SetActive(commander != null && !commander.CanAttack);
		// Buttons need a valid, able commander and a known travel path. Attack shows once
		// districts are selected, and Select shows while none are. The travel time is derived from
		// the path's point count.
		if (isValid && commander.CanAttack && _travelPath != null)
		{
			_travelTime.text = L10NUtils.LocalizeTimeToTwoDegrees(commander.TravelTimeMiliseconds(_travelPath.Points.Count));

			if (_selectedDistricts.Count > 0)
			{
				_attackButton.gameObject.SetActive(commander.CanAttack);
				_selectButton.gameObject.SetActive(false);
			}
			else
			{
				_selectButton.gameObject.SetActive(true);
				_attackButton.gameObject.SetActive(false);
			}
		}
		else
		{
			_selectButton.gameObject.SetActive(false);
			_attackButton.gameObject.SetActive(false);
		}

		// Fades the unselected-keep overlay and the keep fog out once any district is selected,
		// and back in when the selection is empty.
		if (_selectedDistricts.Count > 0)
		{
			StartCoroutine(TweenAlpha(_keepUnselected, false, 1f));

			if (_keepFogMesh != null && _keepFogMesh.alpha > 0)
				StartCoroutine(TweenDistrictGlow(_keepFogMesh, Color.black, false, 1f));
		}
		else
		{
			StartCoroutine(TweenAlpha(_keepUnselected, true, 1f));

			if (_keepFogMesh != null && _keepFogMesh.alpha == 0)
				StartCoroutine(TweenDistrictGlow(_keepFogMesh, Color.black, true, 1f));
		}
	}

	/// <summary>
	/// Flashes pads 0 to 3 in turn for 0.3 s each with 0.1 s gaps, about 1.6 s in total, and leaves
	/// them all off.
	/// </summary>
	private IEnumerator ShowStartAnimation()
	{
		for (int i = 0; i < (int)AttackDistricts.Keep; i++)
		{
			_districtPads[i].DistrictEnabled = true;
			yield return new WaitForSeconds(0.3f);
			_districtPads[i].DistrictEnabled = false;
			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// Supplies World Map Data to the AttackPlayerScreen, which can be used to show specific information about the attack
	/// </summary>
	/// <param name="args">
	/// 0: The WorldMapManager showing the planned path
	/// 1: KingdomId of the target
	/// 2: Kingdom Name of the target
	/// 3: Alliance info of the target, or null if it has no alliance
	/// 4: Number of shields the Kingdom has
	/// 5: A boolean describing whether the proposed attack is In Range (as defined by Attack Level ranges). Starting an attack that is "out of range" should be blocked by a popup window
	/// 6: The travelpath that the attack will take. This should be used to calculate the total ETA, based upon the commander's movespeed and the length of the path.
	/// </param>
	public void InitUI(params object[] args)
	{
		// With fewer than three args the call logs an error and leaves the target, path and
		// mediator unset.
		if (args.Length < 3)
		{
			Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.ERROR, string.Format("InitUI for ScoutingScreen requires all the args describing the target Kingdom to open"));
			return;
		}

		_worldMapManager = (WorldMapManager)args[0];
		string kingdomId = (string)args[1];
		string kingdomName = (string)args[2];

		AllianceInfo allianceInfo = (AllianceInfo)args[3];
		string allianceName = string.Empty;
		Color allianceColour = Color.white;
		int shields = (int)(args[4]);
		_inLevelRange = (bool)(args[5]);
		_travelPath = (TravelPath)(args[6]);

		// With no alliance, the label shows a localized no-alliance text in grey. Otherwise the
		// name is coloured by whether the player belongs to that alliance.
		if (allianceInfo == null)
		{
			allianceName = L10NUtils.Localize("chatscreen_sub_no_alliance");
			allianceColour = Utilities.KOTR_Grey_Color;
		}
		else
		{
			allianceName = allianceInfo.Name;
			allianceColour = allianceInfo.ContainsPlayer() ? Utilities.KOTR_Alliance_Own_Color : Utilities.KOTR_Alliance_Other_Color;
		}

		//State data holder can have the target kingdom id put into it when user selects a pin
		SetTarget(kingdomId, kingdomName, allianceName, allianceColour);
		// Clears any previous target's scout widgets until new report data arrives.
		ScoutInfoUpdated(null);
		InitMediator();
	}

	public void SetTarget(string kingdomId, string kingdomName, string allianceName, Color allianceColour)
	{
		TargetKingdomId = kingdomId;
		_playerName.text = kingdomName;
		_allianceName.text = allianceName;
		_allianceName.color = allianceColour;

		_sigil.SetupSigilOwner(kingdomId, kingdomName, true);
	}

	/// <summary>
	/// Resets the screen on each show: previous selections and their pads are cleared, and the
	/// commander list is rebuilt from non-empty roster slots with positive ids.
	/// </summary>
	public void ShowUI(OnAnimationCompleted callback)
	{
		LightupDistricts(1.0f);

		InitMediator();
		_openTime = Time.time;
		foreach (int district in _selectedDistricts)
		{
			_districtPads[district].DistrictEnabled = false;
		}
		_selectedDistricts.Clear();

		List<CommanderData> armyCommanders = new List<CommanderData>();
		List<CommanderRosterSlot> roster = CommanderService.GetCommanderRoster();
		foreach (CommanderRosterSlot slot in roster)
		{
			if (!slot.IsEmpty && slot.CommanderId > 0)
			{
				armyCommanders.Add(CommanderService.GetCommander(slot.CommanderId));
			}
		}

		_commanderSelection.Setup(armyCommanders, -1);

		//Check that the player can afford to send a scout and see if there is a request to get a scout
		_scoutingPrefab.SendScoutButton.SetState(UINetworkImageButton.State.kDisabled);

		// Needs the mediator, which is why InitMediator runs earlier in this method.
		_attackPlayerScreenMediator.ManualRefresh();

		// With an empty roster the commander picker is hidden and the alert hides the whole screen
		// once dismissed.
		if (CommanderService.IsRosterEmpty())
		{
			_commanderSelection.gameObject.SetActive(false);
			Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("error_empty_roster_title"), L10NUtils.Localize("error_empty_roster_body"), delegate(Alert.Action action)
			{
				ClientSingleton.Instance.UIStateManager.HideUI (gameObject);
			}
			);
		}
		else
		{
			_commanderSelection.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Runs SecondaryHideCallback with null, then tears down the mediator. The callback parameter
	/// is not invoked here.
	/// </summary>
	public void HideUI(OnAnimationCompleted callback)
	{
		if (SecondaryHideCallback != null)
		{
			SecondaryHideCallback(null);
		}
		DestroyMediator();
	}
}
