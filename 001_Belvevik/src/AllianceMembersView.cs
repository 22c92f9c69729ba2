/*
 * Shows one alliance's members as a scrolling ranking table built on RankingView. Awoken lays out
 * a column holding a header and a scroll table, and InitWidgetMediator creates the mediator that
 * fetches rows. Refresh forwards to that mediator only while no refresh is already running, and
 * GetMoreLeaderboardData does the same for its mediator request. OnBattleRankingsReceived appends
 * incoming rows to _rankingsData. Later alliance info updates the header name, the cached member
 * list and each row's index within that list, and the affected table element is then redrawn.
 */
using UnityEngine;
using Belvevik.Kotr.Api;
using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class AllianceMembersView : RankingView {

[SerializeField]
private GameObject _membersHolder;
private AllianceMembersHeader _membersHeader;
private AllianceMembersViewMediator _allianceMembersViewMediator;
private string _allianceToViewId;
/// <summary>
/// Holds a copy of the member ids from the last non-null AllianceInfo and stays null until
/// LatestAllianceInfoUpdate runs.
/// </summary>
private List<string> _allianceMembers;
public List<string> AllianceMembers {
get { return _allianceMembers; }
protected set { _allianceMembers = value; }
}

public string AllianceToViewId {
get { return _allianceToViewId; }
set { _allianceToViewId = value; }
}

protected override void Awoken() {
base.Awoken();
// Sets 1 as the base view's scroll-up limit before the widgets are built.
DontScrollUpPastPosition = 1;
CreateMembersWidgets();
}

/// <summary>
/// The base call always runs, but the mediator request is made only outside a refresh, so a page
/// request made during a refresh never reaches the mediator.
/// </summary>
protected override void GetMoreLeaderboardData(int position, int count) {
base.GetMoreLeaderboardData(position, count);
if (!RefreshInProgress) {
_allianceMembersViewMediator.GetMoreLeaderboardData(position, count);
}
}

/// <summary>
/// Creates the mediator only once; a second call while _mediator is set keeps the existing one. A
/// typed reference is kept alongside the base _mediator field.
/// </summary>
public override void InitWidgetMediator() {
if (_mediator == null) {
_allianceMembersViewMediator = new AllianceMembersViewMediator(this);
_mediator = _allianceMembersViewMediator;
}
}

/// <summary>
/// The typed reference is cleared after RemoveMediator, so Refresh skips the mediator call from
/// then on.
/// </summary>
public override void DestroyWidgetMediator() {
RemoveMediator();
_allianceMembersViewMediator = null;
}

/// <summary>
/// The null check covers a refresh that comes before InitWidgetMediator or after
/// DestroyWidgetMediator.
/// </summary>
protected override void Refresh() {
if (!RefreshInProgress) {
base.Refresh();
if (_allianceMembersViewMediator != null) {
_allianceMembersViewMediator.RefreshData();
}
}
}

/// <summary>
/// A null info leaves both the header and the member list unchanged. The ids are copied into a new
/// list, so later changes to info.Members do not reach AllianceMembers.
/// </summary>
public void LatestAllianceInfoUpdate(string allianceId, AllianceInfo info) {
if(info == null){
return;
}
_membersHeader.AllianceName = info.Name;
_allianceMembers = new List<string>(info.Members); 
}

/// <summary>
/// Finds the row by user id in _rankingsData and ignores unknown ids and null info; UpdateElement
/// then redraws only that row.
/// </summary>
public void UpdateAllianceInfoForRow(string userId, AllianceInfo info) {
if(info == null){
return;
}
int index = GetIndexForRow(_rankingsData, userId);
if (index == -1) {
return;
}
AllianceMembersRowData data = (AllianceMembersRowData)_rankingsData[index][0];
UpdateLeaderboardMemberData(data, userId, info);
_scrollTable.Table.UpdateElement(_rankingsData[index], index);
}

/// <summary>
/// Stores the user's position in the member list; for example, a user who is the third id gets 2.
/// The value is -1 when the user is absent or the list is null.
/// </summary>
private void UpdateLeaderboardMemberData(AllianceMembersRowData data, string userId, AllianceInfo info)
{
if(info.Members != null){
data.allianceMembersIndex = info.Members.IndexOf(userId);
}else{
data.allianceMembersIndex = -1;
}
}

public override void OnLeaderboardUpdate(LeaderboardData leaderboard, int ourPosition) {
//No need
}

/// <summary>
/// Appends the rows in the order received and marks the row whose position equals ourPosition as
/// both ours and selected. Rows are never matched against existing ones, so each call grows
/// _rankingsData.
/// </summary>
public void OnBattleRankingsReceived(List<RankingRow> battleRankingRows, int ourPosition){
foreach (RankingRow row in battleRankingRows) {
int roleIndex = -1;
AddAllianceLeaderboardMemberData(_rankingsData, row, row.Id, row.Position == ourPosition, row.Position == ourPosition, OnScrollRowClick, roleIndex);
}
ResetLeaderboardState();
CheckReadyForInput();
}

/// <summary>
/// Each table entry is a one-element object array holding the row data. The entry is added first so
/// that its index, Count - 1, can be passed to the updater.
/// </summary>
private void AddAllianceLeaderboardMemberData(FixedSizeList<object[]> dataArr, RankingRow row, string userId, bool ourRow, bool selected, UIEventListener.VoidDelegate clickCallback, int roleIndex) {
object[] objArr = new object[1];
AllianceMembersRowData memberRow = new AllianceMembersRowData();
memberRow.allianceMembersIndex = -1;
objArr[0] = memberRow;
dataArr.Add(objArr);
UpdateLeaderboardAllianceMemberData(dataArr, (dataArr.Count - 1), row, userId, ourRow, selected, clickCallback, roleIndex);
}

private void UpdateLeaderboardAllianceMemberData(FixedSizeList<object[]> dataArr, int index, RankingRow row, string userId, bool ourRow, bool selected, UIEventListener.VoidDelegate clickCallback, int roleIndex) {
AllianceMembersRowData data = (AllianceMembersRowData)dataArr[index][0];
// The rank comes from the row's slot in the list, not from row.Position: the fourth row appended
// gets rankNumber 4.
data.rankNumber = index + 1;
data.movement = row.Delta;

// Identity fields go back to their defaults; only rank, movement, score, selection and ids are
// taken from the ranking row.
data.userID = "";
data.playerName = "?";
data.level = 0;
data.position = null;
data.canAttack = false;
data.score = (int)Utilities.Round(row.Score);
data.width = 840;
data.height = 50;
data.clickCallback = clickCallback;
data.playersRow = ourRow;
data.selected = ourRow;
data.rowId = row.Id;
// Overwrites the -1 set at creation with the caller's roleIndex.
data.allianceMembersIndex = roleIndex;
}

/// <summary>
/// Builds the layout from top to bottom: 25px padding, the header, 17px padding, then a 340px-high
/// table of AllianceMembersRow rows. AddWidgetsInOrder stacks the widgets in list order.
/// _membersHeader must exist before LatestAllianceInfoUpdate writes its name.
/// </summary>
private void CreateMembersWidgets() {
// The column is parented under _membersHolder, reset to its local origin and repositions without
// animation.
_tableColumn = (Utilities.InstantiatePrefab("DigitWidgetColumn", _membersHolder)).GetComponent<DigitWidgetContainer>();
_tableColumn.transform.localPosition = Vector3.zero;
_tableColumn.name = "ALLColumn";
_tableColumn.AnimateReposition = false;
_tableColumn.ClearWidgets();

AddAlphaPanel(TableGroup);

List<GameObject> widgetList = new List<GameObject>();

AddPadding(widgetList, 845, 25);

// Header
_membersHeader = (Utilities.InstantiatePrefab("AllianceMemberHeader")).GetComponent<AllianceMembersHeader>();
widgetList.Add(_membersHeader.gameObject);

AddPadding(widgetList, 845, 17);

// Main table
_scrollTable = (Utilities.InstantiatePrefab("LeaderboardTable", gameObject)).GetComponent<LeaderboardTable>();
_scrollTable.Init("AllianceMembersRow", 845, 340, LeaderboardTable.BackgroundType.NORMAL);
widgetList.Add(_scrollTable.gameObject);

_tableColumn.AddWidgetsInOrder(widgetList);
}

protected override void CheckReadyForInput() {
if (!RefreshInProgress) {
}
}
}
