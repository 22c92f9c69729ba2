/*
 * Tournament leaderboard view with two columns. The left has segment tabs, an info header, rewards
 * and a toggleable long description; the right has a scrolling ranking table. Awoken builds the
 * child widgets from prefab holders and wires their events. Refresh asks the mediator for
 * tournament data, and OnTournamentsUpdate turns it into one tab per segment, fills the left side
 * and requests the first tournament's rankings. Ranking pages arrive in OnLeaderboardUpdate, which
 * trims, merges and sorts rows. While the list-loading flag or the inherited table flag is set,
 * refreshes and page loads are dropped.
 */
using System;
using UnityEngine;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Lumberjack;

public class TournamentRankingView : RankingView {
    
    /// <summary>
    /// Localization keys for the global suffix and the single-value format used in tab titles.
    /// </summary>
    private static readonly string GLOBAL_LOC_KEY = "leaderboards_screen_GLOBAL";
    private static readonly string SINGLE_LOC_KEY = "leaderboards_screen_single";
    /// <summary>
    /// Without a score row the table moves down and shrinks to make room for the no-score label. It
    /// sits at y -79 with height 350, or at y -120 with height 309, so the 41-unit shift matches
    /// the 41-unit height change.
    /// </summary>
    private static readonly float NO_SCORE_TABLE_Y = -120;
    private static readonly float HAS_SCORE_TABLE_Y = -79;
    private static readonly int NO_SCORE_TABLE_HEIGHT = 309;
    private static readonly int HAS_SCORE_TABLE_HEIGHT = 350;

    public LeaderboardsScreen.OnViewMembersPressedDelegate onViewMembersPressed;

    [SerializeField]
    private GameObject _leftGroup;
    [SerializeField]
    private UISprite _leftSideNetworkSpinner;
    [SerializeField]
    private PrefabInstantiator _tabHolder;
    [SerializeField]
    private PrefabInstantiator _infoHolder;
    [SerializeField]
    private PrefabInstantiator _rewardsHolder;
    [SerializeField]
    private PrefabInstantiator _descriptionHolder;

    [SerializeField]
    private GameObject _rightGroup;
    [SerializeField]
    private UILabel _noActiveTournamentsLabel;
    [SerializeField]
    private UILabel _noScoreLabel;
    [SerializeField]
    private PrefabInstantiator _tableHolder;

    private TournamentInfoWidget _infoWidget;
    private TournamentLongDescription _longDescription;
    private TournamentRewardsWidget _rewardsWidget;
    private DigitScrollTabsWidget _dynamicTabWidget;
    private Tournaments _tournaments;
    /// <summary>
    /// Set by Refresh and cleared when tournament data or an error arrives; one half of
    /// RefreshInProgress.
    /// </summary>
    private bool _tournamentsRequestInProgress;
    private DigitTabData[] _tabData;
    /// <summary>
    /// Backing flag for the description toggle. Writing through DescriptionState also swaps the
    /// visible panels, while writing this field directly only records the state.
    /// </summary>
    private bool _descriptionState;
    /// <summary>
    /// Fixed tab width: both the tab widget's minimum and maximum widths and CreateTabTitle's
    /// truncation limit come from it.
    /// </summary>
    private float _tabWidth = 225;

    /// <summary>
    /// True while either the tournament list or the table data is loading; Refresh, RefreshTab and
    /// GetMoreLeaderboardData return early while it holds.
    /// </summary>
    public override bool RefreshInProgress {
        get {
            return _tournamentsRequestInProgress || _refreshTableInProgress;
        }
    }

    public override GameObject TableGroup {
        get { return _rightGroup; }
    }

    private bool DescriptionState {
        get { return _descriptionState; }
        set {
            _descriptionState = value;
            ActivateDescription(_descriptionState);
        }
    }

