using System;
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Lumberjack;
using Belvevik.Shared.UI;
using Belvevik.Shared.UI.API;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.Client;
using UnityEngine;
using KOTREventsLeaderboards = Belvevik.Kotr.Events.Leaderboards;
using Utilities = Belvevik.Shared.Utility.Utilities;

/// <summary>
/// Represents a table of kingdom levels with scrolling behavior
/// </summary>
public abstract class RankingView : MediatedUi, IMediatedWidget
{
  [BitMaskAttribute(typeof(LeaderboardsScreen.CurrentViewMode))]
  [SerializeField]
  protected LeaderboardsScreen.CurrentViewMode myViewMode = LeaderboardsScreen.CurrentViewMode.INVALID;
  [SerializeField]
  protected UISprite _tableColumnNetworkSpinner = null;

  /// <summary>
  /// Caps the scroll table's backing list; the top three list holds at most 3 rows.
  /// </summary>
  protected static readonly int MAX_ROW_COUNT = 500;
  /// <summary>
  /// Seconds before a pending request is treated as failed and the view is reset with an error
  /// alert.
  /// </summary>
  protected static readonly float NETWORK_TIMEOUT = 20f; // seconds

  protected DigitWidgetContainer _tableColumn = null;
  protected LeaderboardTable _topThreeTable = null;
  protected LeaderboardTable _scrollTable = null;

  protected int _selectedIndex = -1;
  protected string _selectedRowId = string.Empty;
  protected FixedSizeList<object[]> _topThreeData = new FixedSizeList<object[]>(3);
  protected FixedSizeList<object[]> _rankingsData = new FixedSizeList<object[]>(MAX_ROW_COUNT);

  protected bool _refreshTableInProgress = false;

  protected int _currentPosition = 0; // need to save the current position when a refresh is occuring (like if the realm is changed)
  protected int _dataSize = 50;
  private int _lastViewedPosition = -1;
  /// <summary>
  /// Set for one second after each page request so repeated scroll events do not fire overlapping
  /// requests.
  /// </summary>
  private bool _blockLoadDataOnScroll;

  /// <summary>
  /// The game object that activates the colored sprite
  /// </summary>
  public virtual GameObject TableGroup
  {
    get
    {
      if (this._tableColumn != null)
      {
        return this._tableColumn.gameObject;
      }

      return null;
    }
  }

  /// <summary>
  /// Reads the view mode from the screen
  /// </summary>
  public LeaderboardsScreen.CurrentViewMode ViewMode { get; set; }

  /// <summary>
  /// Returns true if a refresh is in progress, false otherwise
  /// </summary>
  public virtual bool RefreshInProgress
  {
    get
    {
      return this._refreshTableInProgress;
    }
  }

  /// <summary>
  /// The user's position
  /// </summary>
  public int CurrentPosition
  {
    get
    {
      return this._currentPosition;
    }

    protected set
    {
      this._currentPosition = value;
    }
  }

  /// <summary>
  /// The number of positions per page that are loaded when scrolling
  /// </summary>
  public int DataSize
  {
    get
    {
      return this._dataSize;
    }

    protected set
    {
      this._dataSize = value;
    }
  }

  /// <summary>
  /// The minimum position to scroll up to. Set at 4 so that the top 3 to be viewed
  /// </summary>
  protected int DontScrollUpPastPosition { get; set; }

  /// <summary>
  /// Sets up the callbacks
  /// </summary>
  protected override void Awoken()
  {
    base.Awoken();

    // This must be here so that the screen does not require this script (which is bad when loaded in TribeScreen)
    // NOTE this removing the listener first is an unnecessary precaution, but does no harm
    KOTREventsLeaderboards.OnViewModeChangedDelegate -= this.OnViewModeChangeHandler;
    // Removing before adding keeps the handler from being registered twice if Awoken runs again.
    KOTREventsLeaderboards.OnViewModeChangedDelegate += this.OnViewModeChangeHandler;

    // Scrolling up stops loading once the first loaded rank is 4 or less, because ranks 1 to 3 are
    // in the top three table.
    this.DontScrollUpPastPosition = 4;
  }

  /// <summary>
	/// Checks if ready for input and if so, calls SetScreenScene
  /// </summary>
  protected abstract void CheckReadyForInput();

  /// <summary>
  /// Called when new leaderboard data has been received
  /// </summary>
  /// <param name="leaderboard">The received leaderboard data</param>
  /// <param name="ourPosition">The user's position</param>
  public abstract void OnLeaderboardUpdate(LeaderboardData leaderboard, int ourPosition);

