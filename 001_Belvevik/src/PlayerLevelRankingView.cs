/*
 * Shows player rankings in two columns. The left column holds a realm/global scope picker and the
 * user's own ranking card; the right column holds a category selector, a top-three table and a
 * scrolling table. Awoken builds both columns from prefabs and wires the selector and realm input.
 * InitWidgetMediator creates a PlayerLevelRankingViewMediator, which fetches data and calls back
 * into OnLeaderboardUpdate, OnNewUserRanking and OnNewAllianceInfoReceived. Refresh and paging
 * lock the selector and realm input, and CheckReadyForInput unlocks them only once neither the
 * table flag nor the user-ranking flag is set. Every click and submit handler is ignored while a
 * refresh runs.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class PlayerLevelRankingView : RankingView
{
    [SerializeField]
    private UISprite _leftSideNetworkSpinner;

    protected DigitWidgetContainer _leftColumn;
    protected RealmGlobalWidget _relamGlobalWidget;
    protected UserRankingWidget _userRankingWidget;
    protected LeaderboardSelectWidget _selectWidget;
    /// <summary>
    /// Set by Refresh, cleared by OnNewUserRanking and ResetLeaderboardState. RefreshInProgress
    /// combines it with the base table flag.
    /// </summary>
    protected bool _refreshUserRankingsInProgress;

    /// <summary>
    /// The last accepted realm id, written back into the realm input when a submitted id is
    /// rejected. It is 0 until InitWidgetMediator stores the player's own realm.
    /// </summary>
    public int OldRealmId
    {
        get;
        protected set;
    }

    public override bool RefreshInProgress
    {
        get { return _refreshTableInProgress || _refreshUserRankingsInProgress; }
    }

    /// <summary>
    /// Paging request: skipped while any refresh runs. It locks the selector and realm input until
    /// CheckReadyForInput releases them, then asks the mediator for count rows starting at position
    /// for the selected category.
    /// </summary>
    protected override void GetMoreLeaderboardData(int position, int count)
    {
        if (!RefreshInProgress)
        {
            base.GetMoreLeaderboardData(position, count);

            _selectWidget.IgnoreInput = true;
            _relamGlobalWidget.GetRealmInput().enabled = false;
            ((PlayerLevelRankingViewMediator)_mediator).RequestLeaderboardBySelectedTab(position, count);
        }
    }

    protected override void Awoken()
    {
        base.Awoken();

        // The table spinner starts hidden.
        _tableColumnNetworkSpinner.gameObject.SetActive(false);

        // The left column sits at the origin and the table column 280 units to its right. Both
        // have reposition animation turned off.
        _leftColumn = Utilities.InstantiatePrefab("DigitWidgetColumn", gameObject).GetComponent<DigitWidgetContainer>();
        _leftColumn.transform.localPosition = Vector3.zero;
        _leftColumn.name = "LeftColumn";
        _leftColumn.AnimateReposition = false;

        _tableColumn = Utilities.InstantiatePrefab("DigitWidgetColumn", gameObject).GetComponent<DigitWidgetContainer>();
        _tableColumn.transform.localPosition = new Vector3(280, 0);
        _tableColumn.name = "RightColumn";
        _tableColumn.AnimateReposition = false;

        AddAlphaPanel(TableGroup);

        // These create _selectWidget and _relamGlobalWidget, so they must run before the handler
        // wiring below.
        CreateLeftWidgets();
        CreateTableWidgets();

        _selectWidget.GetRealmEventListener().onClick -= OnRealmScopeClick;
        _selectWidget.GetRealmEventListener().onClick += OnRealmScopeClick;

        _selectWidget.GetGlobalEventListener().onClick -= OnGlobalScopeClick;
        _selectWidget.GetGlobalEventListener().onClick += OnGlobalScopeClick;

        _selectWidget.GetBattleEventListener().onClick -= OnBattleTabClick;
        _selectWidget.GetBattleEventListener().onClick += OnBattleTabClick;

        _selectWidget.GetMilitaryEventListener().onClick -= OnMilitaryTabClick;
        _selectWidget.GetMilitaryEventListener().onClick += OnMilitaryTabClick;

        _selectWidget.GetEconomyEventListener().onClick -= OnEconomyTabClick;
        _selectWidget.GetEconomyEventListener().onClick += OnEconomyTabClick;

        _selectWidget.GetKillsEventListener().onClick -= OnKillsTabClick;
        _selectWidget.GetKillsEventListener().onClick += OnKillsTabClick;

        AddScrollListeners();

        // Starts in PLAYER mode with OldRealmId at 0 until the mediator is created.
        ViewMode = LeaderboardsScreen.CurrentViewMode.PLAYER;
        OldRealmId = 0;
    }

    public override void InitWidgetMediator()
    {
        // Creates the mediator only once, then resets the selector to battle rating in realm
        // scope. The realm widget and OldRealmId are set to the player's own realm.
        if (_mediator == null)
        {
            _mediator = new PlayerLevelRankingViewMediator(this);
            _selectWidget.Init(LeaderboardType.BATTLE_RATING, RealmGlobalWidget.Mode.REALM);
            _relamGlobalWidget.Init(RealmGlobalWidget.Mode.REALM, ((PlayerLevelRankingViewMediator)_mediator).GetOurRealmId());
            OldRealmId = ((PlayerLevelRankingViewMediator)_mediator).GetOurRealmId();
        }
    }

    public override void DestroyWidgetMediator()
    {
        RemoveMediator();
    }

    /// <summary>
    /// Does nothing while a refresh runs. Otherwise it starts the base table refresh, flags the
    /// user-ranking request, locks input, shows the left spinner, fades out the left column and
    /// asks the mediator to reload both.
    /// </summary>
    protected override void Refresh()
    {
        if (!RefreshInProgress)
        {
            base.Refresh();

            _refreshUserRankingsInProgress = true;
            _selectWidget.IgnoreInput = true;
            _relamGlobalWidget.GetRealmInput().enabled = false;

            _leftSideNetworkSpinner.gameObject.SetActive(true);
            FadePanelOut(_leftColumn.gameObject);

            ((PlayerLevelRankingViewMediator)_mediator).RefreshData();
        }
    }

    public LeaderboardType GetSelectedLeaderboardType()
    {
        // Checks economy, military and kills in that order; if none of them is selected, the
        // result is BATTLE_RATING.
        LeaderboardType leaderboardType = LeaderboardType.BATTLE_RATING;

        if (_selectWidget.IsEconomyTabSelected)
        {
            leaderboardType = LeaderboardType.ECONOMY;
        }
        else if (_selectWidget.IsMilitaryTabSelected)
        {
            leaderboardType = LeaderboardType.MILITARY;
        }
        else if (_selectWidget.IsKillsTabSelected)
        {
            leaderboardType = LeaderboardType.KILLS;
        }

        return leaderboardType;
    }

    private void OnRealmScopeClick(GameObject go)
    {
        if (RefreshInProgress)
        {
            return;
        }

        // Realm scope always resets to the player's own realm id and keeps the current category.
        _relamGlobalWidget.Init(RealmGlobalWidget.Mode.REALM, ((PlayerLevelRankingViewMediator)_mediator).GetOurRealmId());
        _selectWidget.Init(GetSelectedLeaderboardType(), RealmGlobalWidget.Mode.REALM);
        Refresh();
    }

    private void OnGlobalScopeClick(GameObject go)
    {
        if (RefreshInProgress)
        {
            return;
        }

        // Global scope passes realm id 0.
        _relamGlobalWidget.Init(RealmGlobalWidget.Mode.GLOBAL, 0);
        _selectWidget.Init(GetSelectedLeaderboardType(), RealmGlobalWidget.Mode.GLOBAL);
        Refresh();
    }

    private void OnBattleTabClick(GameObject go)
    {
        if (RefreshInProgress)
        {
            return;
        }

        // Category tabs keep whichever scope the realm widget currently holds.
        _selectWidget.Init(LeaderboardType.BATTLE_RATING, _relamGlobalWidget.ScopeMode);
        Refresh();
    }

    private void OnMilitaryTabClick(GameObject go)
    {
        if (RefreshInProgress)
        {
            return;
        }

        _selectWidget.Init(LeaderboardType.MILITARY, _relamGlobalWidget.ScopeMode);
        Refresh();
    }

    private void OnEconomyTabClick(GameObject go)
    {
        if (RefreshInProgress)
        {
            return;
        }

        _selectWidget.Init(LeaderboardType.ECONOMY, _relamGlobalWidget.ScopeMode);
        Refresh();
    }

    private void OnKillsTabClick(GameObject go)
    {
        if (RefreshInProgress)
        {
            return;
        }

        _selectWidget.Init(LeaderboardType.KILLS, _relamGlobalWidget.ScopeMode);
        Refresh();
    }

    private void OnRealmInputSubmit(string text)
    {
        if (RefreshInProgress)
        {
            return;
        }

        int realmId = 0;

        // Non-numeric text is ignored and left in the input.
        if (!int.TryParse(text, out realmId))
        {
            return;
        }

        // For a rejected id, the alert title shows the entered id and the message shows the
        // mediator's min/max range. For example, entering 40 against a range of 1 to 12 formats 40
        // into the title, and 1 and 12 into the message.
        if (!((PlayerLevelRankingViewMediator)_mediator).IsValidRelamId(realmId))
        {
            int minRelamId = 0;
            int maxRelamId = 0;
            ((PlayerLevelRankingViewMediator)_mediator).GetRelamIdRanges(out minRelamId, out maxRelamId);
            string title = string.Format(L10NUtils.Localize("leaderboards_screen_realmnot_exist_title"), realmId);
            string message = string.Format(L10NUtils.Localize("leaderboards_screen_realmnot_exist_label"), minRelamId, maxRelamId);

            // A 0/0 range switches to the single-realm message instead.
            if (minRelamId == 0 && maxRelamId == 0)
            {
                message = L10NUtils.Localize("leaderboards_screen_onlyonerealm_exist_label");
            }

            Utilities.ShowAlert(Alert.AlertType.confirmOnly, title, message);

            // Restores the last accepted realm id so the input never keeps a rejected value.
            _relamGlobalWidget.GetRealmInput().text = L10NUtils.LocalizeNumber(OldRealmId);

            return;
        }

        // A valid id becomes the input's default text and the new OldRealmId before the data
        // reloads.
        _relamGlobalWidget.GetRealmInput().defaultText = text;
        OldRealmId = realmId;
        Refresh();
    }

    public int GetRealmInputId()
    {
        // Returns -1 in global scope. Otherwise it parses the realm input text, and int.Parse
        // throws a FormatException if that text is not a plain integer.
        if (_selectWidget.IsGlobalSelected)
        {
            return -1;
        }

        return int.Parse(_relamGlobalWidget.GetRealmInput().text);
    }

    public LeaderboardSelectWidget GetSelectWidget()
    {
        return _selectWidget;
    }

    public override void OnViewModeChangeHandler(LeaderboardsScreen.CurrentViewMode viewMode)
    {
        // A mode change resets scope to the player's realm and category to battle rating. It hides
        // the left column by zeroing its panel alpha before the base handler runs.
        _relamGlobalWidget.Init(RealmGlobalWidget.Mode.REALM, ((PlayerLevelRankingViewMediator)_mediator).GetOurRealmId());
        _selectWidget.Init(LeaderboardType.BATTLE_RATING, RealmGlobalWidget.Mode.REALM);
        UIPanel panel = _leftColumn.gameObject.GetComponent<UIPanel>();

        if (panel != null)
        {
            panel.alpha = 0;
        }

        base.OnViewModeChangeHandler(viewMode);
    }

    /// <summary>
    /// Looks up entries by the lowercase enum name, e.g. BATTLE_RATING becomes "battle_rating".
    /// Returns null if no category tab is selected.
    /// </summary>
    private LeaderboardEntry GetLeaderboard(LeaderboardData leaderboards)
    {
        LeaderboardEntry board = null;

        if (_selectWidget.IsBattleTabSelected)
        {
            board = leaderboards.Leaderboard.LeaderboardEntries[LeaderboardType.BATTLE_RATING.ToString().ToLower()];
        }
        else if (_selectWidget.IsEconomyTabSelected)
        {
            board = leaderboards.Leaderboard.LeaderboardEntries[LeaderboardType.ECONOMY.ToString().ToLower()];
        }
        else if (_selectWidget.IsMilitaryTabSelected)
        {
            board = leaderboards.Leaderboard.LeaderboardEntries[LeaderboardType.MILITARY.ToString().ToLower()];
        }
        else if (_selectWidget.IsKillsTabSelected)
        {
            board = leaderboards.Leaderboard.LeaderboardEntries[LeaderboardType.KILLS.ToString().ToLower()];
        }

        return board;
    }

    /// <summary>
    /// Appends an empty row holder, then fills it through UpdateLeaderboardData at the last index.
    /// </summary>
    private void AddLeaderboardData(FixedSizeList<object[]> dataArr, RankingRow row, string userId, bool ourRow, bool selected, UIEventListener.VoidDelegate clickCallback)
    {
        object[] rowData = new object[1];
        dataArr.Add(rowData);

        LeaderboardRowData data = new LeaderboardRowData();
        rowData[0] = data;

        UpdateLeaderboardData(dataArr, dataArr.Count - 1, row, userId, ourRow, selected, clickCallback);
    }

    private void UpdateLeaderboardData(FixedSizeList<object[]> dataArr, int index, RankingRow row, string userId, bool ourRow, bool selected, UIEventListener.VoidDelegate clickCallback)
    {
        // Display fields are reset to placeholders ("?" name, level 0, no position). Rank,
        // movement, rounded score and id come from the row. The 565-wide row matches the table
        // width set in CreateTableWidgets.
        LeaderboardRowData data = (LeaderboardRowData)dataArr[index][0];

        data.rankNumber = row.Position;
        data.movement = row.Delta;
        data.userID = string.Empty;
        data.playerName = "?";
        data.level = 0;
        data.position = null;
        data.canAttack = false;
        data.score = (int)row.Score.Round();
        data.width = 565;
        data.height = 50;
        data.clickCallback = clickCallback;
        data.playersRow = ourRow;
        data.selected = ourRow;
        data.rowId = row.Id;
    }

    public override void OnLeaderboardUpdate(LeaderboardData leaderboard, int ourPosition)
    {
        LeaderboardEntry entry = GetLeaderboard(leaderboard);

        // Keeps the scroll data within MAX_ROW_COUNT. If it were 50, holding 40 rows and receiving
        // 20 would drop 10. Rows are dropped from the end when the incoming page starts above the
        // first stored row, and from the front otherwise.
        if (_rankingsData.Count + entry.Rankings.Count >= MAX_ROW_COUNT)
        {
            int rowsToRemove = (_rankingsData.Count + entry.Rankings.Count) - MAX_ROW_COUNT;
            bool needsBottomRows = entry.Rankings[0].Position < GetPositionAtIndex(_rankingsData, 0);

            for (int i = 0; i < rowsToRemove; ++i)
            {
                _rankingsData.RemoveAt(needsBottomRows ? (_rankingsData.Count - 1) : 0);
            }
        }

        // The remaining time is multiplied by 1000 before it reaches the selector's countdown.
        _selectWidget.SetTimeRemaining(entry.TimeRemaining * 1000, entry.Cooldown);

        foreach (RankingRow row in entry.Rankings)
        {
            // Positions 1 to 3 go to the top-three table with their own click handler; all other
            // positions go to the scroll table.
            FixedSizeList<object[]> rankingData = (row.Position <= 3 ? _topThreeData : _rankingsData);
            UIEventListener.VoidDelegate clickCallback = (row.Position <= 3 ? (UIEventListener.VoidDelegate)OnTopThreeRowClick : OnScrollRowClick);
            // A row with the same rank is updated in place; otherwise it is appended. SortData
            // then restores the order.
            int index = rankingData.FindIndex((object[] obj) =>
                {
                    return (row.Position == ((LeaderboardRowData)obj[0]).rankNumber);
                });

            if (index != -1)
            {
                UpdateLeaderboardData(rankingData, index, row, row.Id, (row.Position == ourPosition), (row.Position - 1 == _selectedIndex), clickCallback);
            }
            else
            {
                AddLeaderboardData(rankingData, row, row.Id, (row.Position == ourPosition), false, clickCallback);
            }
        }

        SortData();
    }

    /// <summary>
    /// Clears state through the override below, then re-enables input if nothing is still running.
    /// </summary>
    public void ResetView()
    {
        ResetLeaderboardState();
        CheckReadyForInput();
    }

    public void OnNewUserRanking(UserRanking userRanking, string playerName, int playerLevel)
    {
        // Proceeds only when BattleRating has exactly one entry. It also reads the first Military,
        // Economy and Kills entries.
        if (userRanking.BattleRating.Count != 1)
        {
            return;
        }

        _userRankingWidget.SetRankingData(playerName, playerLevel, userRanking.BattleRating[0].Position, (int)userRanking.BattleRating[0].Score.Round(), userRanking.Military[0].Position,
            userRanking.Economy[0].Position, userRanking.Kills[0].Position);
        FadePanelIn(_leftColumn.gameObject);

        _leftSideNetworkSpinner.gameObject.SetActive(false);
        // Clearing this flag lets CheckReadyForInput unlock input once the table refresh has
        // finished too.
        _refreshUserRankingsInProgress = false;
        CheckReadyForInput();
    }

    public void OnNewAllianceInfoReceived(string userId, AllianceInfo info)
    {
        _userRankingWidget.SetAllianceName(info.Name);
    }

    /// <summary>
    /// Clears both in-progress flags and both spinners, then re-enables input.
    /// </summary>
    public override void ResetLeaderboardState()
    {
        base.ResetLeaderboardState();

        _refreshUserRankingsInProgress = false;
        _tableColumnNetworkSpinner.gameObject.SetActive(false);
        _leftSideNetworkSpinner.gameObject.SetActive(false);
        _refreshTableInProgress = false;
        CheckReadyForInput();
    }

    private void CreateLeftWidgets()
    {
        // Stacks padding, the realm/global widget, more padding and the user ranking card top to
        // bottom in the left column.
        _leftColumn.ClearWidgets();

        List<GameObject> widgets = new List<GameObject>();

        AddPadding(widgets, 280, 15);

        _relamGlobalWidget = Utilities.InstantiatePrefab("LeaderboardRealmGlobalWidget").GetComponent<RealmGlobalWidget>();
        _relamGlobalWidget.GetRealmInput().onSubmit -= OnRealmInputSubmit;
        _relamGlobalWidget.GetRealmInput().onSubmit += OnRealmInputSubmit;
        widgets.Add(_relamGlobalWidget.gameObject);

        AddPadding(widgets, 280, 20);

        _userRankingWidget = Utilities.InstantiatePrefab("UserRankingWidget").GetComponent<UserRankingWidget>();
        widgets.Add(_userRankingWidget.gameObject);

        _leftColumn.AddWidgetsInOrder(widgets);
    }

    protected void CreateTableWidgets()
    {
        // Stacks padding, the category selector, the top-three table, padding and the scrolling
        // table in the right column.
        _tableColumn.ClearWidgets();

        List<GameObject> widgets = new List<GameObject>();

        AddPadding(widgets, 280, 10);

        _selectWidget = Utilities.InstantiatePrefab("LeaderboardSelectWidget").GetComponent<LeaderboardSelectWidget>();
        // When the selector's countdown runs out, the data reloads through Refresh.
        _selectWidget.onNoTimeRemaining -= OnNoTimeRemainingRefresh;
        _selectWidget.onNoTimeRemaining += OnNoTimeRemainingRefresh;
        widgets.Add(_selectWidget.gameObject);

        AddPadding(widgets, 565, 15);

        _topThreeTable = Utilities.InstantiatePrefab("LeaderboardTable", gameObject).GetComponent<LeaderboardTable>();
        _topThreeTable.Init("LeaderboardRow", 565, 160, LeaderboardTable.BackgroundType.TOP_THREE_FRAME);
        widgets.Add(_topThreeTable.gameObject);

        AddPadding(widgets, 565, 20);

        _scrollTable = Utilities.InstantiatePrefab("LeaderboardTable", gameObject).GetComponent<LeaderboardTable>();
        _scrollTable.Init("LeaderboardRow", 565, 160, LeaderboardTable.BackgroundType.NORMAL);
        widgets.Add(_scrollTable.gameObject);

        _tableColumn.AddWidgetsInOrder(widgets);
    }

    private void OnNoTimeRemainingRefresh(GameObject go)
    {
        Refresh();
    }

    protected override void CheckReadyForInput()
    {
        // Unlocks input only when neither the table flag nor the user-ranking flag is set. The
        // null checks let it run before the widgets exist.
        if (!RefreshInProgress)
        {
            if (_selectWidget != null)
            {
                _selectWidget.IgnoreInput = false;
            }

            if (_relamGlobalWidget != null)
            {
                _relamGlobalWidget.GetRealmInput().enabled = true;
            }
        }
    }

    /// <summary>
    /// After the base error reset, input is handed back to the user.
    /// </summary>
    public override void ResetViewOnError()
    {
        base.ResetViewOnError();
        CheckReadyForInput();
    }
}
