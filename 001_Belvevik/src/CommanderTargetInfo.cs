/*
 * Shows where a commander is headed or what it holds while attacking, travelling, returning,
 * gathering or holding. SetData chooses a per-state setup that sets colors, icon, sigil, name and
 * the visible buttons. When the target is not known locally, the setup clears the target display
 * unless dontClearForUnknown is set, then requests a refresh one second later. The owner then
 * supplies details through UpdateWithKingdomInfo or UpdateWithShrineInfo, which set HasInfoYet.
 * UpdateData only moves the progress bar and its text. The view-on-map button either centers on a
 * stored position or tracks the commander along its path.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Kotr.Model.ResourceTiles;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using Belvevik.StateManager.API;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Model.WorldMap;
using System;

public class CommanderTargetInfo : MonoBehaviour
{
    /// <summary>
    /// Local record of the shown state, with ATTACKING folded into TRAVELLING.
    /// UpdateWithKingdomInfo checks it to ignore kingdom info while holding or gathering.
    /// </summary>
    private enum State
    {
        TRAVELLING,RETURNING,GATHERING,HOLDING
    }

    /// <summary>
    /// Format templates filled with a lowercase resource type name. The exceptions are
    /// SHRINE_LOC_KEY, which takes the shrine type's number, and COMMANDER_STATE_LOC_KEY, which
    /// takes the state name.
    /// </summary>
    private static readonly string GATHERING_ICON_PREFIX = "icon-roster_resource-{0}";
    private static readonly string PVE_ICON_PREFIX = "pve_icon_{0}";
    private static readonly string GATHERING_LOC_KEY = "conquerable_tile_{0}";
    private static readonly string SHRINE_LOC_KEY = "shrine_title_{0}";
    private static readonly string SHRINE_ICON = "icon_28px_shrines";
    private static readonly string REALM_TOWER_ICON = "badge_tower";
    private static readonly string COMMANDER_STATE_LOC_KEY = "commander_states_label_{0}";
    private static readonly string RES_TILE_LOC_KEY = "resource_tile_{0}";

    public UIEventListener.VoidDelegate onRefreshNeeded;

    /// <summary>
    /// Unlike the panel's version, this has no once-only guard, so each call raises the event. The
    /// setup methods also call it through Invoke by its name, so renaming it breaks those delayed
    /// calls.
    /// </summary>
    private void NotifyRefreshNeeded()
    {
        if (onRefreshNeeded == null)
        {
            return;
        }
        onRefreshNeeded(this.gameObject);
    }

    /// <summary>
    /// The label used to display the state of the selected commander
    /// </summary>
    [SerializeField]
    private UILabel _stateLabel;

    /// <summary>
    /// The label used to display the name
    /// of various targets this commander might have
    /// </summary>
    [SerializeField]
    private UILabel _name;

    [SerializeField]
    private SimpleProgressBar _progressBar;

    [SerializeField]
    private UISprite _icon;

    [SerializeField]
    private SigilSpriteController _sigil;

    [SerializeField]
    private UILabel _progressText;

    [SerializeField]
    private UIEventListener _viewOnMapButton;

    [SerializeField]
    private UIEventListener _recallButton;

    [SerializeField]
    private Color _attackingColor;

    [SerializeField]
    private Color _returningColor;

    [SerializeField]
    private Color _gatheringColor;

    [SerializeField]
    private Color _holdingTextColor;

    [SerializeField]
    private Color _gatheringTextColor;

    [SerializeField]
    private Color _attackingTextColor;

    [SerializeField]
    private Color _returningTextColor;

    /// <summary>
    /// Last data given to SetData. SetData reads its commander state before replacing it, and
    /// OnViewClick uses it for the click target.
    /// </summary>
    private CommanderStatusData _data;

    private IUIStateManager _stateManager;

    private bool _gotInfoYet;

    /// <summary>
    /// Set by gathering setup or by shrine info. The view button uses it while holding or
    /// gathering.
    /// </summary>
    private MapPoint _pos;
    private State _state;

    public UIEventListener GetRecallEventListener()
    {
        return _recallButton;
    }

    public bool HasInfoYet
    {
        get
        {
            return _gotInfoYet;
        }
        set
        {
            _gotInfoYet = value;
        }
    }

    void Awake()
    {
        _stateManager = ClientSingleton.Instance.UIStateManager;
        _viewOnMapButton.onClick -= OnViewClick;
        _viewOnMapButton.onClick += OnViewClick;
    }

    private void OnViewClick(GameObject go)
    {
        // Holding and gathering jump to the fixed point in _pos. Moving states track a path keyed
        // by commander id and state name, starting at the nearest travel point; for example, id 42
        // while TRAVELLING gives the key 42_TRAVELLING.
        if(_data.commanderData.Commander.State == CommanderState.HOLDING
            || _data.commanderData.Commander.State == CommanderState.GATHERING)
        {
            ClientSingleton.ShowMapPoint(_pos);
        }
        else
        { 
            string key = string.Format("{0}_{1}", _data.commanderData.Commander.Id, 
                System.Enum.GetName(typeof(CommanderState), _data.commanderData.Commander.State));
            ClientSingleton.TrackOnPath(key, _data.commanderData.Commander.NearestTravelingPoint());
        }
        // Afterwards the state manager is asked to hide the topmost UI.
        _stateManager.HideTopmostOnBgClick();
        
    }

    /// <summary>
    /// Initializes this instance with the specified data
    /// </summary>
    public void SetData(CommanderStatusData data, CommanderState state)
    {
        // Any exception during setup is logged with its stack trace and swallowed, which can leave
        // the widget partly updated.
        try
        {
            // This compares against the previous data, so it must run before _data is replaced. A
            // first call or a changed commander state resets HasInfoYet, so kingdom or shrine
            // details are expected again.
            if (_data.commanderData == null || _data.commanderData.Commander.State != state)
            {
                _gotInfoYet = false;
            }

            _data = data;

            // The state name is spliced into the key, for example
            // commander_states_label_RETURNING.
            _stateLabel.text = L10NUtils.Localize(string.Format(COMMANDER_STATE_LOC_KEY, state.ToString()));

            // ATTACKING and TRAVELLING share one setup. A state with no branch leaves the widget
            // as it was, apart from the label.
            if (state == CommanderState.ATTACKING
                || state == CommanderState.TRAVELLING)
            {
                SetForTravelling(data, state);
            }
            else if (state == CommanderState.RETURNING)
            {
                SetForReturning(data, state);
            }
            else if (state == CommanderState.GATHERING)
            {
                SetForGathering(data, state);
            }

            else if(state == CommanderState.HOLDING)
            {
                SetForHolding(data,state);
            }
        }
        catch(Exception ex)
        {
            Logger.LogUi(LogLevel.ERROR,"CommanderTargetInfo:SetData : "+ex.Message);
            Logger.LogUi(LogLevel.ERROR,"CommanderTargetInfo:SetData Stack: "+ex.StackTrace);
        }
    }

    private void SetForTravelling(CommanderStatusData data, CommanderState state)
    {
        _state = State.TRAVELLING;
        _stateLabel.color = Color.white;
        _progressBar.gameObject.SetActive(true);
        _progressBar.SetSpriteColor(_attackingColor);
        _name.color = _attackingTextColor;
        _recallButton.gameObject.SetActive(true);
        //Now Setup the rest of the data.
        if (data.commanderData.PendingBattle.BattleType.Equals("PVE"))
        {
            _name.text = L10NUtils.Localize("pve_name");
            _sigil.gameObject.SetActive(false);
            _viewOnMapButton.gameObject.SetActive(true);
            _icon.gameObject.SetActive(true);
            Utilities.ChangeSprite(_icon, string.Format(PVE_ICON_PREFIX,data.pveTarget.ResourceType.ToString().ToLower()));
        }
        else if (data.commanderData.PendingBattle.BattleType.Equals("RESOURCE_TILE")
            || data.commanderData.Commander.DeploymentData.DeploymentType == BType.RESOURCE_TILE)
        {
            // When tile details are not loaded, the target is cleared and a refresh is requested
            // after one second; with dontClearForUnknown set, the previous display is kept.
            if (data.commanderData.ResourceTile == null)
            {
                if (!_data.dontClearForUnknown)
                {
                    _icon.gameObject.SetActive(false);
                    _name.text = string.Empty;
                    _sigil.gameObject.SetActive(false);
                    _viewOnMapButton.gameObject.SetActive(true);
                    _viewOnMapButton.enabled = true;
                    Invoke("NotifyRefreshNeeded", 1);
                }
            }
            else
            {

                SetGatheringInfo(data.commanderData.ResourceTile.Type);
                _sigil.gameObject.SetActive(false);
                _viewOnMapButton.gameObject.SetActive(true);
                _icon.gameObject.SetActive(true);
            }
        }
        else
        {
            _icon.gameObject.SetActive(false);
            _viewOnMapButton.gameObject.SetActive(true);
            _viewOnMapButton.enabled = false;
            _sigil.gameObject.SetActive(true);
        }

    }

    private void SetForReturning(CommanderStatusData data, CommanderState state)
    {
        _state = State.RETURNING;
        _stateLabel.color = Color.white;
        _progressBar.gameObject.SetActive(true);
        _progressBar.SetSpriteColor(_returningColor);
        _viewOnMapButton.gameObject.SetActive(true);
        _recallButton.gameObject.SetActive(false);
        _name.color = _returningTextColor;
        //Now setup the rest of the data.
        if (data.report != null)
        {
            if (data.report.BattleType.Equals("PVE"))
            {
                _name.text = L10NUtils.Localize("pve_name");
                _sigil.gameObject.SetActive(false);
                _icon.gameObject.SetActive(true);
				if (data.pveTarget != null) {
                        Utilities.ChangeSprite(_icon,  string.Format(PVE_ICON_PREFIX,data.pveTarget.ResourceType.ToString().ToLower()));
				} else {
                        Utilities.ChangeSprite(_icon, "pve_icon_timber");
				}
            }
            else if (data.report.BattleType.Equals("RESOURCE_TILE"))
            {
                if (data.commanderData.ResourceTile == null)
                {
                    if (!_data.dontClearForUnknown)
                    {
                        _icon.gameObject.SetActive(false);
                        _name.text = string.Empty;
                        _sigil.gameObject.SetActive(false);
                        _viewOnMapButton.gameObject.SetActive(true);
                        _viewOnMapButton.enabled = true;
                        Invoke("NotifyRefreshNeeded", 1);
                    }
                }
                else
                {

                    SetGatheringInfo(data.commanderData.ResourceTile.Type);
                    _sigil.gameObject.SetActive(false);
                    _icon.gameObject.SetActive(true);
                }
            }
            else
            {
                _icon.gameObject.SetActive(false);
                _viewOnMapButton.gameObject.SetActive(true);
                _viewOnMapButton.enabled = false;
                _sigil.gameObject.SetActive(true);
            }
        }
        else
        {
            // This needs both a resource tile deployment and loaded tile data.
            if (data.commanderData.Commander.DeploymentData.DeploymentType == BType.RESOURCE_TILE
                && data.commanderData.ResourceTile != null)
            {
                SetGatheringInfo(data.commanderData.ResourceTile.Type);
                _sigil.gameObject.SetActive(false);
                _icon.gameObject.SetActive(true);
            }
            else if (data.commanderData.Commander.DeploymentData.DeploymentType == BType.PVE)
            {
                _name.text = L10NUtils.Localize("pve_name");
                _sigil.gameObject.SetActive(false);
                _icon.gameObject.SetActive(true);
				if (data.pveTarget != null) {
                        Utilities.ChangeSprite(_icon, string.Format(PVE_ICON_PREFIX,data.pveTarget.ResourceType.ToString().ToLower()));
				} else {
                        Utilities.ChangeSprite(_icon, "pve_icon_timber");
				}
            }
            else if (data.commanderData.Commander.DeploymentData.DeploymentType == BType.RAID)
            {
                _icon.gameObject.SetActive(false);
                _viewOnMapButton.gameObject.SetActive(true);
                _viewOnMapButton.enabled = false;
                _sigil.gameObject.SetActive(true);
            }
            else if(!_data.dontClearForUnknown)
            {
                _name.text = string.Empty;
                _name.color = _returningTextColor;
                _sigil.gameObject.SetActive(false);
                _icon.gameObject.SetActive(false);
                Invoke("NotifyRefreshNeeded", 1);
            }
        }
    }

    private void SetForGathering(CommanderStatusData data, CommanderState state)
    {
        _state = State.GATHERING;
        string resType = data.commanderData.ResourceTile.Type.ToString().ToLower();
        // Gathering requires ResourceTile; a null tile throws here and SetData logs the error. The
        // tile position becomes the view-on-map target.
        _pos = data.commanderData.ResourceTile.Position;
        _stateLabel.color = Color.white;
        _progressBar.gameObject.SetActive(true);
        _progressBar.SetSpriteColor(_gatheringColor);
        SetGatheringInfo(data.commanderData.ResourceTile.Type);
        // The sigil sprite is released as well as hidden; holding does the same.
        _sigil.ReleaseSprite();
        _sigil.gameObject.SetActive(false);
        _icon.gameObject.SetActive(true);
        _recallButton.gameObject.SetActive(true);
        _viewOnMapButton.gameObject.SetActive(true);


    }

    private void SetGatheringInfo(ResourceTypes type)
    {
        // The lowercase type name picks both the localization key and the icon. For example, a
        // type named Food gives resource_tile_food and icon-roster_resource-food. The name color
        // comes from the resource type.
        string resType = type.ToString().ToLower();
        _name.text = L10NUtils.Localize(string.Format(RES_TILE_LOC_KEY, resType));
        _name.color = Utilities.GetResourceColor(type);
        Utilities.ChangeSprite(_icon, string.Format(GATHERING_ICON_PREFIX, resType));
    }

    private void SetForHolding(CommanderStatusData data, CommanderState state)
    {
        _state = State.HOLDING;
        _stateLabel.color = Color.gray;
        _progressBar.gameObject.SetActive(false);
        // A name already filled in by shrine info is kept; it is cleared only while still waiting
        // for that info.
        if (!_gotInfoYet)
        {
            _name.text = string.Empty;
        }
        _name.color = _holdingTextColor;
        _sigil.ReleaseSprite();
        _sigil.gameObject.SetActive(false);
        _icon.gameObject.SetActive(true);
        // Default shrine icon until UpdateWithShrineInfo chooses between the shrine and tower
        // icons.
        Utilities.ChangeSprite(_icon, SHRINE_ICON);
        _recallButton.gameObject.SetActive(true);
        _viewOnMapButton.gameObject.SetActive(true);
    }

    public void UpdateWithKingdomInfo(KingdomInfo oppInfo)
    {
        // Holding and gathering show shrine or tile names, so kingdom info is ignored and
        // HasInfoYet stays unchanged.
        if (_state == State.HOLDING
            || _state == State.GATHERING)
        {
            return;
        }

        _gotInfoYet = true;

        _name.gameObject.SetActive(true);
        _name.text = oppInfo.Name;
        _sigil.gameObject.SetActive(true);
        _sigil.SetupSigilOwner(_data.userId, oppInfo.Name, true);
        // Turns back on the view button that the player-target branch disabled.
        _viewOnMapButton.enabled = true;

    }

    public void UpdateWithShrineInfo(ShrineInfo info)
    {
        // There is no state check here: shrine info is applied in any state, and its location
        // becomes the view-on-map target.
        _gotInfoYet = true;
        _pos = info.Location;
        bool realmTower = info.Type == ShrineTypes.TOWER;
        Utilities.ChangeSprite(_icon, realmTower ? REALM_TOWER_ICON : SHRINE_ICON);
        _icon.gameObject.SetActive(true);
        _sigil.gameObject.SetActive(false);
        // The key uses the shrine type's numeric value; for example, a type with value 2 gives
        // shrine_title_2.
        _name.text = L10NUtils.Localize(string.Format(SHRINE_LOC_KEY, (int)info.Type));
        _name.gameObject.SetActive(true);


    }

    /// <summary>
    /// Updates Countdown data for this info
    /// </summary>
    public void UpdateData(float progress, string progressText)
    {
        // Only displays the values; CommanderStatus computes both of them.
        _progressBar.Progress = progress;
        _progressText.text = progressText;
    }

}
