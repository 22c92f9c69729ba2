/*
 * A Unity popup for sending an attack against a conquerable shrine or realm-tower tile on the
 * world map. InitUI takes the world map manager, target tile, travel path and tower-mode flag, and
 * creates the mediator once; UpdateTile then asks that mediator for shrine data, and
 * ShrineCallbacks fills the title, buff, level-range, owner and alliance labels. Picks from the
 * HUD commanders bar reach CommanderSelected, which shows travel time and calls
 * RefreshAttackOptions to choose a ScreenState; SetState then switches the matching holders.
 * Pressing attack may first show a shield warning, then raises OnAttack and closes, while ShowUI
 * and HideUI reset the view and play the show/hide tween.
 */
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Model.ShrineTiles;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model.Buffs;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Kotr.View.WorldMap.Mediators;
using Belvevik.StateManager.API;

public class ShrineAttackScreen : MediatedUi, IUIManaged
{
    //Ui Components
    [SerializeField]
    private UIImageButton _closeButton;

    [SerializeField]
    private UILabel _title = null;
    [SerializeField]
    private UINetworkImageButton _tileAttackButton = null;
    [SerializeField]
    private UINetworkImageButton _tileAttackButton2 = null;
    [SerializeField]
    private UINetworkImageButton _tileAttackButton3 = null;
    [SerializeField]
    private UILabel _attackTravelTimeLabel = null;
    [SerializeField]
    private UILabel _attackTravelTimeLabel2 = null;
    [SerializeField]
    private UILabel _attackTravelTimeLabel3 = null;

    [SerializeField]
    private UIEventListener _viewPlayerButton = null;
    [SerializeField]
    private UIEventListener _viewShrinesButton = null;
    [SerializeField]
    private UIEventListener _returnButtonEL = null;
    [SerializeField]
    private UISprite _mainTowerSprite = null;
    [SerializeField]
    private UISprite _gateHouseSprite = null;

    [SerializeField]
    private UILabel _towerCantAttack = null;
    [SerializeField]
    private UILabel _towerCantAttackUnoccupied = null;

    [SerializeField]
    private GameObject _towerExtra = null;
    [SerializeField]
    private GameObject _shrineExtra = null;

    [SerializeField]
    private UISprite _backgroundImage = null;

    /// <summary>
    /// Background heights: x is used in shrine mode and y in tower mode (see ResetUI).
    /// </summary>
    [SerializeField]
    private Vector2 _backgroundSizes = Vector2.zero;

    [SerializeField]
    private UILabel _levelRangeLabel = null;
    [SerializeField]
    private UILabel _levelRangeLabel2 = null;
    [SerializeField]
    private UILabel _levelRangeLabel3 = null;

    [SerializeField]
    private UILabel _playerLabel = null;
    [SerializeField]
    private UILabel _allianceLabel = null;
    [SerializeField]
    private UILabel _effectLabel = null;

    [SerializeField]
    private GameObject _mine = null;
    [SerializeField]
    private GameObject _mineSwap = null;
    [SerializeField]
    private GameObject _occupiedOutOfRange = null;
    [SerializeField]
    private GameObject _occupiedInfo = null;
    [SerializeField]
    private GameObject _occupiedAttack = null;
    [SerializeField]
    private GameObject _playerLabelObj = null;

    [SerializeField]
    private GameObject _allianceHolder = null;
    [SerializeField]
    private GameObject _allianceOwnObj = null;
    [SerializeField]
    private GameObject _allianceOtherObj = null;

    [SerializeField]
    private GameObject _commanderViewPos = null;
    private CommanderStateView _commanderView = null;

    [SerializeField]
    private GameObject _unoccupiedHolder = null;
    [SerializeField]
    private GameObject _unoccupiedHolderAttack = null;
    [SerializeField]
    private GameObject _unoccupiedHolderOutOfRange = null;
    [SerializeField]
    private GameObject _occupiedHolder = null;

    [SerializeField]
    private TweenGroup _showHideTween = null;

    [SerializeField]
    private GameObject _commanderDetailsColumnHolder = null;

    private bool _towerMode = false;
    private WorldMapManager _worldMapManager = null;

    [SerializeField]
    private SigilSpriteController _sigilController = null;
    [SerializeField]
    private SigilSpriteController _sigilController2 = null;

    /// <summary>
    /// Raised by ContinueWithAttack with the target point, the chosen commander's id and the
    /// planned travel path.
    /// </summary>
    public delegate void AttackTile(
        MapPoint point,
        int withCommanderId,
        TravelPath tp);

