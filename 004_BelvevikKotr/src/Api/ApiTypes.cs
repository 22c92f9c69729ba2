/*
 * Defines the callback delegates, enums and small stat structs used in the Api service signatures.
 * Most delegates carry one model payload. The account and leaderboard handlers add a bool error
 * flag, and the receipt callback reports validity, duplication, a message and an int code.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Api
{
	public delegate void AccountsResponseHandler(Belvevik.Kotr.Model.Platform.UserAccount userAccount, bool hasErrors);

	public delegate void DefensesUpdated();

	/// <summary>
	/// IInfoService&lt;I&gt;.Request takes this delegate with the same I, so the service a callback
	/// is given to fixes the info type it receives.
	/// </summary>
	public delegate void InfoRecievedCallback<I>(string userId, I info);

	public delegate void LeaderboardsResponseHandler(LeaderboardData leaderboard, bool error);

	public delegate void OnCommanderUpdate(Belvevik.Kotr.Model.CommanderData commander);

	public delegate void OnNewBattleReportAdded(Belvevik.Kotr.Model.BattleReport report);

	public delegate void OnReceiptSent(bool valid, bool duplicate, string message, int code);

	public delegate void OnScoutReportReceived(Belvevik.Kotr.Model.Scouting.ScoutReportData report);

	public delegate void OnScoutReportsUpdated(List<Belvevik.Kotr.Model.Scouting.ScoutReportData> report);

	public delegate void OnStoreItemsChanged(Belvevik.Kotr.Model.Platform.PremiumItems items);

	public enum AchievementEnvironment
	{
		Dev,
		Live
	}

	public enum AchievementPlatform
	{
		Android,
		Ios
	}

	public enum LeaderboardFilterType
	{
		REALM,
		INSTANCE,
		ALLIANCE
	}

	public enum LeaderboardRequestType
	{
		PLAYER,
		ALLIANCE
	}

	/// <summary>
	/// Members take the implicit values 0 to 4 in declaration order, so reordering them changes any
	/// stored or sent int.
	/// </summary>
	public enum LeaderboardType
	{
		BATTLE_RATING,
		MILITARY,
		ECONOMY,
		KILLS,
		SHRINES_CAPTURED
	}

	public struct DistrictDefenseStats
	{
		public int hp;
		public int attack;
	}

	public struct MaxStatValues
	{
		public int Defense;
		public int Discipline;
		public float MoveRatePerSecond;
		public int Stealth;
		public int LethalDamage;
		public int NonLethalDamage;
		public int Panic;
		public int Disruption;
	}
}
