/*
 * Runs a leaderboard screen that switches among four ranking views inside one holder object. Tab
 * buttons drive the switching, and so do "view members" events raised by the alliance and
 * tournament views. Awake wires the button handlers and builds each view from a prefab. InitUI
 * activates the view for the requested mode, and ShowUI applies that mode, broadcasts it through
 * Leaderboards and plays the show tween. Later switches go through the Mode setter into SetView,
 * whose Show methods rewrite _mode, update the tab radio buttons and toggle each view's
 * visibility. While any view reports a refresh in progress, tab and member requests are refused
 * and the tabs are snapped back to the current mode.
 */
using Belvevik.Shared.Utility;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Services;
using UnityEngine;

public class LeaderboardsScreen : MonoBehaviour, IUIManaged
{
    /// <summary>
    /// The values are distinct bit flags (1, 2, 4, 8, 16), but this class only compares them for
    /// equality.
    /// </summary>
    public enum CurrentViewMode
    {
        INVALID = 0,
        MY_LEVEL = 1,
        PLAYER = 1 << 1,
        ALLIANCES = 1 << 2,
        ALLIANCEMEMBERS = 1 << 3,
        TOURNAMENT = 1 << 4
    }

    public delegate void OnViewMembersPressedDelegate(string allianceId);

    /// <summary>
    /// Passed as the first element of InitUI's args; mode is its only field.
    /// </summary>
    public struct LeaderboardsScreenArgs
    {
        public CurrentViewMode mode;
    }

    [SerializeField]
    private UIEventListener _closeButton;
    [SerializeField]
    private UIEventListener _tabLevelButton;
    [SerializeField]
    private UIEventListener _tabPlayerButton;
    [SerializeField]
    private UIEventListener _tabAlliancesButton;
    [SerializeField]
    private UIEventListener _tabTournamentButton;

    [SerializeField]
    private GameObject _viewHolder;
    [SerializeField]
    private TweenGroup _showHideTween;

    private LeaderboardsScreenArgs _args;
    private IUIStateManager _stateManager;
    private CachedUIMediatorManager _cacheMediatorManager;
    /// <summary>
    /// Set by OnViewMembersPressed and handed to the members view when ALLIANCEMEMBERS is shown.
    /// </summary>
    private string _allianceToView;
    private CurrentViewMode _mode;

    private PlayerLevelRankingView _playerLevelRankingView;
    private AlliancesRankingView _alliancesRankingView;
    private AllianceMembersView _allianceMembersView;
    private TournamentRankingView _tournamentRankingView;

    public CurrentViewMode Mode
    {
        get { return _mode; }
        // Does nothing when the value is unchanged, so clicking the active tab neither rebuilds
        // nor re-broadcasts. SetView can rewrite _mode (INVALID falls through to PLAYER), and the
        // broadcast sends the resolved value.
        set
        {
            if (_mode != value)
            {
                _mode = value;

                SetView();
                Leaderboards.TriggerOnViewModeChanged(_mode);
            }
        }
    }

    protected void Awake()
    {
        _stateManager = ClientSingleton.Instance.UIStateManager;

        // Unsubscribing before subscribing keeps each handler attached once, even if the listener
        // already held it.
        _closeButton.onClick -= OnCloseClick;
        _closeButton.onClick += OnCloseClick;

        _tabLevelButton.onClick -= OnLevelTabClick;
        _tabLevelButton.onClick += OnLevelTabClick;

        _tabPlayerButton.onClick -= OnPlayerTabClick;
        _tabPlayerButton.onClick += OnPlayerTabClick;

        _tabAlliancesButton.onClick -= OnAlliancesTabClick;
        _tabAlliancesButton.onClick += OnAlliancesTabClick;

        _tabTournamentButton.onClick -= OnTournamentTabClick;
        _tabTournamentButton.onClick += OnTournamentTabClick;

        // Every view is a child of _viewHolder. The alliance and tournament views both route their
        // member requests to OnViewMembersPressed.
        _playerLevelRankingView = Utilities.InstantiatePrefab("PlayerLevelRankingView", _viewHolder).GetComponent<PlayerLevelRankingView>();

        _alliancesRankingView = Utilities.InstantiatePrefab("AlliancesRankingView", _viewHolder).GetComponent<AlliancesRankingView>();
        _alliancesRankingView.onViewMembersPressed += OnViewMembersPressed;

        _allianceMembersView = Utilities.InstantiatePrefab("AllianceMembersView", _viewHolder).GetComponent<AllianceMembersView>();

        _tournamentRankingView = Utilities.InstantiatePrefab("TournamentRankingView", _viewHolder).GetComponent<TournamentRankingView>();
        _tournamentRankingView.onViewMembersPressed += OnViewMembersPressed;

        // The manager must sit on this same GameObject. Its widget list is set up here, before
        // InitUI calls CreateMediators.
        _cacheMediatorManager = gameObject.GetComponent<CachedUIMediatorManager>();
        _cacheMediatorManager.InitWidgetList();
    }