    public AttackTile OnAttack;

    /// <summary>
    /// Raised by ReturnPressed with the id of the commander occupying the tile.
    /// </summary>
    public delegate void RecallCommander(int commanderId);

    public RecallCommander OnRecall;

    private ShrineAttackScreenMediator _shrineMediator = null;

    private ConquerableTile _conqTile = null;
    public MapPoint TargetPoint
    {
        get { return _targetPoint; }
    }

    private AllianceInfo _playerAllianceInfo = null;
    private HudCommandersBar _commandersRow = null;
    private CommanderData _idleCommanderSelected = null;
    /// <summary>
    /// Set to -1 by ResetUI so that UpdateTile auto-selects a commander only once per reset;
    /// UpdateTile then sets it to the occupant's id or to 0.
    /// </summary>
    private int _firstSelectedCommanderId = -1;

    private IUIStateManager _stateManager = null;

    private TravelPath _travelPath = null;
    private MapPoint _targetPoint = null;
    private KingdomInfo _controllerInfo = null;
    private ShrineInfo _shrineInfo = null;

    private ScreenState State;

    /// <summary>
    /// Static, so it is filled once and shared by every instance; it maps each shrine type to a
    /// sprite name, and the four wall types share one sprite.
    /// </summary>
    private static Dictionary<ShrineTypes, string> _shrineSpriteHeld;

    private enum ScreenState
    {
        None = 0,
        Unoccupied,
        UnoccupiedOutOfRange,
        UnoccupiedAttack,
        Occupied,
        OccupiedOutOfRange,
        OccupiedAttack,
        Mine,
        MineSwapButton,
        CantAttackTower,
        CantAttackTowerUnoccupied,
    }