    /// <summary>
    /// True shows the table at full size and hides the no-score label; false shows the label and
    /// lowers and shortens the table.
    /// </summary>
    public bool HasPlayerPosition {
        set {
            _noScoreLabel.gameObject.SetActive(!value);
            _scrollTable.SetDimensions(450, value ? HAS_SCORE_TABLE_HEIGHT : NO_SCORE_TABLE_HEIGHT);
            Vector3 localPos = _tableHolder.transform.localPosition;
            _tableHolder.transform.localPosition = new Vector3(localPos.x, value ? HAS_SCORE_TABLE_Y : NO_SCORE_TABLE_Y, localPos.z);
        }
    }

    /// <summary>
    /// Builds every child widget once. The -= before each += keeps each handler subscribed at most
    /// once.
    /// </summary>
    protected override void Awoken() {
        base.Awoken();

        DontScrollUpPastPosition = 1;
        _tableColumnNetworkSpinner.gameObject.SetActive(false);
        
        _dynamicTabWidget = _tabHolder.InstantiatePrefab<DigitScrollTabsWidget>();
        _dynamicTabWidget.onTabWidgetClick -= OnTournamentTabClick;
        _dynamicTabWidget.onTabWidgetClick += OnTournamentTabClick;
        _dynamicTabWidget.TabHeight = 30;
        _dynamicTabWidget.MinTabWidth = _tabWidth;
        _dynamicTabWidget.MaxTabWidth = _tabWidth;
        _dynamicTabWidget.TabPadding = 10;
        _dynamicTabWidget.StartEndPadding = 10;
        _dynamicTabWidget.ClipToFitTab = false;
        _dynamicTabWidget.CenterTabs = true;
        // Tabs are created from the TournamentTabWidget resource, which styles each tab by its
        // running mode.
        _dynamicTabWidget.TabResourceId = TournamentTabWidget.RES_ID;
        _dynamicTabWidget.AutoScrollEnabled = true;
        
        _infoWidget = _infoHolder.InstantiatePrefab<TournamentInfoWidget>();
        _infoWidget.onNoTimeRemaining -= OnNoTimeRemaining;
        _infoWidget.onNoTimeRemaining += OnNoTimeRemaining;
        _infoWidget.GetLongDescriptionButton().onClick -= OnLongDescriptionClick;
        _infoWidget.GetLongDescriptionButton().onClick += OnLongDescriptionClick;
        // The open and close buttons share one handler because both simply toggle
        // DescriptionState.
        _infoWidget.GetLongDescriptionCloseButton().onClick -= OnLongDescriptionClick;
        _infoWidget.GetLongDescriptionCloseButton().onClick += OnLongDescriptionClick;
        
        _longDescription = _descriptionHolder.InstantiatePrefab<TournamentLongDescription>();
        // Starts empty and hidden; SetLeftSide fills the text when a tournament is shown.
        _longDescription.Text = string.Empty;
        _longDescription.gameObject.SetActive(false);

        _noScoreLabel.gameObject.SetActive(false);
        
        _rewardsWidget = _rewardsHolder.InstantiatePrefab<TournamentRewardsWidget>();

        _scrollTable = _tableHolder.InstantiatePrefab<LeaderboardTable>();
        // The table starts at the has-score size; HasPlayerPosition adjusts it later.
        _scrollTable.Init("TournamentPlayerRow", 450, HAS_SCORE_TABLE_HEIGHT, LeaderboardTable.BackgroundType.NORMAL);

        AddAlphaPanel(_leftGroup);
        AddAlphaPanel(_rightGroup);
        AddScrollListeners();

        // True here shows both groups and hides the no-tournaments label until data says
        // otherwise.
        SetForNoTournaments(true);
    }

    private void OnLongDescriptionClick(GameObject go) {
        DescriptionState = !DescriptionState;
    }