  /// <summary>
  /// Creates the mediator for this widget
  /// </summary>
  public abstract void InitWidgetMediator();

  /// <summary>
  /// Destroys the mediator for this widget
  /// </summary>
  public abstract void DestroyWidgetMediator();

  /// <summary>
  /// Adds the scroll listeners for the table
  /// </summary>
  protected void AddScrollListeners()
  {
    // First remove any listeners added in tutorial
    this.RemoveScrollListeners();
    // Existing handlers are removed first so each scroll event reaches this view only once.
    this._scrollTable.Table.onBeginScroll += this.OnBeginScroll;
    this._scrollTable.Table.onEndScroll += this.OnEndScroll;
  }

  /// <summary>
  /// Removes the scroll listeners on the table
  /// </summary>
  protected void RemoveScrollListeners()
  {
    this._scrollTable.Table.onBeginScroll -= this.OnBeginScroll;
    this._scrollTable.Table.onEndScroll -= this.OnEndScroll;
  }

  /// <summary>
  /// Unhook from the screen delegates
  /// </summary>
  protected override void OnDestroy()
  {
    base.OnDestroy();
    KOTREventsLeaderboards.OnViewModeChangedDelegate -= this.OnViewModeChangeHandler;
  }

  /// <summary>
  /// Adds an alpha panel to the game object if it does not already have one
  /// </summary>
  /// <param name="go">The game object to add an alpha panel to if needed</param>
  protected void AddAlphaPanel(GameObject go)
  {
    if (go.GetComponent<UIPanel>() == null)
    {
      UIPanel alphaPanel = go.AddComponent<UIPanel>();
      alphaPanel.cascadeAlpha = true;
      alphaPanel.alpha = 0f;
    }
  }

  /// <summary>
  /// Fades the table in
  /// </summary>
  /// <param name="go">The gameobject to fade</param>
  protected void FadePanelIn(GameObject go)
  {
    this.AddAlphaPanel(go);
    go.SetActive(true);
    // Clearing onFinished stops a fade-out still pending from deactivating the object once it is
    // faded in.
    TweenAlpha tween = TweenAlpha.Begin(go, 0.25f, 1f);
    tween.onFinished = null;
  }

  /// <summary>
  /// Fades the table out
  /// </summary>
  /// <param name="go">The game object to fade out</param>
  protected void FadePanelOut(GameObject go)
  {
    this.AddAlphaPanel(go);
    TweenAlpha tween = TweenAlpha.Begin(go, 0.25f, 0f);
    // The object is deactivated only when the fade finishes.
    tween.onFinished = this.OnFadePanelOutComplete;
  }

  /// <summary>
  /// Callback for when the fade panel is faded out
  /// </summary>
  protected void OnFadePanelOutComplete(UITweener tween)
  {
    tween.gameObject.SetActive(false);
  }

	/// <summary>
	/// Called when the leaderboard view mode changes.
	/// </summary>
	/// <param name="viewMode"> View mode to change to </param>
  public virtual void OnViewModeChangeHandler(LeaderboardsScreen.CurrentViewMode viewMode)
  {
    this.ViewMode = viewMode;

    if (this._mediator == null)
    {
      this.InitWidgetMediator();
    }

    // myViewMode is a bitmask; this view reacts only when the new mode shares a bit with it.
    bool viewModeIsCurrentView = (this.ViewMode & this.myViewMode) > 0;
    if (viewModeIsCurrentView)
    {
      UIPanel panel = this.TableGroup.GetComponent<UIPanel>();
      if (panel != null)
      {
        // Alpha starts at zero so the refreshed table fades in from hidden.
        panel.alpha = 0f;
      }

      (this._mediator as RankingViewMediator).RegisterEvents();
      this.Refresh();
    }
    else
    {
      (this._mediator as RankingViewMediator).RemoveEvents();
    }
  }

  /// <summary>
  /// Called when the table is scrolled up
  /// </summary>
  /// <param name="go">The user was scrolling a row (we are using parent table)</param>
  protected void OnBeginScroll(GameObject go)
  {
    // No paging while a request is pending or within the one second block.
    if (this.RefreshInProgress || this._blockLoadDataOnScroll)
    {
      return;
    }

    int firstPos = this.GetFirstLoadedPosition();
    if (firstPos <= this.DontScrollUpPastPosition)
    {
      return;
    }

    this._lastViewedPosition = firstPos;
    // Requests the page before the first loaded rank. For example, first rank 120 with page size
    // 50 asks for 50 rows from 70; first rank 30 asks for 30 rows from 0.
    if (firstPos - this.DataSize > 0)
    {
      this.GetMoreLeaderboardData(firstPos - this.DataSize, this.DataSize);
    }
    else
    {
      this.GetMoreLeaderboardData(0, firstPos);
    }
  }