    /// <summary>
    /// Each case turns the unoccupied holders and the occupied holder on or off, plus the occupied
    /// sub-panels for that case. The two "can't attack tower" labels are shown only in their own
    /// states, because both flags start false and are applied after the switch. The CantAttackTower
    /// case leaves the holder objects as they were and only hides three occupied sub-panels.
    /// </summary>
    private void SetState(ScreenState state)
    {
        if (state != State)
        {
            bool showTowerCantAttack = false;
            bool showTowerCantAttackUnoccupied = false;
            switch (state)
            {
                case ScreenState.None:
                    _unoccupiedHolder.SetActive(false);
                    _unoccupiedHolderAttack.SetActive(false);
                    _unoccupiedHolderOutOfRange.SetActive(false);                    
                    _occupiedHolder.SetActive(false);
                    break;
                case ScreenState.Unoccupied:
                    _unoccupiedHolder.SetActive(true);
                    _unoccupiedHolderAttack.SetActive(false);
                    _unoccupiedHolderOutOfRange.SetActive(false);
                    _occupiedHolder.SetActive(false);
                    break;
                case ScreenState.UnoccupiedOutOfRange:
                    _unoccupiedHolder.SetActive(false);
                    _unoccupiedHolderAttack.SetActive(false);
                    _unoccupiedHolderOutOfRange.SetActive(true);
                    _occupiedHolder.SetActive(false);
                    break;
                case ScreenState.UnoccupiedAttack:
                    _unoccupiedHolder.SetActive(false);
                    _unoccupiedHolderAttack.SetActive(true);
                    _unoccupiedHolderOutOfRange.SetActive(false);
                    _occupiedHolder.SetActive(false);
                    break;
                case ScreenState.Occupied:
                    _unoccupiedHolder.SetActive(false);
                    _unoccupiedHolderAttack.SetActive(false);
                    _unoccupiedHolderOutOfRange.SetActive(false);
                    _occupiedHolder.SetActive(true);

                    _occupiedInfo.SetActive(true);
                    _occupiedOutOfRange.SetActive(false);
                    _occupiedAttack.SetActive(false);
                    _mine.SetActive(false);
                    _mineSwap.SetActive(false);
                    _viewPlayerButton.gameObject.SetActive(true);
                    break;
                case ScreenState.OccupiedOutOfRange:
                    _unoccupiedHolder.SetActive(false);
                    _unoccupiedHolderAttack.SetActive(false);
                    _unoccupiedHolderOutOfRange.SetActive(false);
                    _occupiedHolder.SetActive(true);

                    _occupiedInfo.SetActive(false);
                    _occupiedOutOfRange.SetActive(true);
                    _occupiedAttack.SetActive(false);
                    _mine.SetActive(false);
                    _mineSwap.SetActive(false);
                    _viewPlayerButton.gameObject.SetActive(true);
                    break;
                case ScreenState.OccupiedAttack:
                    _unoccupiedHolder.SetActive(false);
                    _unoccupiedHolderAttack.SetActive(false);
                    _unoccupiedHolderOutOfRange.SetActive(false);
                    _occupiedHolder.SetActive(true);

                    _occupiedInfo.SetActive(false);
                    _occupiedOutOfRange.SetActive(false);
                    _occupiedAttack.SetActive(true);
                    _mine.SetActive(false);
                    _mineSwap.SetActive(false);
                    _viewPlayerButton.gameObject.SetActive(true);
                    break;
                case ScreenState.Mine:
                    _unoccupiedHolder.SetActive(false);
                    _unoccupiedHolderAttack.SetActive(false);
                    _unoccupiedHolderOutOfRange.SetActive(false);
                    _occupiedHolder.SetActive(true);

                    // Mine keeps the third level-range label visible; MineSwapButton hides it
                    // while the swap button is shown.
                    _levelRangeLabel3.enabled = true;
                    _occupiedInfo.SetActive(true);
                    _occupiedOutOfRange.SetActive(false);
                    _occupiedAttack.SetActive(false);
                    _mine.SetActive(true);
                    _mineSwap.SetActive(false);
                    _viewPlayerButton.gameObject.SetActive(false);
                    break;
                case ScreenState.MineSwapButton:
                    _unoccupiedHolder.SetActive(false);
                    _unoccupiedHolderAttack.SetActive(false);
                    _unoccupiedHolderOutOfRange.SetActive(false);
                    _occupiedHolder.SetActive(true);

                    _levelRangeLabel3.enabled = false;
                    _occupiedInfo.SetActive(false);
                    _occupiedOutOfRange.SetActive(false);
                    _occupiedAttack.SetActive(false);
                    _mine.SetActive(true);
                    _mineSwap.SetActive(true);
                    _viewPlayerButton.gameObject.SetActive(false);
                    break;
                case ScreenState.CantAttackTower:
                    showTowerCantAttack = true;
                    _occupiedOutOfRange.SetActive(false);
                    _occupiedInfo.SetActive(false);
                    _occupiedAttack.SetActive(false);
                    //occupied
                    break;
                case ScreenState.CantAttackTowerUnoccupied:
                    showTowerCantAttackUnoccupied = true;
                    _unoccupiedHolder.SetActive(false);
                    _unoccupiedHolderAttack.SetActive(false);
                    _unoccupiedHolderOutOfRange.SetActive(false);
                    _occupiedHolder.SetActive(false);
                    //unoccupied
                    break;
            }

            _towerCantAttack.gameObject.SetActive(showTowerCantAttack);
            _towerCantAttackUnoccupied.gameObject.SetActive(showTowerCantAttackUnoccupied);
        }
    }

    /// <summary>
    /// Wires the controls and builds the commander status view. It ends with ResetUI, so it must
    /// run after _commanderView and _commandersRow are assigned, because ResetUI uses both.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // The null check keeps a second instance from adding the same keys again; Dictionary.Add
        // would throw on a duplicate key.
        if (_shrineSpriteHeld == null)
        {
            _shrineSpriteHeld = new Dictionary<ShrineTypes, string>();
            _shrineSpriteHeld.Add(ShrineTypes.FAITH, "shrine_abolition_occupied");
            _shrineSpriteHeld.Add(ShrineTypes.DAMNED, "shrine_damned_occupied");
            _shrineSpriteHeld.Add(ShrineTypes.OPPRESSION, "shrine_life_occupied");
            _shrineSpriteHeld.Add(ShrineTypes.FIRE, "shrine_fire_occupied");
            _shrineSpriteHeld.Add(ShrineTypes.HASTE, "shrine_wind_occupied");
            _shrineSpriteHeld.Add(ShrineTypes.PROTECTION, "shrine_protection_occupied");
            _shrineSpriteHeld.Add(ShrineTypes.STRENGTH, "shrine_strength_occupied");
            _shrineSpriteHeld.Add(ShrineTypes.TOWER, "realm_tower_center");
            _shrineSpriteHeld.Add(ShrineTypes.NW_WALL, "realm_tower_small");
            _shrineSpriteHeld.Add(ShrineTypes.NE_WALL, "realm_tower_small");
            _shrineSpriteHeld.Add(ShrineTypes.SE_WALL, "realm_tower_small");
            _shrineSpriteHeld.Add(ShrineTypes.SW_WALL, "realm_tower_small");
        }