    /// <summary>
    /// Swaps the right group for the long description and the open button for the close button,
    /// then unchecks both radio buttons.
    /// </summary>
    private void ActivateDescription(bool on) {
        _rightGroup.SetActive(!on);
        _longDescription.gameObject.SetActive(on);
        _infoWidget.GetLongDescriptionButton().gameObject.SetActive(!on);
        _infoWidget.GetLongDescriptionCloseButton().gameObject.SetActive(on);
        _infoWidget.ResetInfoButton();
    }

    /// <summary>
    /// The argument means whether tournaments exist. True shows both groups; false hides them and
    /// shows the no-tournaments label. The long description is hidden either way.
    /// </summary>
    private void SetForNoTournaments(bool hasTournaments) {
        _leftGroup.SetActive(hasTournaments);
        _rightGroup.SetActive(hasTournaments);
        _longDescription.gameObject.SetActive(false);
        _noActiveTournamentsLabel.gameObject.SetActive(!hasTournaments);
    }

    /// <summary>
    /// Looks up the selected tab's tournament by id, so tournament data must be loaded and a tab
    /// selected.
    /// </summary>
    private LeaderboardRequestType CurrentLeaderboardType {
        get { return _tournaments.TournamentsDict[_dynamicTabWidget.SelectedTabData.id].LeaderboardRequestType; }
    }

    public override void OnViewModeChangeHandler(LeaderboardsScreen.CurrentViewMode viewMode) {
        // Temp for making panels not come up at the same time
        UIPanel leftPanel = _leftGroup.GetComponent<UIPanel>();
        if (leftPanel != null) {
            leftPanel.alpha = 0;
        }
        UIPanel rightPanel = _rightGroup.GetComponent<UIPanel>();
        if (rightPanel != null) {
            rightPanel.alpha = 0;
        }

        // Entering tournament mode restores the has-tournaments layout and closes the description
        // without going through DescriptionState.
        if (viewMode == LeaderboardsScreen.CurrentViewMode.TOURNAMENT) {
            // We now know user sees tournaments, so we no longer
            // need to show indicator for NEW tournaments for this
            // session, which was indicated earlier in the very
            // first 'leaderboard_table' view that was loaded.
            PlayerPrefs.SetInt(StatusDisplayHolder.NEW_TOURNAMENT_VIEWED_PLAYER_PREF_KEY, 1);
            PlayerPrefs.Save();

            SetForNoTournaments(true);
            _longDescription.gameObject.SetActive(false);
            _descriptionState = false;
        }

        base.OnViewModeChangeHandler(viewMode);
    }

    /// <summary>
    /// The base call runs first, then the mediator requests the page for the selected tab's
    /// tournament.
    /// </summary>
    protected override void GetMoreLeaderboardData(int position, int count) {
        if (RefreshInProgress) {
            return;
        }
        base.GetMoreLeaderboardData(position, count);
        // Every segment tab of a tournament carries the same id, so pages are requested per
        // tournament, not per segment.
        string tournamentId = _dynamicTabWidget.SelectedTabData.id;
        (_mediator as TournamentRankingViewMediator).RequestTournamentRankings(tournamentId, position, count);
    }

    /// <summary>
    /// Creates the mediator only once; the casts elsewhere in this class expect it to be a
    /// TournamentRankingViewMediator.
    /// </summary>
    public override void InitWidgetMediator() {
        if (_mediator == null) {
            _mediator = new TournamentRankingViewMediator(this);
        }
    }

    public override void DestroyWidgetMediator() {
        RemoveMediator();
    }

    /// <summary>
    /// Starts a tournament list reload: marks it in progress, fades the left group out, shows its
    /// spinner and asks the mediator. OnTournamentsUpdate or ResetViewOnError clears the flag.
    /// </summary>
    protected override void Refresh() {
        if (RefreshInProgress) {
            return;
        }
        base.Refresh();

        _tournamentsRequestInProgress = true;
        FadePanelOut(_leftGroup);
        _leftSideNetworkSpinner.gameObject.SetActive(true);
        (_mediator as TournamentRankingViewMediator).RefreshData();
    }