  /// <summary>
  /// Callback for when pressing up is lifted from the table. Only one of begin or end scroll should be called
  /// </summary>
  /// <param name="go">The user was scrolling a row (we are using parent table)</param>
  protected void OnEndScroll(GameObject go)
  {
    if (this.RefreshInProgress || this._blockLoadDataOnScroll)
    {
      return;
    }

    // With loaded rows, the next page starts at the last loaded rank; with none it starts from 0.
    if (this._rankingsData != null && this._rankingsData.Count > 0)
    {
      int lastPos = this.GetLastLoadedPosition();
      this._lastViewedPosition = lastPos;
      this.GetMoreLeaderboardData(lastPos, this.DataSize);
    }
    else if (this._rankingsData.Count == 0)
    {
      // If there is not any data we should retrieve it from the first
      this.GetMoreLeaderboardData(0, this.DataSize);
    }
  }

  /// <summary>
  /// Gets the first loaded position in the bottom table
  /// </summary>
  /// <returns>The first position in the scroll table, or 0 if table is empty</returns>
  public int GetFirstLoadedPosition()
  {
    return this.GetPositionAtIndex(this._rankingsData, 0);
  }

  /// <summary>
  /// Gets the last loaded position in the bottom table
  /// </summary>
  /// <returns>The last position in the table, or 0 if table is empty</returns>
  public int GetLastLoadedPosition()
  {
    return this.GetPositionAtIndex(this._rankingsData, this._rankingsData.Count - 1);
  }

  /// <summary>
  /// Gets the position at the given index in the passed in data
  /// </summary>
  /// <param name="data">The data to get the value from</param>
  /// <param name="index">The index in the data</param>
  /// <returns>The position at the index, or 0 if not existing or not having data</returns>
  protected int GetPositionAtIndex(FixedSizeList<object[]> data, int index)
  {
    if (data != null && index >= 0 && data.Count> index)
    {
      // Each row's first element must be a LeaderboardRowData; any other type throws here.
      return ((LeaderboardRowData)((data[index])[0])).rankNumber;
    }

    return 0;
  }

  /// <summary>
  /// Gets additional leaderboard data.
  /// </summary>
  /// <param name="position">
  /// Position to fetch relative to.
  /// </param>
  /// <param name="count">
  /// The # of rows a scroll should fetch.
  /// </param>
  protected virtual void GetMoreLeaderboardData(int position, int count)
  {
    // The refresh flag, spinner and disabled dragging stay on until ResetLeaderboardState runs
    // after the response or the timeout.
    this._refreshTableInProgress = true;
    this._tableColumnNetworkSpinner.gameObject.SetActive(true);
    this._scrollTable.Table.DragContentSetActive(false); // prevent scrolling while refreshing

    // Reset our network timeout
    try
    {
      // Any timeout already scheduled is cancelled so that only the newest request's timeout
      // fires.
      if (this.IsInvoking("OnNetworkTimeout"))
      {
        this.CancelInvoke("OnNetworkTimeout");
      }
    }
    catch (Exception e)
    {
      Logger.LogUi(LogLevel.DEBUG, string.Format("Exception occurred from CancelInvoke OnNetworkTimeout (msg: {0})", e.Message));
    }

    // Invoke looks the method up by name, so renaming OnNetworkTimeout or UnblockScroll silently
    // stops these calls.
    this.Invoke("OnNetworkTimeout", NETWORK_TIMEOUT);

    this._blockLoadDataOnScroll = true;
    this.Invoke("UnblockScroll", 1f);
  }

  protected void UnblockScroll()
  {
    this._blockLoadDataOnScroll = false;
  }