    private void OnCloseClick(GameObject go)
    {
        _stateManager.HideUI(gameObject);
    }

    private void UpdateTabState(CurrentViewMode newViewMode)
    {
        _tabLevelButton.gameObject.GetComponent<RadioButton>().isChecked = newViewMode == CurrentViewMode.MY_LEVEL;
        _tabPlayerButton.gameObject.GetComponent<RadioButton>().isChecked = newViewMode == CurrentViewMode.PLAYER;
        // The members view has no tab of its own, so it keeps the alliances tab checked.
        _tabAlliancesButton.gameObject.GetComponent<RadioButton>().isChecked = newViewMode == CurrentViewMode.ALLIANCES || newViewMode == CurrentViewMode.ALLIANCEMEMBERS;
        _tabTournamentButton.gameObject.GetComponent<RadioButton>().isChecked = newViewMode == CurrentViewMode.TOURNAMENT;
    }

    private void OnLevelTabClick(GameObject go)
    {
        if (IsNetworkRequestInProgress())
        {
            // Re-applies the current mode to the radio buttons, so the tab bar does not show a
            // view that was never switched to.
            UpdateTabState(Mode);
            return;
        }

        Mode = CurrentViewMode.MY_LEVEL;
    }

    private void OnPlayerTabClick(GameObject go)
    {
        if (IsNetworkRequestInProgress())
        {
            UpdateTabState(Mode);
            return;
        }

        Mode = CurrentViewMode.PLAYER;
    }

    private void OnAlliancesTabClick(GameObject go)
    {
        if (IsNetworkRequestInProgress())
        {
            UpdateTabState(Mode);
            return;
        }

        Mode = CurrentViewMode.ALLIANCES;
    }

    private void OnTournamentTabClick(GameObject go)
    {
        if (IsNetworkRequestInProgress())
        {
            UpdateTabState(Mode);
            return;
        }

        Mode = CurrentViewMode.TOURNAMENT;
    }

    private void OnViewMembersPressed(string allianceId)
    {
        if (IsNetworkRequestInProgress())
        {
            UpdateTabState(Mode);
            return;
        }

        // The id is stored before Mode is set because the setter's SetView reads it. If Mode is
        // already ALLIANCEMEMBERS, the setter returns early and the new id is not pushed to the
        // view.
        _allianceToView = allianceId;
        Mode = CurrentViewMode.ALLIANCEMEMBERS;
    }

    private void SetView()
    {
        switch (Mode)
        {
            case CurrentViewMode.MY_LEVEL:
                ShowMyLevelView();
                break;
            case CurrentViewMode.ALLIANCES:
                ShowAlliancesView();
                break;
            case CurrentViewMode.ALLIANCEMEMBERS:
                ShowAllianceMembersView();
                break;
            case CurrentViewMode.TOURNAMENT:
                ShowTournamentView();
                break;
            // Covers PLAYER and INVALID.
            default:
                ShowPlayerView();
                break;
        }
    }

    /// <summary>
    /// Sets the active state of all four views to match the new mode and syncs the tabs. MY_LEVEL
    /// and PLAYER share the same view object.
    /// </summary>
    private void HideOldView(CurrentViewMode newViewMode)
    {
        UpdateTabState(newViewMode);

        _playerLevelRankingView.gameObject.SetActive(newViewMode == CurrentViewMode.MY_LEVEL || newViewMode == CurrentViewMode.PLAYER);
        _alliancesRankingView.gameObject.SetActive(newViewMode == CurrentViewMode.ALLIANCES);
        _allianceMembersView.gameObject.SetActive(newViewMode == CurrentViewMode.ALLIANCEMEMBERS);
        _tournamentRankingView.gameObject.SetActive(newViewMode == CurrentViewMode.TOURNAMENT);
    }

