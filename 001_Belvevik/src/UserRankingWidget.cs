/*
 * Fills a player summary panel with the player's name and localized number labels: level, overall
 * ranking and four category rankings. The alliance name is set through a separate call.
 */
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Lumberjack;
using Belvevik.Shared;

public class UserRankingWidget : MonoBehaviour {

	[SerializeField]
	private SigilSpriteController _sigil;
	[SerializeField]
	private GameObject _holder;
	[SerializeField]
	private UILabel _playerName;
	[SerializeField]
	private UILabel _playerLevel;
	[SerializeField]
	private UILabel _allianceName;
	[SerializeField]
	private UILabel _ranking;
	[SerializeField]
	private UILabel _battleRanking;
	[SerializeField]
	private UILabel _militaryRanking;
	[SerializeField]
	private UILabel _economyRanking;
	[SerializeField]
	private UILabel _killsRanking;
   
    /// <summary>
    /// Every integer goes through L10NUtils.LocalizeNumber, while the player name is shown exactly
    /// as given.
    /// </summary>
    public void SetRankingData(string playerName, int playerLevel, int ranking, int battleRanking, int militaryRanking, int economyRanking, int killsRanking) {
        _playerLevel.text = L10NUtils.LocalizeNumber(playerLevel);
        _playerName.text = playerName;
        _ranking.text = L10NUtils.LocalizeNumber(ranking);
        _battleRanking.text = L10NUtils.LocalizeNumber(battleRanking);
        _militaryRanking.text = L10NUtils.LocalizeNumber(militaryRanking); 
        _economyRanking.text = L10NUtils.LocalizeNumber(economyRanking);
        _killsRanking.text = L10NUtils.LocalizeNumber(killsRanking);
    }

    /// <summary>
    /// Independent of SetRankingData, so either call can come first.
    /// </summary>
    public void SetAllianceName(string name){
        _allianceName.text = name;
    }

}
