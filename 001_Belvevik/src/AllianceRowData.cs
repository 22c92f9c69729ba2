/*
 * Holds the alliance fields that a row shows on top of the shared leaderboard fields, plus the
 * callback that opens an alliance's member list.
 */
using UnityEngine;
using Belvevik.Kotr.Model.WorldMap;

public class AllianceRowData : LeaderboardRowData {

public LeaderboardsScreen.OnViewMembersPressedDelegate viewMembersCallback;
public int currentSize;
public int maxSize;
public int realmsHeld;
public string heldTime;
public int shinesHeld;
public bool gotAllianceInfo;

public AllianceRowData() {
viewMembersCallback = null;
currentSize = 0;
maxSize = 0;
realmsHeld = 0;
heldTime = string.Empty;
shinesHeld = 0;
gotAllianceInfo = false;
}
}