    /// <summary>
    /// Appends a one-element row holder and fills it through UpdateTournamentData, so new and
    /// existing rows share one fill path.
    /// </summary>
    private void AddTournamentData(FixedSizeList<object[]> dataArr, RankingRow row, string userId, bool ourRow, bool selected, UIEventListener.VoidDelegate clickCallback) {
        object[] obj = new object[1]; 
        dataArr.Add(obj);
        LeaderboardRowData rowData = new LeaderboardRowData();
        obj[0] = rowData;
        UpdateTournamentData(dataArr, dataArr.Count - 1, row, userId, ourRow, selected, clickCallback);
    }

    /// <summary>
    /// Overwrites every field of the row at index. Player details are reset to placeholders, the
    /// score is rounded to an int, and the selected flag comes from ourRow, so only the player's
    /// own row is marked.
    /// </summary>
    private void UpdateTournamentData(FixedSizeList<object[]> dataArr, int index, RankingRow row, string userId, bool ourRow, bool selected, UIEventListener.VoidDelegate clickCallback) {
        LeaderboardRowData rowData = (LeaderboardRowData)dataArr[index][0];
        rowData.rankNumber = row.Position;
        // Bracket number from the currently stored rewards, or -1 when the position falls in none.
        rowData.rewardBracket = _rewardsWidget.CalcRewardBracket(row.Position);
        rowData.movement = row.Delta;
        rowData.userID = string.Empty;
        rowData.playerName = "?";
        rowData.level = 0;
        rowData.position = null;
        rowData.canAttack = false;
        rowData.score = (int)Utilities.Round(row.Score);
        rowData.width = 450;
        rowData.height = 50;
        rowData.clickCallback = clickCallback;
        rowData.playersRow = ourRow;
        rowData.selected = ourRow;
        rowData.rowId = row.Id;
    }

    /// <summary>
    /// Rebuilds the tabs from fresh data, one per segment, with the running index i continuing
    /// across tournaments. For example, two tournaments with 2 and 1 segments give tabs 0 and 1 for
    /// the first (segment indices 0 and 1) and tab 2 for the second (segment index 0).
    /// </summary>
    public void OnTournamentsUpdate(Tournaments tournaments) {
        _tournaments = tournaments;
        int tournamentsInTabsCount = tournaments.TotalSegmentCount;
        SetForNoTournaments(tournamentsInTabsCount > 0);
        
        if (tournamentsInTabsCount > 0) {
            _tabData = new DigitTabData[tournamentsInTabsCount];
            Tournament tournament = null;
            
            for (int index = 0, count = tournaments.TournamentList.Count, i = 0; index < count; index++) {
                tournament = tournaments.TournamentList[index];
                // A tournament without a segment list contributes no tabs.
                int segmentCount = (tournament.Segments == null) ? 0 : tournament.Segments.Segments.Count;
                for (int k = 0; k < segmentCount; ) {
                    TournamentSegment segment = tournament.Segments.Segments[k];
                    _tabData[i] = new DigitTabData();
                    _tabData[i].id = tournament.Id;
                    _tabData[i].label = CreateTabTitle(tournament.Name, segment);
                    TournamentTabData trtd;
                    trtd = new TournamentTabData();
                    trtd.runningMode = tournament.TimeInfo.RunningMode;
                    trtd.segmentIndex = k;
                    _tabData[i].args = new object[] { trtd };
                    k++;
                    i++;
                }
            }

            _dynamicTabWidget.Init(_tabData, 890);
            _dynamicTabWidget.SelectedIndex = 0;
            
            // The left side and the initial rankings use the first tournament in the list.
            string id = tournaments.TournamentList[0].Id;
            tournament = tournaments.TournamentsDict[id];
            SetLeftSide(tournament);

            _tournamentsRequestInProgress = false;
            _leftSideNetworkSpinner.gameObject.SetActive(false);
            FadePanelIn(_leftGroup);

            (_mediator as TournamentRankingViewMediator).RequestInitialTournamentRankings(id);
        }
        else {
            // With no tournaments there is nothing to load, so both spinners and both in-progress
            // flags are cleared and any pending OnNetworkTimeout invoke is cancelled.
            _leftSideNetworkSpinner.gameObject.SetActive(false);
            _tableColumnNetworkSpinner.gameObject.SetActive(false);
            _tournamentsRequestInProgress = false;
            _refreshTableInProgress = false;

            // A failure while cancelling is logged as a warning and does not propagate.
            try {
                if (IsInvoking("OnNetworkTimeout")) {
                    CancelInvoke("OnNetworkTimeout");
                }
            } catch (Exception e) {
                Logger.LogUi(LogLevel.WARN, string.Format("Exception occurred from CancelInvoke (msg: {0})", e.Message));
            }
        }
    }

