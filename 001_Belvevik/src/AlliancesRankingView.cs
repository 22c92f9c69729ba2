/*
 * Shows the alliance leaderboard as a top-three table above a scrolling table. OnLeaderboardUpdate
 * reads rows from the battle-rating entry and takes each alliance's shrine score from the shrines
 * entry. Positions 1 to 3 go into _topThreeData and the rest into _rankingsData, where a row with
 * the same rank is updated and otherwise a new one is appended. Rows start with placeholder names,
 * which UpdateAllianceInfoForRow later fills from AllianceInfo before redrawing that row. The
 * mediator does the fetching, and the members button reaches the owner through
 * onViewMembersPressed.
 */
using UnityEngine;
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class AlliancesRankingView : RankingView {

[SerializeField]
private GameObject _allAlliancesHolder;
private GameObject _allAlliancesHeader;

private AlliancesRankingViewMediator _alliancesRankingViewMediator;

/// <summary>
/// Set by the owning screen; while it is null, member button clicks do nothing.
/// </summary>
public LeaderboardsScreen.OnViewMembersPressedDelegate onViewMembersPressed = null;

protected override void Awoken() {
base.Awoken();
CreateAllAlianceWidgets();
AddScrollListeners();
}

/// <summary>
/// Both the base step and the mediator request are skipped while a refresh is running.
/// </summary>
protected override void GetMoreLeaderboardData(int position, int count) {
if (!RefreshInProgress) {
base.GetMoreLeaderboardData(position, count);
_alliancesRankingViewMediator.GetMoreLeaderboardData(position, count);
}
}

public override void InitWidgetMediator() {
if (_mediator == null) {
_alliancesRankingViewMediator = new AlliancesRankingViewMediator(this);
_mediator = _alliancesRankingViewMediator;
}
}

public override void DestroyWidgetMediator() {
RemoveMediator();
_alliancesRankingViewMediator = null;
}

protected override void Refresh() {
if (!RefreshInProgress) {
base.Refresh();
if (_alliancesRankingViewMediator != null) {
_alliancesRankingViewMediator.RefreshData();
}
}
}


private void ViewAllianceMembersClicked(string allianceId) {
if (onViewMembersPressed != null) {
onViewMembersPressed(allianceId);
}
}

/// <summary>
/// Refreshes only while the view's GameObject is active and a mediator exists.
/// </summary>
private void ChangeAllianceViewMode()
{
if(gameObject.activeSelf && _alliancesRankingViewMediator != null) {
Refresh();
}
}

/// <summary>
/// The top-three list is searched first and the scroll list only as a fallback, so an id found in
/// both updates only the top-three row; an id found in neither is ignored.
/// </summary>
public void UpdateAllianceInfoForRow(string userId, AllianceInfo info, int realmsHeld) {
int index = GetIndexForRow(_topThreeData, userId);
if (index == -1) {
index = GetIndexForRow(_rankingsData, userId);
if (index == -1) {
return;
}
AllianceRowData data = (AllianceRowData)_rankingsData[index][0];
UpdateLeaderboardAllianceData(data, userId, info, realmsHeld);
_scrollTable.Table.UpdateElement(_rankingsData[index], index);
} else {
AllianceRowData data = (AllianceRowData)_topThreeData[index][0];
UpdateLeaderboardAllianceData(data, userId, info, realmsHeld);
_topThreeTable.Table.UpdateElement(_topThreeData[index], index);
}
}

private void UpdateLeaderboardAllianceData(AllianceRowData data, string userId, AllianceInfo info, int realmsHeld) {
// userID becomes the first member id when there is at least one member; otherwise it keeps its
// earlier value.
if(info.Members != null && info.Members.Count > 0){
data.userID = info.Members[0];
}
// Default info leaves the flag false, which keeps the row's members button inert.
data.gotAllianceInfo = !info.IsDefault;
data.sigil = info.Sigil;
data.playerName = info.Name;
data.currentSize = info.Members != null ? info.Members.Count : 0;
data.maxSize = info.MaxMembers;
// Replaces the shrine score taken from the shrines leaderboard with the number of entries in
// info.Shrines.
data.shinesHeld = info.Shrines.Count;
data.viewMembersCallback = ViewAllianceMembersClicked;
data.realmsHeld = realmsHeld;
data.heldTime = "?";
}

public override void OnLeaderboardUpdate(LeaderboardData leaderboard, int ourPosition) {
// Entry keys are the lowercased enum names; for example, BATTLE_RATING becomes "battle_rating".
string battleKey = LeaderboardType.BATTLE_RATING.ToString().ToLower();
string shrinesKey = LeaderboardType.SHRINES_CAPTURED.ToString().ToLower();

LeaderboardEntry battle = null;
LeaderboardEntry shrines = null;
if(leaderboard.Leaderboard.LeaderboardEntries.ContainsKey(battleKey)){
battle = leaderboard.Leaderboard.LeaderboardEntries[battleKey];
}
if(leaderboard.Leaderboard.LeaderboardEntries.ContainsKey(shrinesKey)){
shrines = leaderboard.Leaderboard.LeaderboardEntries[shrinesKey];
}

// The battle entry is preferred, and the shrines entry stands in only for the trimming check
// below, because rows are added only from the battle entry.
LeaderboardEntry leader = battle != null ? battle : shrines;
// Removes one row from the end of _rankingsData for each returned ranking. For example, with rows
// loaded from position 11 and five rankings returned starting at 6, the last five rows are dropped
// before the merge.
if(leader != null && leader.Rankings.Count > 0 && leader.Rankings[0].Position < GetFirstLoadedPosition()){
//We got stuff we didn't ask for
for(int i = 0; i < leader.Rankings.Count; i++){
_rankingsData.RemoveAt(_rankingsData.Count - 1);
}
}

if(battle != null) {
foreach (RankingRow battleRow in battle.Rankings) {
int shinesScore = 0;
// Alliances that are missing from the shrines entry score 0.
if(shrines != null && shrines.RankingDict.ContainsKey(battleRow.Id)){
shinesScore = (int)Utilities.Round(shrines.RankingDict[battleRow.Id].Score);
}
// Positions 1 to 3 go to the top-three table with its own click handler, and later positions go to
// the scroll table.
FixedSizeList<object[]> dataArr = (battleRow.Position <= 3) ? _topThreeData : _rankingsData;
UIEventListener.VoidDelegate clickCallBack = (battleRow.Position <= 3) ? (UIEventListener.VoidDelegate)OnTopThreeRowClick : OnScrollRowClick;
// Existing rows are matched by rank, not by id, so a different alliance now holding a known rank
// overwrites that row in place.
int index = dataArr.FindIndex(obj => battleRow.Position == ((AllianceRowData)obj[0]).rankNumber);
if (index != -1){
UpdateAllianceLeaderboardData(dataArr, index, battleRow, battleRow.Id, battleRow.Position == ourPosition, battleRow.Position == ourPosition, clickCallBack, shinesScore);
}
else {
AddAllianceLeaderboardData(dataArr, battleRow, battleRow.Id, battleRow.Position == ourPosition, battleRow.Position == ourPosition, clickCallBack, shinesScore);
}
}
}
// Runs once after every row has been merged and before the base state is reset.
SortData();
ResetLeaderboardState();
CheckReadyForInput();
}

private void AddAllianceLeaderboardData(FixedSizeList<object[]> dataArr, RankingRow row, string userId, bool ourRow, bool selected, UIEventListener.VoidDelegate clickCallback, int shrinesScore) {
object[] objArr = new object[1];
AllianceRowData battleRow = new AllianceRowData();
objArr[0] = battleRow;
dataArr.Add(objArr);
UpdateAllianceLeaderboardData(dataArr, (dataArr.Count - 1), row, userId, ourRow, selected, clickCallback, shrinesScore);
}

private void UpdateAllianceLeaderboardData(FixedSizeList<object[]> dataArr, int index, RankingRow row, string userId, bool ourRow, bool selected, UIEventListener.VoidDelegate clickCallback, int shrinesScore) {
AllianceRowData data = (AllianceRowData)dataArr[index][0];
// Here the rank is the server position; the members view uses the list slot instead.
data.rankNumber = row.Position;
data.movement = row.Delta;

//These values will be filled in later when we get the full leaderboard
data.userID = "";
data.playerName = "?";
data.level = 0;
data.position = null;
data.canAttack = false;
data.score = (int)Utilities.Round(row.Score);
data.width = 845;
data.height = 50;
data.clickCallback = clickCallback;
data.playersRow = ourRow;
data.selected = ourRow;
data.rowId = row.Id;
data.shinesHeld = shrinesScore;
// Cleared on every ranking update, so the members button stays inert until
// UpdateAllianceInfoForRow supplies info again.
data.gotAllianceInfo = false;
}



/// <summary>
/// Stacks 25px padding, the header, 12px padding, a 150-high top-three table with the framed
/// background, 15px padding and a 175-high scroll table; both tables use AllianceRow rows.
/// </summary>
protected void CreateAllAlianceWidgets() {
_tableColumn = (Utilities.InstantiatePrefab("DigitWidgetColumn", _allAlliancesHolder)).GetComponent<DigitWidgetContainer>();
_tableColumn.transform.localPosition = Vector3.zero;
_tableColumn.name = "ALLColumn";
_tableColumn.AnimateReposition = false;
_tableColumn.ClearWidgets();

AddAlphaPanel(TableGroup);

List<GameObject> widgetList = new List<GameObject>();

AddPadding(widgetList, 845, 25);

// Header
_allAlliancesHeader = (GameObject)Utilities.InstantiatePrefab("AllAlliancesHeader");
widgetList.Add(_allAlliancesHeader);

AddPadding(widgetList, 845, 12);

// Top 3 Table
_topThreeTable = (Utilities.InstantiatePrefab("LeaderboardTable", gameObject)).GetComponent<LeaderboardTable>();
_topThreeTable.Init("AllianceRow", 845, 150, LeaderboardTable.BackgroundType.TOP_THREE_FRAME);
widgetList.Add(_topThreeTable.gameObject);

AddPadding(widgetList, 845, 15);

// Main table
_scrollTable = (Utilities.InstantiatePrefab("LeaderboardTable", gameObject)).GetComponent<LeaderboardTable>();
_scrollTable.Init("AllianceRow", 845, 175, LeaderboardTable.BackgroundType.NORMAL);
widgetList.Add(_scrollTable.gameObject);

_tableColumn.AddWidgetsInOrder(widgetList);
}

protected override void CheckReadyForInput() {
if (!RefreshInProgress) {
}
}
}
