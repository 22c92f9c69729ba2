/*
 * Drives a HUD row of status buttons for shield, incoming attack, tournament and realm king. Start
 * lays the buttons and two spacers into _containerRow in a fixed order and wires the click
 * handlers; the public methods only update labels and _showing* flags. Update, each frame,
 * refreshes the tournament badge from PlayerPrefs and the king's name and reign time from the
 * world map manager. It then compares each _showing* flag with its _was* copy and pushes a new
 * visibility list to the container only when one changed. Tournament data is requested through the
 * mediator, tracked by _tournamentRequestInProgress.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Belvevik.Shared.UI;
using Belvevik.StateManager.API;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Kotr.Model.ShrineTiles;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.View.Shared.Mediators;
using Belvevik.Lumberjack;
public class StatusDisplayHolder : MediatedUi, IUIManaged {
	private const double LEADERBOARDS_REFRESH_INTERVAL = 60.0;

	[SerializeField]
	private DigitWidgetContainer _containerRow;

	[SerializeField]
	private GameObject _shieldedButton;

	[SerializeField]
	private UIEventListener _shieldListener;

	[SerializeField]
	private UILabel _shieldLabel;

	[SerializeField]
	private GameObject _incomingButton;

	[SerializeField]
	private UIEventListener _incomingListener;

	[SerializeField]
	private UILabel _incomingLabel;

	[SerializeField]
	private GameObject _tournamentsButton;

	[SerializeField]
	private UIEventListener _tournamentListener;

	[SerializeField]
	private UILabel _tournamentLabel;

	[SerializeField]
	private UIImageButton _tournamentImageButton;

	[SerializeField]
	private GameObject _realmKingButton;

	[SerializeField]
	private UIEventListener _realmKingListener;

	[SerializeField]
	private UILabel _realmKingName;

	[SerializeField]
	private UILabel _realmKingTime;

	[SerializeField]
	private UIFont _treb12;

	[SerializeField]
	private UIFont _treb16;

	// shielded
	private bool _showingShielded;
	/// <summary>
	/// Each _was* flag holds the value last sent to _containerRow; Update compares against it so
	/// the container is rebuilt only when visibility actually changes.
	/// </summary>
	private bool _wasShowingShielded;

	// attackers
	private bool _showingIncoming;
	private bool _wasShowingIncoming;
	/// <summary>
	/// Starts at long.MaxValue so the first reported battle always becomes the earliest; it is
	/// reset whenever a full battle list is reported.
	/// </summary>
	private long _earliestIncomingTime = long.MaxValue;
	private IBattle _earliestBattle;

	// tournaments
	private bool _showingTournament;
	private bool _wasShowingTournament;

	// king
	private bool _showKing;
	private bool _wasShowingKing;

	private WorldMapManager _worldManager;

	private PanZoom _mapTouchCapture;

	private IUIStateManager _stateManager;

	private Tournaments _tournaments;
	/// <summary>
	/// King user id whose kingdom info was last requested; Update issues a new request only when
	/// the tower's owner differs from this.
	/// </summary>
	private string _oldKingUserId = string.Empty;

	private static readonly string NEW_TOURNAMENT_ID_PLAYER_PREF_KEY = "new_tournament_id";
	/// <summary>
	/// Public key; Update only reads this value, switching the badge from the new bubble to the
	/// countdown once it is 1.
	/// </summary>
	public static readonly string NEW_TOURNAMENT_VIEWED_PLAYER_PREF_KEY = "new_tournament_viewed";
	private static readonly string NEW_BUBBLE_LOC_KEY = "notification_bubble_new";
	/// <summary>
	/// Filled with the tournament's LeaderboardName, so a name of gold gives badge-tournament-gold
	/// and badge-tournament-gold-hover.
	/// </summary>
	private static readonly string TOURNAMENT_BTN_NORMAL = "badge-tournament-{0}";
	private static readonly string TOURNAMENT_BTN_HOVER = "badge-tournament-{0}-hover";

	private GameObject _shieldIncomingPadding;
	private GameObject _tournamentsPadding;

	/// <summary>
	/// Set before each mediator refresh and cleared when OnTournamentsUpdate delivers the result.
	/// </summary>
	private bool _tournamentRequestInProgress;

	private List<DigitWidgetContainer.GameObjectBoolCombo> _activeList = new List<DigitWidgetContainer.GameObjectBoolCombo>();

	protected override void Awoken() {
		_stateManager = ClientSingleton.Instance.UIStateManager;

		_mapTouchCapture = GameObject.FindWithTag("BackgroundTouch").GetComponent<PanZoom>();
			
		_mediator = new StatusDisplayHolderMediator(this);
		UpdateInterval = 1.0f;
	}

	/// <summary>
	/// Looks up the map manager again each time the object is enabled; without it the king button
	/// stays hidden.
	/// </summary>
	void OnEnable() {
		GameObject mapManagerObject = GameObject.FindGameObjectWithTag("MapManager");
		if (mapManagerObject != null) {
			_worldManager = mapManagerObject.GetComponent<WorldMapManager>();
			_showKing = _worldManager != null;
		} else {
			_showKing = false;
			_worldManager = null;
		}
	}
	
	void Start() {

		_activeList.Clear();

		GameObject mapManagerObject = GameObject.FindGameObjectWithTag("MapManager");
		if (mapManagerObject != null) {
			_worldManager = mapManagerObject.GetComponent<WorldMapManager>();
			_showKing = _worldManager != null;
		} else {
			_showKing = false;
			_worldManager = null;
		}

		// The list order is the layout order: shield, incoming, spacer, tournament, spacer, king.
		// All start inactive, and only the king button is then switched on when a map manager
		// exists.
		List<GameObject> buttons = new List<GameObject>();

		//shielded
		_shieldedButton.SetActive(false);
		buttons.Add(_shieldedButton);

		_incomingButton.SetActive(false);
		buttons.Add(_incomingButton);

		// Spacer of 10 by 60 created at runtime; Update shows it only while the shield or incoming
		// button is shown.
		PaddingWidget paddingWidget =  Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
		paddingWidget.PaddingWidthHeight = new Vector2(10, 60);
		_shieldIncomingPadding = paddingWidget.gameObject;
		_shieldIncomingPadding.SetActive(false);
		buttons.Add(_shieldIncomingPadding);

		//tournament
		_tournamentsButton.SetActive(false);
		buttons.Add(_tournamentsButton);

		paddingWidget = Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
		paddingWidget.PaddingWidthHeight = new Vector2(10, 60);
		_tournamentsPadding = paddingWidget.gameObject;
		_tournamentsPadding.SetActive(false);
		buttons.Add(_tournamentsPadding);

		_realmKingButton.SetActive(false);
		buttons.Add(_realmKingButton);

		_containerRow.AddWidgetsInOrder(buttons, true);
		// check if the king button needs to be on
		_activeList.Add(new DigitWidgetContainer.GameObjectBoolCombo(_realmKingButton, _showKing));
		_containerRow.SetWidgetsActive(_activeList, false);

		// Each handler is removed before being added so a repeated Start does not subscribe it
		// twice.
		_realmKingListener.onClick -= OnRealmKingClick;
		_realmKingListener.onClick += OnRealmKingClick;
		_shieldListener.onClick -= OnShieldClick;
		_shieldListener.onClick += OnShieldClick;

		_tournamentListener.onClick -= OnTournamentsClick;
		_tournamentListener.onClick += OnTournamentsClick;

		_incomingListener.onClick -= OnIncomingAttackClick;
		_incomingListener.onClick += OnIncomingAttackClick;

		_tournamentRequestInProgress = true;
		(_mediator as StatusDisplayHolderMediator).RefreshTournamentData();
	}
	
	void OnRealmKingClick(GameObject go) {
		ClientSingleton.ShowMapPoint(_worldManager.GetTowerClick()._bigTowerTile.Point);
	}
	
	void OnShieldClick(GameObject go) {
	}

	void OnTournamentsClick(GameObject go) {
		LeaderboardsScreen.LeaderboardsScreenArgs argsObj;
		argsObj = new LeaderboardsScreen.LeaderboardsScreenArgs();
		argsObj.mode = LeaderboardsScreen.CurrentViewMode.TOURNAMENT;
		GameObject screen = _stateManager.InstantiateUI("LeaderboardsScreen", argsObj);
		_stateManager.ShowUI(screen);
	}
	
	/// <summary>
	/// Opens the defenses screen only when an earliest battle is known, which needs a prior
	/// NewIncomingAttack call or a non-empty UpdateIncomingBattles list.
	/// </summary>
	void OnIncomingAttackClick(GameObject go) {
		if(_earliestBattle != null) {
			GameObject defensesScreenObject = _stateManager.InstantiateUI("DefensesScreen", 1);
			_stateManager.ShowUI(defensesScreenObject);
		}
	}
	
	/// <summary>
	/// Keeps a running minimum across calls without resetting it: with an earliest time of 9000, a
	/// battle at 3000 replaces it and updates the label, while one at 12000 is ignored. The
	/// incoming flag is set either way.
	/// </summary>
	public void NewIncomingAttack(IBattle battle) {
		_showingIncoming = true;
		long timeToAttack = battle.GetTimeTillAttack();
		if(timeToAttack < _earliestIncomingTime) {
			_earliestIncomingTime = timeToAttack;
			_earliestBattle = battle;
			_incomingLabel.text = L10NUtils.LocalizeTimeToTwoDegrees(_earliestIncomingTime);
		}
	}
	
	/// <summary>
	/// Recomputes visibility and the earliest time from the list on each call;
	/// an empty list leaves the old label text.
	/// </summary>
	public void UpdateIncomingBattles(List<IBattle> battles) {
		_showingIncoming = battles.Count > 0;
		_earliestIncomingTime = long.MaxValue;
		_earliestBattle = null;
		// Linear scan for the minimum: times 500, 200 and 800 leave 200 and its battle as
		// earliest.
		foreach(IBattle battle in battles) {
			long timeToAttack = battle.GetTimeTillAttack();
			if(timeToAttack < _earliestIncomingTime) {
				_earliestIncomingTime = timeToAttack;
				_earliestBattle = battle;
			}
		}
		if(_showingIncoming) {
			_incomingLabel.text = L10NUtils.LocalizeTimeToTwoDegrees(_earliestIncomingTime);
		}
	}
	
	/// <summary>
	/// Only changes the label text; whether the shield button shows is set separately through
	/// ShowShieldTime.
	/// </summary>
	public void UpdateShieldTime(long timeLeftMilliseconds) {
		_shieldLabel.text = L10NUtils.LocalizeTimeToTwoDegrees(timeLeftMilliseconds);
	}
	
	public void ShowShieldTime(bool show) {
		_showingShielded = show;
	}

	public void OnTournamentsUpdate(Tournaments tournaments) {
		_tournamentRequestInProgress = false;
		_tournaments = tournaments;
		// A null result or one with no active tournaments hides the tournament button on the next
		// Update.
		_showingTournament = _tournaments != null && _tournaments.GetActiveTournaments().Count > 0;
	}

	void Update() {
		if(_showingTournament) {
			// Only the first active tournament drives the badge text, animation and sprites.
			List<Tournament> activeTournaments = _tournaments.GetActiveTournaments();
			if(activeTournaments.Count > 0) {
				Tournament activeTournament = activeTournaments[0];
				// do tournament animation
				string tournamentId = PlayerPrefs.HasKey(NEW_TOURNAMENT_ID_PLAYER_PREF_KEY) ?
					PlayerPrefs.GetString(NEW_TOURNAMENT_ID_PLAYER_PREF_KEY) : string.Empty;
				int viewed = PlayerPrefs.HasKey(NEW_TOURNAMENT_VIEWED_PLAYER_PREF_KEY) ?
					PlayerPrefs.GetInt(NEW_TOURNAMENT_VIEWED_PLAYER_PREF_KEY) : 0;
				// A tournament id that differs from the stored one, or no stored id, counts as
				// new: the id is saved with viewed reset to 0, and the label shows the new bubble
				// in yellow, pulsing between scale 1 and 1.1 for five ping-pong counts. On later
				// frames the id matches, so this branch runs once per tournament.
				if(tournamentId.Length == 0 || !tournamentId.Equals(activeTournament.Id)) {
					//set the new tournament id
					PlayerPrefs.SetString(NEW_TOURNAMENT_ID_PLAYER_PREF_KEY, activeTournament.Id);
					// reset the viewed flag
					PlayerPrefs.SetInt(NEW_TOURNAMENT_VIEWED_PLAYER_PREF_KEY, 0);
					PlayerPrefs.Save();
					// show the label as new and do the magic
					_tournamentLabel.font = _treb16;
					_tournamentLabel.text = L10NUtils.Localize(NEW_BUBBLE_LOC_KEY);
					TweenScale scale = TweenScale.Begin(_tournamentLabel.gameObject, 1, new Vector3(1.1f, 1.1f, 1.0f));
					scale.from = Vector3.one;
					scale.to = new Vector3(1.1f, 1.1f, 1.0f);
					scale.method = UITweener.Method.EaseInOut;
					scale.style = UITweener.Style.PingPongCount;
					scale.pingPongCount = 5;
					_tournamentLabel.color = Utilities.KOTR_Yellow_Color;
				} else if(viewed == 1) {
					TweenScale scale = _tournamentLabel.gameObject.GetComponent<TweenScale>();
					if(scale != null) {
						scale.Reset();
						scale.style = UITweener.Style.Once;
						scale.Play( false );
					}
					_tournamentLabel.text = L10NUtils.LocalizeTimeToTwoDegrees(activeTournament.TimeInfo.TimeRemaining);
					_tournamentLabel.color = Color.white;
					_tournamentLabel.font = _treb12;
					_showingTournament = true;

					if(!_tournamentRequestInProgress && !_showingTournament) {
						_tournamentRequestInProgress = true;
						(_mediator as StatusDisplayHolderMediator).RefreshTournamentData();
					}
				}              

				// Every sprite state except hover uses the normal badge sprite.
				_tournamentImageButton.hoverSprite = string.Format( TOURNAMENT_BTN_HOVER, activeTournament.LeaderboardName );
				_tournamentImageButton.normalSprite = string.Format( TOURNAMENT_BTN_NORMAL, activeTournament.LeaderboardName );
				_tournamentImageButton.pressedSprite = string.Format( TOURNAMENT_BTN_NORMAL, activeTournament.LeaderboardName );
				_tournamentImageButton.disabledSprite = string.Format( TOURNAMENT_BTN_NORMAL, activeTournament.LeaderboardName );
			}
		} else {
			_tournamentLabel.text = "-";
			_tournamentLabel.color = Color.white;
		}

		// update king button
		// The king button is shown only on the world map scene.
		_showKing = TransitionManager.CurrentScene == "worldmap";
		// Unity's bool check on the component also treats a destroyed WorldMapManager as missing,
		// so it is searched for again; with no MapManager object the king button is hidden.
		if(!_worldManager) {
			GameObject mapManagerObject = GameObject.FindGameObjectWithTag("MapManager");
			if (mapManagerObject != null) {
				_worldManager = mapManagerObject.GetComponent<WorldMapManager>();
			} else {
				_showKing = false;
				_worldManager = null;
			}
		}
		if(_worldManager) {
			// Returning here also skips the visibility refresh at the end of Update for this
			// frame.
			if(_worldManager.GetTowerClick()._bigTowerTile == null) {
				return;
			}
			string kingUserId = (_worldManager.GetTowerClick()._bigTowerTile as ConquerableTile).UserInfo.UserId;
			// An empty owner id shows the no-king title and a dash, and stores the empty id so a
			// later owner counts as a change.
			if(string.IsNullOrEmpty(kingUserId)) {
				_oldKingUserId = kingUserId;
				_realmKingName.text = L10NUtils.Localize("king_title_no_king");
				_realmKingTime.text = "-";
			}else if(_oldKingUserId != kingUserId) {
				_oldKingUserId = kingUserId;
				// The name arrives asynchronously, and the callback checks _realmKingName for null
				// before writing. The reign time is filled only on later frames, through the else
				// branch.
				_worldManager.RequestKingdomInfo(kingUserId, delegate (string kingId, KingdomInfo info) {
					if(info != null && _realmKingName != null) {
						_realmKingName.text = string.Format(L10NUtils.Localize("king_title"), info.Name);
					}
				}, false);
			}else{
				// Same owner as last frame: the reign time is refreshed from OccupyDuration every
				// frame.
				_realmKingTime.text = L10NUtils.LocalizeTimeToSpans((_worldManager.GetTowerClick()._bigTowerTile as ConquerableTile).OccupyDuration);
			}
		}

		// && binds tighter than ||, so a change in incoming only triggers a refresh while no
		// shield shows. A shield hides the incoming button and either shows the first spacer:
		// shielded with two incoming attacks shows the shield button and spacer only.
		if(_showingIncoming != _wasShowingIncoming && !_showingShielded || _showingShielded != _wasShowingShielded || _showingTournament != _wasShowingTournament || _showKing != _wasShowingKing) {
			bool showIncoming = _showingIncoming && !_showingShielded;
			_activeList.Clear();
			_activeList.Add(new DigitWidgetContainer.GameObjectBoolCombo(_shieldedButton, _showingShielded));
			_activeList.Add(new DigitWidgetContainer.GameObjectBoolCombo(_incomingButton, showIncoming));
			_activeList.Add(new DigitWidgetContainer.GameObjectBoolCombo(_shieldIncomingPadding, _showingShielded || showIncoming));
			_activeList.Add(new DigitWidgetContainer.GameObjectBoolCombo(_tournamentsButton, _showingTournament));
			_activeList.Add(new DigitWidgetContainer.GameObjectBoolCombo(_tournamentsPadding, _showingTournament));
			_activeList.Add(new DigitWidgetContainer.GameObjectBoolCombo(_realmKingButton, _showKing));

			_containerRow.SetWidgetsActive(_activeList, false);

			// Recording the pushed values stops the container being rebuilt on following frames
			// until a flag changes again.
			_wasShowingIncoming = _showingIncoming;
			_wasShowingShielded = _showingShielded;
			_wasShowingTournament = _showingTournament;
			_wasShowingKing = _showKing;
		}
	}

	public void InitUI(params object[] args) {
	}
	
	public void ShowUI(OnAnimationCompleted callback) {
	}
	
	public void HideUI(OnAnimationCompleted callback) {
	}
}