    /// <summary>
    /// Segments not named 'level' use the tournament name alone. 'level' segments append a global,
    /// single or range suffix. While the printed width exceeds _tabWidth - 60 (165 at 225), the
    /// name loses four characters and gains '...'. That nets one character per pass: 'Summer Cup'
    /// (10) becomes 'Summer...' (9), then 'Summe...' (8).
    /// </summary>
    private string CreateTabTitle(string tournamentName, TournamentSegment segment) {
        string tabTitle = string.Empty;
        if (!segment.Name.Equals("level")) {
            tabTitle = tournamentName;
            return tabTitle;
        }
        
        string copy = string.Copy(tournamentName);
        UIFont labelFont = _dynamicTabWidget.TabFont;
        Vector2 dimensions = Vector2.zero;
        // Once the name is four characters or shorter the loop stops and keeps the title even if
        // it is still too wide.
        do {
            if (segment.Type == TournamentSegmentType.GLOBAL) {
                tabTitle = string.Format("{0} ({1})", copy, L10NUtils.Localize(GLOBAL_LOC_KEY));
            } else if (segment.Type == TournamentSegmentType.SINGLE) {
                tabTitle = string.Format("{0} {1}", copy,
                        string.Format(L10NUtils.Localize(SINGLE_LOC_KEY), segment.StartValue.Value));
            } else if (segment.Type == TournamentSegmentType.BANDING) {
                if (segment.EndValue.HasValue == false) {
                    tabTitle = string.Format("{0} ({1}+)", copy, L10NUtils.LocalizeNumber(segment.StartValue.Value));
                }
                else {
                    tabTitle = string.Format("{0} ({1}-{2})", copy,
                        L10NUtils.LocalizeNumber(segment.StartValue.Value),
                        L10NUtils.LocalizeNumber(segment.EndValue.Value));
                }
            } else {
                tabTitle = copy;
            }
            
            // Measured with the tab font so the truncation matches what the tab will render.
            dimensions = labelFont.CalculatePrintedSize(tabTitle, false, UIFont.SymbolStyle.None);
            if (dimensions.x > (_tabWidth - 60)) {
                if (copy.Length > 4) {
                    copy = string.Format("{0}{1}", copy.Substring(0, copy.Length - 4), "...");
                } else {
                    break;
                }
            }
        } while (dimensions.x > (_tabWidth - 60));
        return tabTitle;
    }

    /// <summary>
    /// Takes the segment index from the first tab with this tournament's id, or 0 if none matches.
    /// It then fills the info widget, long description and rewards for that segment.
    /// </summary>
    private void SetLeftSide(Tournament tournament) {
        int segmentIndex = 0;
        for (int i = 0; i < _tabData.Length; i++) {
            if (_tabData[i].id.Equals(tournament.Id)) {
                segmentIndex = ((TournamentTabData)_tabData[i].args[0]).segmentIndex;
                break;
            }
        }
        _infoWidget.Init(tournament, segmentIndex);
        _longDescription.Text = tournament.LongDescription;
        _rewardsWidget.SetData(tournament.Segments.Segments[segmentIndex].Rewards);
    }