  /// <summary>
  /// Updates the data entry to include data from the kingdom info. This is used (instead of the data retrieved from web) because of some special logic in KingdomInfo
  /// </summary>
  /// <param name="userId">The userId to update</param>
  /// <param name="info">The kingdom info data retrieved from the pond</param>
  public virtual void UpdateKingdomInfoForRow(string userId, KingdomInfo info)
  {
    // The top three rows are searched first; only when the row is missing there is the scroll list
    // searched.
    int index = this.GetIndexForRow(this._topThreeData, userId);

    // Look in the scroll table if the row isn't in the top three
    if (index == -1)
    {
      index = this.GetIndexForRow(this._rankingsData, userId);

      // Row can't be found, can't update
      if (index == -1)
      {
        return;
      }

      LeaderboardRowData data = (LeaderboardRowData)((object[])this._rankingsData[index])[0];
      this.UpdateLeaderboardDataWithKingdomInfo(data, userId, info);
      this._scrollTable.Table.UpdateElement(this._rankingsData[index], index);
    }
    else
    {
      LeaderboardRowData data = (LeaderboardRowData)((object[])this._topThreeData[index])[0];
      this.UpdateLeaderboardDataWithKingdomInfo(data, userId, info);

      if( this._topThreeTable != null)
      {
        this._topThreeTable.Table.UpdateElement(this._topThreeData[index], index);
      }
    }		
  }

  protected virtual void UpdateLeaderboardDataWithKingdomInfo(LeaderboardRowData data, string userId, KingdomInfo info)
  {
    // Without a mediator the row is left unchanged, since attackability cannot be worked out.
    if (this._mediator != null)
    {
      data.userID = userId;
      data.playerName = info.Name;
      data.level = info.Level;

      // A default kingdom info clears the position instead of showing it.
      if (info.IsDefault)
      {
        data.position = null;
      }
      else
      {
        data.position = info.Position;
      }

      data.canAttack = (this._mediator as RankingViewMediator).CanAttackLevel(info.Level);
    }
  }

  /// <summary>
  /// Searches the list to find the row
  /// </summary>
  /// <param name="data">The list to search</param>
  /// <param name="rowId">The rowId to search for</param>
  /// <returns>The index of the row, -1 if it cannot be found</returns>
  protected int GetIndexForRow(List<object[]> data, string rowId)
  {
    if (data == null)
    {
      return -1;
    }

    int index = -1;
    int i = 0;
    foreach (object[] item in data)
    {
      // Matches by rowId; the first match wins and a null rowId in the list throws.
      if (((LeaderboardRowData)item[0]).rowId.Equals(rowId))
      {
        index = i;
        break;
      }

      i++;
    }

    return index;
  }

  protected void OnTopThreeRowClick(GameObject go)
  {
    this.OnRowClickHandler(go, this._topThreeData, this._topThreeTable);
  }

  protected void OnScrollRowClick(GameObject go)
  {
    this.OnRowClickHandler(go, this._rankingsData, this._scrollTable);
  }

  /// <summary>
  /// Unhighlights the old row
  /// </summary>
  protected void UnselectOldIndex()
  {
    // The selection is cleared before the old rows are redrawn, so both lists are unmarked at the
    // same old index.
    int oldIndex = this._selectedIndex;

    this._selectedRowId = string.Empty;
    this._selectedIndex = -1; 

    if (oldIndex != -1)
    {
      // The same index is cleared in both lists because the stored index does not record which
      // table it came from.
      if (oldIndex <= this._topThreeData.Count - 1)
      {
        ((LeaderboardRowData)this._topThreeData[oldIndex][0]).selected = false;
        this._topThreeTable.Table.UpdateElement(this._topThreeData[oldIndex], oldIndex);
      }

      if (oldIndex <= this._rankingsData.Count - 1)
      {
        ((LeaderboardRowData)this._rankingsData[oldIndex][0]).selected = false;
        this._scrollTable.Table.UpdateElement(this._rankingsData[oldIndex], oldIndex);
      }
    }
  }

  private void OnRowClickHandler(GameObject go, FixedSizeList<object[]> data, LeaderboardTable table)
  {
    string rowId = go.GetComponent<LeaderboardRow>().RowId;

    // Only allow for different selection
    if (!string.IsNullOrEmpty(this._selectedRowId) && this._selectedRowId.Equals(rowId))
    {
      return;
    }

    // Remove the highlight on the old index
    this.UnselectOldIndex();

    this._selectedRowId = rowId;
    // The index is the row's position in its own table and is used to index the data list passed
    // in.
    this._selectedIndex = (go.GetComponent(typeof(IDigitScrollWidget)) as IDigitScrollWidget).Index;
    ((LeaderboardRowData)data[this._selectedIndex][0]).selected = true;
    table.Table.UpdateElement(data[this._selectedIndex], this._selectedIndex);
  }

