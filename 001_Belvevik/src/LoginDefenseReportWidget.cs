/*
 * Shows the last attacker of the player's keep on the login defence report, with name, level,
 * alliance and sigil, plus the state of the grief shield. SetData fills it once from the attacker
 * info and records whether revenge is possible. The owning screen then calls UpdateTimeRemaining
 * every frame with the shield duration and the remaining milliseconds. The revenge button closes
 * the report and opens the attack screen; when the attacker is out of realm or level range it
 * instead shows a yes/no alert whose confirmation moves the map to the attacker.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using UnityEngine;


public class LoginDefenseReportWidget : MonoBehaviour
{
    #region Const

    private static readonly string SHIELD_ICON_SHIELDED = "defense_settlement_shielded";
    private static readonly string SHIELD_ICON_EXPIRED = "defense_settlement_expired";

    private static readonly string REPORT_ACTIVE_TITLE = "login_report_shield_active";
    private static readonly string REPORT_ACTIVE_DESC = "login_report_shield_active_desc";
    private static readonly string REPORT_INACTIVE_TITLE = "login_report_shield_inactive";
    private static readonly string REPORT_INACTIVE_DESC = "login_report_shield_inactive_desc";
    private static readonly string REPORT_CANT_ATTACK_TITLE = "login_report_can_not_attack_title";
    private static readonly string REPORT_CANT_ATTACK_DESC = "login_report_can_not_attack_desc";
    private static readonly string REPORT_CANT_ATTACK_LEVEL_DESC = "login_report_can_not_attack_level_desc";


    private static readonly string REPORT_ARCHIVED_PLAYER = "login_report_player_archived";
    #endregion

    #region Variables

    [SerializeField]
    private PrefabInstantiator _sigilButtonHolder;
    [SerializeField]
    private UILabel _playerLabel;
    [SerializeField]
    private UILabel _playerLevelLabel;
    [SerializeField]
    private UILabel _allianceLabel;
    
    [SerializeField]
    private UIEventListener _revengeButton;

    [SerializeField]
    private UILabel _shieldTitle;

    [SerializeField]
    private UILabel _shieldDesc;

    [SerializeField]
    private UILabel _shieldTime;

    [SerializeField]
    private UISprite _shieldIcon;

    [SerializeField]
    private GameObject _bloodSpatterGO;

    [SerializeField]
    private GameObject _levelGO;

    [SerializeField]
    private TweenGroup _showTween;
    
    private SigilButton _sigilButton;
    private KingdomInfo _info;
    private string _userId;

    private IUIStateManager _stateManager;
    /// <summary>
    /// Both flags start true, only SetData changes them, and an archived attacker sets both to
    /// false.
    /// </summary>
    private bool _inRealmRange = true;
    private bool _inLevelRange = true;
    #endregion

    private void Awake()
    {
        _stateManager = ClientSingleton.Instance.UIStateManager;

        _sigilButton = _sigilButtonHolder.InstantiatePrefab<SigilButton>();

        _revengeButton.onClick -= OnRevengeClick;
        _revengeButton.onClick += OnRevengeClick;
    }

    private void OnRevengeClick(GameObject go)
    {
        // _info stays null until SetData runs, so earlier clicks do nothing. Realm range is
        // checked before level range, so an attacker out of both ranges gets the realm message.
        if (_info != null)
        {
            if (_inRealmRange == false)
            {
                Utilities.ShowAlert(Alert.AlertType.yesOrNo, L10NUtils.Localize(REPORT_CANT_ATTACK_TITLE), L10NUtils.Localize(REPORT_CANT_ATTACK_DESC), OnRevengeDecision);
            }
            else if (_inLevelRange == false)
            {
                Utilities.ShowAlert(Alert.AlertType.yesOrNo, L10NUtils.Localize(REPORT_CANT_ATTACK_TITLE), L10NUtils.Localize(REPORT_CANT_ATTACK_LEVEL_DESC), OnRevengeDecision);
            }
            else
            {
                _stateManager.HideUI(_stateManager.GetFromStack(LoginDefenseReportScreen.RES_ID));
                ClientSingleton.OpenAttackScreen(_userId, _info.Position);
            }
        }
    }

    private void OnRevengeDecision(Alert.Action action)
    {
        if (action == Alert.Action.confirmed)
        {
            // Only a confirmed decision acts here, by showing the attacker's position on the map;
            // any other action does nothing.
            ClientSingleton.ShowMapPoint(_info.Position);
        }
    }

    #region Public

    public void Show()
    {
        _showTween.Play(true);
    }

    /// <summary>
    /// attackerInfo and its griefShieldData must be non-null, and the screen checks both before
    /// calling.
    /// </summary>
    public void SetData(LoginReportData.LastKeepAttackerInfo attackerInfo, bool inLevelRange)
    {
        _info = attackerInfo.kingdomInfo;
        _userId = attackerInfo.griefShieldData.AttackerId;

        // A default kingdom info marks an archived player. The sigil, level label, alliance,
        // revenge button, blood spatter and level group are hidden, and the name label shows the
        // archived-player text.
        _sigilButton.gameObject.SetActive(!_info.IsDefault);
        _playerLevelLabel.gameObject.SetActive(!_info.IsDefault);
        _allianceLabel.gameObject.SetActive(!_info.IsDefault);
        _revengeButton.gameObject.SetActive(!_info.IsDefault);
        _bloodSpatterGO.SetActive(!_info.IsDefault);
        _levelGO.SetActive(!_info.IsDefault);

        if (_info.IsDefault)
        {
            _playerLabel.text = L10NUtils.Localize(REPORT_ARCHIVED_PLAYER);
            _inRealmRange = false;
            _inLevelRange = false;
        }
        else
        {
            _sigilButton.Init(attackerInfo.griefShieldData.AttackerId, _info);
            _playerLabel.text = _info.Name;
            _playerLevelLabel.text = L10NUtils.LocalizeNumber(_info.Level);
            _inRealmRange = attackerInfo.inRealmRange;
            _inLevelRange = inLevelRange;

            if(attackerInfo.allianceInfo != null)
            {
                _allianceLabel.text = attackerInfo.allianceInfo.Name;
            }
            else
            {
                // Clearing the label stops an earlier alliance name from showing for an attacker
                // without an alliance.
                _allianceLabel.text = string.Empty;
            }
        }
        // The countdown is drawn here at once, so the shield section is filled before the first
        // Update.
        UpdateTimeRemaining(attackerInfo.griefShieldData.ShieldDuration, attackerInfo.griefShieldData.TimeRemaining);
    }

    /// <summary>
    /// shieldDuration is integer-divided by 3600 for display, so 86400 gives 24 and 5400 gives 1.
    /// The time label is visible only while the remaining milliseconds are above 0.
    /// </summary>
    public void UpdateTimeRemaining(int shieldDuration, long shieldTimeReaminingMillis)
    {
        _shieldTime.gameObject.SetActive(shieldTimeReaminingMillis > 0);
        _shieldTime.text = L10NUtils.LocalizeTime(shieldTimeReaminingMillis);

        // Exactly 0 selects the inactive texts and expired icon. Any other value, including a
        // negative one, selects the active texts, though a negative value also hides the time
        // label.
        if (shieldTimeReaminingMillis == 0)
        {
            _shieldTitle.text = L10NUtils.Localize(REPORT_INACTIVE_TITLE);
            _shieldDesc.text = string.Format(L10NUtils.Localize(REPORT_INACTIVE_DESC), L10NUtils.LocalizeNumber(shieldDuration / 3600)); 
            _shieldIcon.ChangeSprite(SHIELD_ICON_EXPIRED);
        }
        else
        {
            _shieldTitle.text = string.Format(L10NUtils.Localize(REPORT_ACTIVE_TITLE), L10NUtils.LocalizeNumber( shieldDuration / 3600));
            _shieldDesc.text = L10NUtils.Localize(REPORT_ACTIVE_DESC);
            _shieldIcon.ChangeSprite(SHIELD_ICON_SHIELDED);
        }
    }

    #endregion
}