    private void ShowMyLevelView()
    {
        _mode = CurrentViewMode.MY_LEVEL;
        HideOldView(_mode);

        //Make sure we show the right view
        _playerLevelRankingView.gameObject.SetActive(true);
    }

    private void ShowAlliancesView()
    {
        _mode = CurrentViewMode.ALLIANCES;
        HideOldView(_mode);

        //Make sure we show the right view
        _alliancesRankingView.gameObject.SetActive(true);
    }

    private void ShowAllianceMembersView()
    {
        _mode = CurrentViewMode.ALLIANCEMEMBERS;
        HideOldView(_mode);

        // The id is assigned before the members view is activated.
        _allianceMembersView.AllianceToViewId = _allianceToView;

        //Make sure we show the right view
        _alliancesRankingView.gameObject.SetActive(false);
        _allianceMembersView.gameObject.SetActive(true);
    }

    private void ShowTournamentView()
    {
        _mode = CurrentViewMode.TOURNAMENT;
        HideOldView(_mode);

        _tournamentRankingView.gameObject.SetActive(true);
    }

    private void ShowPlayerView()
    {
        _mode = CurrentViewMode.PLAYER;
        HideOldView(_mode);

        _playerLevelRankingView.gameObject.SetActive(true);
    }

    /// <summary>
    /// True if any of the four views is refreshing; used to block every mode switch.
    /// </summary>
    private bool IsNetworkRequestInProgress()
    {
        return _playerLevelRankingView.RefreshInProgress || _allianceMembersView.RefreshInProgress || _alliancesRankingView.RefreshInProgress || _tournamentRankingView.RefreshInProgress;
    }

    private void OnDisable()
    {
        // Pairs with CreateMediators in InitUI, so each show creates mediators and each disable
        // resets them.
        _cacheMediatorManager.ResetMediators();
    }

    #region IUIManaged Members
    /// <summary>
    /// args[0] must be a LeaderboardsScreenArgs or the unboxing cast throws. With no args, the mode
    /// falls back to PLAYER. Only visibility is set here; tabs and _mode are applied in ShowUI.
    /// </summary>
    public void InitUI(params object[] args)
    {
        if (args.Length > 0)
        {
            _args = (LeaderboardsScreenArgs)args[0];
        }
        else
        {
            _args.mode = CurrentViewMode.PLAYER;
        }

        _playerLevelRankingView.gameObject.SetActive(_args.mode == CurrentViewMode.MY_LEVEL || _args.mode == CurrentViewMode.PLAYER);
        _alliancesRankingView.gameObject.SetActive(_args.mode == CurrentViewMode.ALLIANCES);
        _allianceMembersView.gameObject.SetActive(_args.mode == CurrentViewMode.ALLIANCEMEMBERS);
        _tournamentRankingView.gameObject.SetActive(_args.mode == CurrentViewMode.TOURNAMENT);

        _cacheMediatorManager.CreateMediators();
    }

    public void ShowUI(OnAnimationCompleted callback)
    {
        // Writes _mode directly, bypassing the setter's equality check, so SetView and the
        // broadcast run on every show even if the mode is unchanged.
        _mode = _args.mode;
        SetView();

        Leaderboards.TriggerOnViewModeChanged(_mode);

        // Rebinds the callback's target and method as a TweenGroup.AllTweensCompleted;
        // CreateDelegate throws if the method's signature does not fit that delegate type.
        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideTween.Play(true);
    }

    public void HideUI(OnAnimationCompleted callback)
    {
        // Every view drops its leaderboard state before the hide tween starts, so a later show
        // begins from a reset state.
        _playerLevelRankingView.ResetLeaderboardState();
        _allianceMembersView.ResetLeaderboardState();
        _alliancesRankingView.ResetLeaderboardState();
        _tournamentRankingView.ResetLeaderboardState();

        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideTween.Play(false);
    }
    #endregion
}