        _stateManager = ClientSingleton.Instance.UIStateManager;

        _title.text = L10NUtils.Localize("send_attack");
        // All three attack buttons (one per panel layout) share the same handler, so they always
        // act alike.
        _tileAttackButton.GetComponent<UIEventListener>().onClick += AttackPressed;
        _tileAttackButton2.GetComponent<UIEventListener>().onClick += AttackPressed;
        _tileAttackButton3.GetComponent<UIEventListener>().onClick += AttackPressed; 
        _viewPlayerButton.onClick += ViewPlayer;
        _viewShrinesButton.onClick += ViewShrines;
        _returnButtonEL.onClick += ReturnPressed;

        // The commander status button prefab is created as a child of _commanderViewPos;
        // UpdateTile fills it with the occupying commander.
        _commanderView = Utilities.InstantiatePrefab("CommanderStatusButton", _commanderViewPos, true).GetComponent<CommanderStateView>();
        // The commanders bar is found by its key in the state manager's scene components; the cast
        // throws if the registered object is not a HudCommandersBar.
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
        _stateManager.HideUI(this.gameObject);
    }

    /// <summary>
    /// Appends the localized buff name to label, then its value. Army speed uses a localized value
    /// text; other categories print Value times 100 as a percent, with "+" when positive, so a
    /// Value of 0.25 appends ": +25%". The value is wrapped in an NGUI colour tag, and two newlines
    /// are added after it.
    /// </summary>
    public static void SetBuffText(Buff b, ref string label)
    {
        // The key comes from the category name in lower case, so a category FOO reads
        // "buff_shrine_name_foo" and, for army speed, the "_value" key built from it.
        string id = "buff_shrine_name_" + b.Category.ToString().ToLower();

        label += L10NUtils.Localize(id);
        if (b.Category == BuffCategories.ARMY_SPEED)
        {
            label += " [87d700]" + L10NUtils.Localize(id + "_value") + "[-]\n\n";
        }
        else
        {
            label += ": [87d700]" + (b.Value > 0 ? "+" : string.Empty) + b.Value * 100 + "%[-]\n\n";
        }
    }

    /// <summary>
    /// A MinLevel of 0 means no lower bound, and a MaxLevel above 900 is treated as no upper bound.
    /// Examples: 0..15 gives the "less than" text with 15; 20..999 gives the "plus" text with 20;
    /// 10..20 gives the "between" text with both; 0..999 gives an empty string.
    /// </summary>
    private string GetLevelRangeString(ShrineTileData data)
    {
        if (data.MinLevel == 0 && data.MaxLevel > 900)
        {
            return string.Empty;
        }

        if (data.MinLevel == 0)
        {
            //less than
            return string.Format(L10NUtils.Localize("shrine_level_range_lessthan"), data.MaxLevel);
        }
        else if (data.MaxLevel > 900)
        {
            //more than
            return string.Format(L10NUtils.Localize("shrine_level_range_plus"), data.MinLevel);
        }
        else
        {
            return string.Format(L10NUtils.Localize("shrine_level_range_between"), data.MinLevel, data.MaxLevel);
        }
    }

    /// <summary>
    /// Callback from the mediator's shrine data request. Each argument may be null, and a null
    /// argument leaves its part of the UI as ResetUI left it.
    /// </summary>
    private void ShrineCallbacks(ShrineInfo shrineInfo, KingdomInfo kingdomInfo, string userId, AllianceInfo allianceInfo)
    {
        _shrineInfo = shrineInfo;
        if (shrineInfo != null)
        {
            // The title key is built from the numeric value of the shrine type.
            _title.text = L10NUtils.Localize("shrine_title_" + (int)shrineInfo.Type);

            // Only the first buff is shown; with no buffs the effect label is cleared to an empty
            // string.
            List<Buff> buffs = _shrineMediator.GetBuffsFromShrine(shrineInfo);
            string label = string.Empty;
            if (buffs.Count > 0)
            {
                SetBuffText(buffs[0], ref label);
            }

            _effectLabel.text = label;
            _levelRangeLabel.text = GetLevelRangeString(ConquerableTilesService.GetShrineData(shrineInfo));
            // The three level-range labels belong to the different panel layouts and always show
            // the same text.
            _levelRangeLabel2.text = _levelRangeLabel.text;
            _levelRangeLabel3.text = _levelRangeLabel.text;
        }

        _controllerInfo = kingdomInfo;
        // Owner sigils and the player name are set only when both the kingdom and a non-empty user
        // id are present; otherwise the "not occupied" text from ResetUI stays.
        if (kingdomInfo != null && !string.IsNullOrEmpty(userId))
        {
            _sigilController.gameObject.SetActive(true);
            _sigilController.SetupSigilOwner(userId, kingdomInfo.Name, true);

            _sigilController2.gameObject.SetActive(true);
            _sigilController2.SetupSigilOwner(userId, kingdomInfo.Name, true);
            _playerLabel.text = kingdomInfo.Name;
        }

        if (allianceInfo != null)
        {
            _allianceHolder.SetActive(true);
            // Exactly one of the two alliance markers is shown, chosen by whether the alliance
            // contains the local player.
            _allianceOwnObj.SetActive(allianceInfo.ContainsPlayer());
            _allianceOtherObj.SetActive(!allianceInfo.ContainsPlayer());
            _allianceLabel.text = allianceInfo.Name;
        }
    }

    /// <summary>
    /// Stores the target point and travel path, then resets the UI. The tile itself is stored later
    /// by UpdateTile.
    /// </summary>
    public void SetTarget(ConquerableTile tile, string CID, TravelPath path)
    {
        _targetPoint = tile.Point;
        _travelPath = path;
        ResetUI(true);
    }

    /// <summary>
    /// Opens the commanders screen in army-management mode, focused on the given commander.
    /// </summary>
    void ViewArmy(int commanderId)
    {
        CommanderScreenArgs args;
        args = new CommanderScreenArgs();
        args.commanderIdToShow = commanderId;
        args.mode = CommandersScreen.ScreenMode.ARMY_MANAGEMENT;
        GameObject obj = ClientSingleton.Instance.UIStateManager.InstantiateUI("CommandersScreen", new object[] { args });
        _stateManager.ShowUI(obj);
    }

    /// <summary>
    /// Runs directly from AttackPressed, or as the continue callback of the shield popup; the go
    /// argument is not read. Nothing happens unless a commander is selected, that commander can
    /// attack, and OnAttack has a subscriber.
    /// </summary>
    void ContinueWithAttack(GameObject go)
    {
        if (_idleCommanderSelected != null &&
           _idleCommanderSelected.CanAttack &&
           OnAttack != null)
        {
            OnAttack(_targetPoint, _idleCommanderSelected.Id, _travelPath);
            ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/Attack_Button", typeof(AudioClip)) as AudioClip);
            // After the attack is raised, the screen resets, the planned path on the map is
            // cleared, and the popup closes, in that order.
            ResetUI();
			_worldMapManager.ClearPlannedPath ();
            Close();
        }
    }


    /// <summary>
    /// Does nothing until ShrineCallbacks has provided a controlling kingdom; otherwise it closes
    /// the popup and moves the map to that kingdom's position.
    /// </summary>
    void ViewPlayer(GameObject go)
    {
        if (_controllerInfo != null)
        {
            Close();
            ClientSingleton.ShowMapPoint(_controllerInfo.Position);
        }
    }

    void ViewShrines(GameObject go)
    {
        Close();
        GameObject obj = _stateManager.InstantiateUI("ShrineWindow");
        _stateManager.ShowUI(obj);
    }

    /// <summary>
    /// When the shield has time left, a popup is shown with that time, and the attack goes ahead
    /// only through its ContinueWithAttack callback; with no time left the attack is sent at once.
    /// </summary>
    void AttackPressed(GameObject go)
    {
        if (SettlementService.GetShieldTimeRemaining() > 0)
        {
            GameObject obj = _stateManager.InstantiateUI("ShieldAttackPopup", SettlementService.GetShieldTimeRemaining(), (UIEventListener.VoidDelegate)ContinueWithAttack, false);
            _stateManager.ShowUI(obj);
        }
        else
        {
            ContinueWithAttack(null);
        }
    }

    /// <summary>
    /// Recalls the commander recorded on the tile, so it needs _conqTile and its UserInfo to be
    /// set.
    /// </summary>
    void ReturnPressed(GameObject button)
    {
        if (OnRecall != null)
        {
            OnRecall(_conqTile.UserInfo.CommanderId);
        }
    }

    void SelectedComanderUpdated(CommanderData commanderData)
    {
        CommanderSelected(commanderData);
    }

    /// <summary>
    /// A null selection or a commander that cannot attack clears _idleCommanderSelected. A
    /// commander that can attack is stored, and the travel time labels are shown.
    /// </summary>
    void CommanderSelected(CommanderData commanderData)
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
            _attackTravelTimeLabel2.gameObject.SetActive(true);
            _attackTravelTimeLabel3.gameObject.SetActive(true);

            // Travel time is the commander's time for the number of points on the stored travel
            // path, so SetTarget must have provided a path first.
            int count = _travelPath.Points.Count;
            long time = _idleCommanderSelected.TravelTimeMiliseconds(count);
            _attackTravelTimeLabel.text = string.Format(
                                                    L10NUtils.Localize("send_attack_travel_time"),
                                                    L10NUtils.LocalizeTime(time));
            _attackTravelTimeLabel2.text = _attackTravelTimeLabel.text;
            _attackTravelTimeLabel3.text = _attackTravelTimeLabel.text;
        }
        else
        {
            _idleCommanderSelected = null;
            _attackTravelTimeLabel.gameObject.SetActive(false);
            _attackTravelTimeLabel2.gameObject.SetActive(false);
            _attackTravelTimeLabel3.gameObject.SetActive(false);
        }
        RefreshAttackOptions();
    }

    /// <summary>
    /// Checks a set of tiles for realm tower defences held by others. It returns false when any
    /// occupied RealmTowerDefence tile belongs to a user outside the own alliance or, with no
    /// alliance, to a user other than the own kingdom. Unoccupied tiles and tiles that are not
    /// ConquerableTile are skipped, so an empty list returns true.
    /// </summary>
    bool CanAttackTower(List<Tile> tiles)
    {
        foreach (Tile tile in tiles)
        {
            ConquerableTile ct = tile as ConquerableTile;
            if (ct != null)
            {
                if (ct.Type == ConquerableTypes.RealmTowerDefence &&
							ct.UserInfo != null &&
							!string.IsNullOrEmpty(ct.UserInfo.UserId))
                {
                    if (DigitKingdomTile.ownAlliance != null &&
						!DigitKingdomTile.ownAlliance.Members.Contains(ct.UserInfo.UserId))
                    {
                        return false;
                    }

                    if (DigitKingdomTile.ownAlliance == null &&
						ct.UserInfo.UserId != DigitKingdomTile.ownKingdomId)
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Chooses the screen state and sets the attack buttons. conqTileAttackable is true when shrine
    /// data exists but the service reports that the shrine cannot be attacked, which leads to the
    /// out-of-range states. canAttack needs a tile, an attack-capable selected commander, shrine
    /// data and a positive service check.
    /// </summary>
    void RefreshAttackOptions()
    {
        bool conqTileAttackable = _conqTile != null && _shrineInfo != null && !ConquerableTilesService.CanAttack(_shrineInfo);
        bool canAttack = _conqTile != null && _idleCommanderSelected != null && _idleCommanderSelected.CanAttack && _shrineInfo != null && ConquerableTilesService.CanAttack(_shrineInfo);

        bool canAttackTower = false;
        bool isTower = false;
        // In tower mode, the centre RealmTower also needs the tower check from the clicked tower
        // group; for gate tiles this block is skipped and canAttackTower stays false with isTower
        // false.
        if (_towerMode && _conqTile != null && _conqTile.Type == ConquerableTypes.RealmTower)
        {
            isTower = true;
            canAttackTower = _worldMapManager.GetTowerClick().CanAttackTower();
            canAttack = canAttack && canAttackTower;
        }


        // Each occupancy branch checks in the same order: attack possible, out of range, tower
        // blocked, commander selected, then the plain state. Example: an unoccupied tile with
        // shrine data the service allows but no commander selected gives Unoccupied. With no tile,
        // no state is changed.
        if (_conqTile != null)
        {
            if (_conqTile.State == ConquerableTileState.OCCUPIEDBYME)
            {
                if (canAttack)
                {
                    SetState(ScreenState.MineSwapButton);
                }
                else if (conqTileAttackable)
                {
                    SetState(ScreenState.OccupiedOutOfRange);
                }
                else if (isTower && !canAttackTower)
                {
                    SetState(ScreenState.CantAttackTower);
                }
                else if (_idleCommanderSelected != null)
                {
                    SetState(ScreenState.MineSwapButton);
                }
                else
                {
                    SetState(ScreenState.Mine);
                }
            }
            else if (_conqTile.State == ConquerableTileState.UNOCCUPIED)
            {
                if (canAttack)
                {
                    SetState(ScreenState.UnoccupiedAttack);
                }
                else if (conqTileAttackable)
                {
                    SetState(ScreenState.UnoccupiedOutOfRange);
                }
                else if (isTower && !canAttackTower)
                {
                    SetState(ScreenState.CantAttackTowerUnoccupied);
                }
                else if (_idleCommanderSelected != null)
                {
                    SetState(ScreenState.UnoccupiedAttack);
                }
                else
                {
                    SetState(ScreenState.Unoccupied);
                }
            }
            else
            {
                if (canAttack)
                {
                    SetState(ScreenState.OccupiedAttack);
                }
                else if (conqTileAttackable)
                {
                    SetState(ScreenState.OccupiedOutOfRange);
                }
                else if (isTower && !canAttackTower)
                {
                    SetState(ScreenState.CantAttackTower);
                }
                else if (_idleCommanderSelected != null)
                {
                    SetState(ScreenState.OccupiedAttack);
                }
                else
                {
                    SetState(ScreenState.Occupied);
                }
            }
        }

        // The three attack buttons are enabled only when canAttack holds, whatever state was
        // chosen above.
        _tileAttackButton.SetState(canAttack ? UINetworkImageButton.State.kEnabled : UINetworkImageButton.State.kDisabled);
        _tileAttackButton2.SetState(canAttack ? UINetworkImageButton.State.kEnabled : UINetworkImageButton.State.kDisabled);
        _tileAttackButton3.SetState(canAttack ? UINetworkImageButton.State.kEnabled : UINetworkImageButton.State.kDisabled);
    }

    /// <summary>
    /// The tile is stored even before InitUI has created the mediator, but nothing else happens
    /// until the mediator exists.
    /// </summary>
    public void UpdateTile(ConquerableTile details, float commanderFill)
    {
        _conqTile = details;

        if (_mediator == null)
        {
            return;
        }

        _shrineMediator.RequestShrineData(details, ShrineCallbacks);

        // For an occupied tile, the status view shows the occupant's commander and level as a
        // plain display, with no selection, overlays or buttons.
        if (_conqTile.State != ConquerableTileState.UNOCCUPIED)
        {
            _commanderView.gameObject.SetActive(true);
            _commanderView.SetState(CommanderStateView.State.GridView);
            _commanderView.SetData(_conqTile.UserInfo.CommanderId, 0, false);
            _commanderView.SetLevel(_conqTile.UserInfo.CommanderLevel);
            _commanderView.GetComponent<StatusButton>().Selectable = false;
            _commanderView.GetComponent<StatusButton>().Selected = false;
            _commanderView.GetComponent<StatusButton>().EnableOutOfActionSprite(false);
            _commanderView.GetComponent<StatusButton>().EnableOverlaySprite(false);
            _commanderView.GetComponent<CommanderBottom>().SetDistrictDefending(null);
            _commanderView.ShowNoButton();
            _commanderView.SetCommanderColor(Color.white);

            if (_conqTile.State == ConquerableTileState.OCCUPIEDBYME)
            {
                // On the player's own tile the occupant's commander is selected in the bar; on
                // other tiles the bar picks a valid attacker. Either happens only while the -1
                // value from ResetUI is still set.
                if (_firstSelectedCommanderId == -1)
                {
                    _commandersRow.SelectCommander(_conqTile.UserInfo.CommanderId);
                    _firstSelectedCommanderId = _conqTile.UserInfo.CommanderId;
                }
                SetState(ScreenState.Occupied);
            }
            else
            {
                if (_firstSelectedCommanderId == -1)
                {
                    _commandersRow.SelectValidAttackCommander();
                    _firstSelectedCommanderId = 0;
                }
                SetState(ScreenState.Occupied);
            }
        }
        else
        {
            if (_firstSelectedCommanderId == -1)
            {
                _commandersRow.SelectValidAttackCommander();
                _firstSelectedCommanderId = 0;
            }
            _commanderView.gameObject.SetActive(false);
        }
        // Runs last, so the state chosen here replaces the Occupied state set above.
        RefreshAttackOptions();
    }

    /// <summary>
    /// Expects args in this order: WorldMapManager, ConquerableTile, string, TravelPath, bool tower
    /// flag. A wrong type or a short array throws on the cast or the index.
    /// </summary>
    public void InitUI(params object[] args)
    {
        _worldMapManager = (WorldMapManager)args[0];
        SetTarget((ConquerableTile)args[1], (string)args[2], (TravelPath)args[3]);
        _towerMode = (bool)args[4];
        // The mediator is created only once per screen instance, and the update interval is set to
        // one second.
        if (_mediator == null)
        {
            _mediator = new ShrineAttackScreenMediator(this);
            _shrineMediator = (ShrineAttackScreenMediator)_mediator;
            UpdateInterval = 1f;

            // Alliance info is requested only when the player's kingdom has an alliance; the
            // callback stores it in _playerAllianceInfo.
            if (!string.IsNullOrEmpty(KotrModel.Kingdom.Alliance))
            {
                AllianceInfoService.Request(
                KotrModel.Kingdom.Alliance,
                                delegate(string userId, AllianceInfo info)
                {
                    _playerAllianceInfo = info;
                }, false);
            }
        }
    }

    /// <summary>
    /// Brings the screen back to its neutral look. It clears the auto-select value, sets up the
    /// commanders bar subscriptions (HideUI makes the same calls with true), disables the buttons,
    /// hides the owner and alliance parts, and ends in ScreenState.None.
    /// </summary>
    private void ResetUI(bool autoSelect = false)
    {
        _firstSelectedCommanderId = -1;
        if (_commandersRow != null)
        {
            _commandersRow.SuscribeCommanderSelect(CommanderSelected, false);
            _commandersRow.SubscribeSelectedCommanderChange(SelectedComanderUpdated, false);
        }

        // Each button first ends any network activity state before it is disabled.
        _tileAttackButton.OnNetworkActivityComplete();
        _tileAttackButton.SetState(UINetworkImageButton.State.kDisabled);
        _tileAttackButton2.OnNetworkActivityComplete();
        _tileAttackButton2.SetState(UINetworkImageButton.State.kDisabled);
        _tileAttackButton3.OnNetworkActivityComplete();
        _tileAttackButton3.SetState(UINetworkImageButton.State.kDisabled);

        _commanderView.gameObject.SetActive(false);
        RefreshAttackOptions();
        _idleCommanderSelected = null;

        _sigilController.gameObject.SetActive(false);
        _sigilController2.gameObject.SetActive(false);

        _allianceHolder.SetActive(false);
        _playerLabel.text = L10NUtils.Localize("shrine_not_occupied");

        // The background height and the extra panels follow _towerMode, so ResetUI reflects the
        // tower flag stored at the time it runs.
        _backgroundImage.height = _towerMode ? (int)_backgroundSizes.y : (int)_backgroundSizes.x;
        _shrineExtra.SetActive(!_towerMode);
        _towerExtra.SetActive(_towerMode);
        if (_towerMode)
        {
            // In tower mode the centre tower sprite is shown for RealmTower and the gate-house
            // sprite for any other tile, so _conqTile must be set here.
            _mainTowerSprite.enabled = _conqTile.Type == ConquerableTypes.RealmTower;
            _gateHouseSprite.enabled = !(_conqTile.Type == ConquerableTypes.RealmTower);

            // The gate-house sprite is turned to match the tile's index in the clicked tower
            // group: 0 gives 0°, 1 gives -90°, 2 gives 90°, and any other index, including -1 when
            // the tile is not found, gives 180°.
            int index = _worldMapManager.GetTowerClick().Tiles.IndexOf(_conqTile);
            float rotate = 0;
            if (index == 0)
            {
                rotate = 0;
            }
            else if (index == 1)
            {
                rotate = -90;
            }
            else if (index == 2)
            {
                rotate = 90;
            }
            else
            {
                rotate = 180;
            }

            _gateHouseSprite.transform.localRotation = Quaternion.AngleAxis(rotate, Vector3.forward);

        }

        SetState(ScreenState.None);
    }

    /// <summary>
    /// The animation callback is turned into a TweenGroup delegate with the same target and method,
    /// which only works when the two delegate signatures match. The tween plays forward, and the
    /// commanders bar raises a dummy screen change event.
    /// </summary>
    public void ShowUI(OnAnimationCompleted callback)
    {
        ResetUI();
        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(
                typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideTween.Play(true);
        _commandersRow.TriggerDummyScreenChangeEvent();
    }

    /// <summary>
    /// Removes the mediator first, then calls the commanders bar subscriptions with true and clears
    /// the selected commander before playing the tween in reverse; _commandersRow is checked for
    /// null here, unlike in ShowUI.
    /// </summary>
    public void HideUI(OnAnimationCompleted callback)
    {
        RemoveMediator();
        if (_commandersRow != null)
        {
            _commandersRow.SuscribeCommanderSelect(CommanderSelected, true);
            _commandersRow.SubscribeSelectedCommanderChange(SelectedComanderUpdated, true);
            _commandersRow.ClearSelectedCommander();
        }
        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(
                typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideTween.Play(false);
    }
}