    /// <summary>
    /// A tab click closes the description, shows the clicked tournament and reloads its rankings;
    /// the id names the tournament, not the segment.
    /// </summary>
    private void OnTournamentTabClick(GameObject go, string id) {
        _infoWidget.ResetInfoButton();
        DescriptionState = false;
        SetLeftSide(_tournaments.TournamentsDict[id]);
        RefreshTab(id);
    }

    /// <summary>
    /// Calls the base Refresh directly, skipping this class's override, so the tournament list is
    /// not reloaded.
    /// </summary>
    private void RefreshTab(string tournamentId) {
        if (RefreshInProgress) {
            return;
        }
        base.Refresh();
        (_mediator as TournamentRankingViewMediator).RequestInitialTournamentRankings(tournamentId);
    }

    /// <summary>
    /// Merges a page of results into _rankingsData. When held plus incoming rows reach
    /// MAX_ROW_COUNT, the excess is dropped: from the end if the page lies above the first held
    /// row, otherwise from the start. For example, with a cap of 100, 90 held and 20 incoming, 10
    /// rows are removed.
    /// </summary>
    public override void OnLeaderboardUpdate(LeaderboardData leaderboard, int ourPosition) {
        if ((_rankingsData.Count + leaderboard.tournament.Results.Count) >= MAX_ROW_COUNT) {
            int numNeededToRemove = (_rankingsData.Count + leaderboard.tournament.Results.Count) - MAX_ROW_COUNT;
            // Needs a non-empty page, because the first incoming position is compared with the
            // first held position.
            bool scrollingUp = leaderboard.tournament.Results[0].Position < GetPositionAtIndex(_rankingsData, 0);
            for (int i = 0; i < numNeededToRemove; i++) {
                _rankingsData.RemoveAt(scrollingUp ? _rankingsData.Count - 1 : 0);
            }
        }
        foreach (RankingRow row in leaderboard.tournament.Results) {
            // Existing rows are matched by rank number and updated in place; the rest are
            // appended, then the list is sorted.
            RankingRow copy = row;
            int index = _rankingsData.FindIndex(obj => copy.Position == ((LeaderboardRowData) obj[0]).rankNumber);
            if (index != -1) {
                // A row at position 5 counts as selected when _selectedIndex is 4.
                UpdateTournamentData(_rankingsData, index, row, row.Id, row.Position == ourPosition, (row.Position - 1) == _selectedIndex, OnScrollRowClick);
            } else {
                AddTournamentData(_rankingsData, row, row.Id, row.Position == ourPosition, false, OnScrollRowClick);
            }
        }
        SortData();
        ResetView();
    }

    public void ResetView() {
        ResetLeaderboardState();
    }

    /// <summary>
    /// Also closes the long description, writing the field directly because the panel is hidden
    /// right here.
    /// </summary>
    public override void ResetLeaderboardState() {
        base.ResetLeaderboardState();
        _longDescription.gameObject.SetActive(false);
        _descriptionState = false;
        CheckReadyForInput();
    }

    /// <summary>
    /// The info widget can fire this every frame after expiry; Refresh returns early while a load
    /// is already running.
    /// </summary>
    private void OnNoTimeRemaining(GameObject go) {
        Refresh();
    }

    /// <summary>
    /// Clears the tournament-list loading state so later refreshes are not blocked, and fades the
    /// left group back in.
    /// </summary>
    public override void ResetViewOnError() {
        base.ResetViewOnError();
        _tournamentsRequestInProgress = false;
        _leftSideNetworkSpinner.gameObject.SetActive(false);
        FadePanelIn(_leftGroup);
        CheckReadyForInput();
    }

    /// <summary>
    /// Empty here, so the calls from ResetLeaderboardState and ResetViewOnError have no effect in
    /// this view.
    /// </summary>
    protected override void CheckReadyForInput() {
    }

}