	/// <summary>
	/// Sorts data needed.
	/// </summary>
	/// <remarks>
	/// Used in all rankingViews because data isn't valid in some circumstances.
	/// </remarks>
  protected void SortData()
  {
    // Sort all the data
    this._topThreeData.Sort(
      delegate(object[] x, object[] y)
      {
        int xPos = ((LeaderboardRowData)x[0]).rankNumber;
        int yPos = ((LeaderboardRowData)y[0]).rankNumber;
        return xPos.CompareTo(yPos);
      });

    this._rankingsData.Sort(
      delegate(object[] x, object[] y)
      {
        int xPos = ((LeaderboardRowData)x[0]).rankNumber;
        int yPos = ((LeaderboardRowData)y[0]).rankNumber;
        return xPos.CompareTo(yPos);
      });
  }

  /// <summary>
  /// Adds a padding widget to the given table widget list
  /// </summary>
  /// <param name="widgets">The list to add the padding widget to</param>
  /// <returns>
  /// Returns the padding widget's game object if desired (width/height is 0)
  /// </returns>
  protected GameObject AddPadding(List<GameObject> widgets, int width, int height)
  {
    PaddingWidget padding = Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
    padding.PaddingWidthHeight = new Vector2(width, height);
    widgets.Add(padding.gameObject);
    return padding.gameObject;
  }

  /// <summary>
  /// Resets the leaderboard state
  /// </summary>
  public virtual void ResetLeaderboardState()
  {
    if (this._scrollTable != null)
    {
      this._scrollTable.Table.DragContentSetActive(true);
      // Rebinding the lists redraws both tables from the current data, including after it was
      // cleared on error.
      this._scrollTable.Table.SetDataList(this._rankingsData);
      this._lastViewedPosition = -1;
    }

    this._tableColumnNetworkSpinner.gameObject.SetActive(false);
    this._refreshTableInProgress = false;

    if (this._topThreeTable != null)
    {
      this._topThreeTable.Table.SetDataList(this._topThreeData);
    }

    if (this.TableGroup != null)
    {
      this.FadePanelIn(this.TableGroup);
    }

    // Cancel our network timeout if its running
    try
    {
      if (this.IsInvoking("OnNetworkTimeout"))
      {
        this.CancelInvoke("OnNetworkTimeout");
      }
    }
    catch (Exception e)
    {
      Logger.LogUi(LogLevel.DEBUG, string.Format("Exception occurred from CancelInvoke OnNetworkTimeout (msg: {0})", e.Message));
    }
  }

  /// <summary>
  /// Refreshes the scroll tables' data. This is only called when loading <br/>
  /// data for the first time instead of updating cells of data.
  /// </summary>
  protected virtual void Refresh()
  {
    // The lists are emptied and rebound before fetching, so stale rows are not shown during the
    // fade out.
    this._rankingsData.Clear();
    this._topThreeData.Clear();
    this._lastViewedPosition = -1;
    this._scrollTable.Table.SetDataList(this._rankingsData);

    if (this._topThreeTable != null)
    {
      this._topThreeTable.Table.SetDataList(this._topThreeData);
    }

    this._refreshTableInProgress = true;
    this._tableColumnNetworkSpinner.gameObject.SetActive(true);

    this.FadePanelOut(this.TableGroup);

    // Reset our network timeout
    try
    {
      if (this.IsInvoking("OnNetworkTimeout"))
      {
        this.CancelInvoke("OnNetworkTimeout");
      }
    }
    catch (Exception e)
    {
      Logger.LogUi(LogLevel.DEBUG, string.Format("Exception occurred from CancelInvoke OnNetworkTimeout (msg: {0})", e.Message));
    }

    // The refresh only arms the timeout; any later response must call ResetLeaderboardState to
    // cancel it.
    this.Invoke("OnNetworkTimeout", NETWORK_TIMEOUT);
  }

  protected void OnNetworkTimeout()
  {
    this.ResetViewOnError();
  }

  public virtual void ResetViewOnError()
  {
    // Data is cleared before the reset so the tables come back empty, and the alert follows.
    this._topThreeData.Clear();
    this._rankingsData.Clear();
    this.ResetLeaderboardState();

    // Alert the player
    Utilities.ShowAlert(Alert.AlertType.confirmOnly, "error_message_title".Localize(), "error_message_leaderboards_1".Localize());
  }
}
