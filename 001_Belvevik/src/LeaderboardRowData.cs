/*
 * Holds the values one leaderboard row shows, with constructor defaults for any field the row
 * source leaves unset.
 */
using UnityEngine;

using Belvevik.Kotr.Model.WorldMap;

public class LeaderboardRowData {

public int rankNumber;
public int rewardBracket; //The bracket the player is in, minus 1 (for the player, use -1)
public int movement;
public string userID;
public string playerName;
public int level;
public MapPoint position;
public bool canAttack;
public int score;
public int width;
public int height;
public UIEventListener.VoidDelegate clickCallback;
public bool playersRow;
public bool selected;
public string rowId;
public string sigil;

public LeaderboardRowData() {
rewardBracket = -1;
rankNumber = 0;
movement = 0;
userID = string.Empty;
playerName = "?";
level = 0;
position = null;
canAttack = false;
score = 0;
// The default width is 560; the alliance views overwrite it with 840 or 845.
width = 560;
height = 50;
clickCallback = null;
playersRow = false;
selected = false;
rowId = string.Empty;
sigil = null;
}
}
