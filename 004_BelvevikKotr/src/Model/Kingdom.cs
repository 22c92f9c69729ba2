using System;
using System.Collections.Generic;

using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Model
{

	/// <summary>
	/// The top level model class which holds a local copy of the entire state of the kingdom.  Also holding records to moves
	/// and construction tasks that have been submitted to the server.
	/// </summary>
	public class Kingdom
	{
		/// <summary>
		/// The maximum value that is allowed to be reported as the tutorial state to the server.
		/// </summary>
		public static readonly int MAX_TUTORIAL_SERVER_STATE = int.MaxValue;

		/// <summary>
		/// The maximum value that can be reported as Tutorial stage to us by client. This must be greater than the number 
		/// of tutorials in the content pack, but ideally also matched the size the server stores for this value (a field 
		/// of Kingdom).
		/// </summary>
		public static readonly int MAX_TUTORIAL_CLIENT_STATE = 32;


		/// <summary>
		/// Builds a kingdom from already parsed values; FromJson is the usual entry point. No
		/// argument is checked, so null lists, dictionaries or times are stored as given.
		/// </summary>
		public Kingdom(string name, string userId, string gender, int populationCap, CustomDateTime lastHarvestTimeServer, MapPoint location, string raceSpecId,
			List<string> spottedBattles, int xp, int level, int levelXPStart, int levelXPEnd, int tutorialStage, Dictionary<string, UnclaimedReward> unclaimedRewards,
			Dictionary<string, Objective> objectives, int watchtowerLevel, CustomDateTime shieldExpiryServer, string sigilConfig, int numRecruiters,
			int numResearchers, int numBuilders, int buildRating, string alliance, int nameChangeCount, bool isProtected, CustomDateTime lastMoved)
		{
			Name = name;
			UserId = userId;
			Gender = gender;
			PopulationCap = populationCap;
			LastHarvestTimeServer = lastHarvestTimeServer;
			Location = location;
			_raceSpecId = raceSpecId;
			SpottedBattles = spottedBattles;
			XP = xp;
			Level = level;
			LevelXPStart = levelXPStart;
			LevelXPEnd = levelXPEnd;
			TutorialStage = tutorialStage;
			UnclaimedRewards = unclaimedRewards;
			CurrentObjectives = objectives;
			WatchtowerLevel = watchtowerLevel;
			ShieldExpiryServer = shieldExpiryServer;
			SigilConfig = sigilConfig;
			NumBuilders = numBuilders;
			NumRecruiters = numRecruiters;
			NumResearchers = numResearchers;
			BuildingRating = buildRating;
			Alliance = alliance;
			NameChangeCount = nameChangeCount;
			Protected = isProtected;
			LastMovedServer = lastMoved;
		}

		/// <summary>
		/// Only the id is kept; RaceSpec resolves it against the static model on each read, so the
		/// static model must be loaded before RaceSpec is read.
		/// </summary>
		private string _raceSpecId;

		#region Properties

		/// <summary>
		/// Kingdom Name
		/// </summary>
		public string Name { get; protected set; }
		/// <summary>
		/// User ID that owns this Kingdom
		/// </summary>
		public string UserId { get; protected set; }
		private string _gender;
		/// <summary>
		/// Gender of the kingdom, either 'female' or 'male'
		/// </summary>
		protected string Gender { set { _gender = value; } }
		/// <summary>
		/// Map location of the kingdom
		/// </summary>
		public MapPoint Location { get; protected set; }
		/// <summary>
		/// Total number of people who can be contained in this kingdom.
		/// </summary>
		public int PopulationCap { get; protected set; }
		/// <summary>
		/// Race specification of the kingdom.  Determines the base statistics for many kingdom features.
		/// </summary>
		public RaceSpec RaceSpec { get {
			// A kingdom whose race has not been chosen yet keeps a null id, and that case returns
			// null instead of throwing.
			if (_raceSpecId != null)
			{
				// The dictionary indexer throws KeyNotFoundException if the id is missing from the
				// loaded race specs.
				return KotrContext.Instance.Model.StaticModel.RaceSpecs[_raceSpecId];
			}
			return null;
		} }
		/// <summary>
		/// Set of battles that can be displayed to show status of the attack progressions.
		/// </summary>
		private List<string> _spottedBattles;
		protected List<string> SpottedBattles { set { _spottedBattles = value; } }
		/// <summary>
		/// Time that the kingdom last harvested for resources our over all bonus
		/// </summary>
		private CustomDateTime _lastHarvestTime;
		protected CustomDateTime LastHarvestTimeServer { set { _lastHarvestTime = value; } }
		/// <summary>
		/// Total XP that the kingdom has.  Can be gained afte rbattles or other accomplishments
		/// </summary>
		public int XP { get; protected set; }
		/// <summary>
		/// The kingdoms display level
		/// </summary>
		public int Level { get; protected set; }
		/// <summary>
		/// Amount of XP the kingdom can have when it is at it's starting level
		/// </summary>
		public int LevelXPStart { get; protected set; }
		/// <summary>
		/// Amount of XP the kingdom needs to have to move to the next level
		/// </summary>
		public int LevelXPEnd { get; protected set; }
		/// <summary>
		/// Stage that the kingdom owner has the the tutorial.
		/// </summary>
		public int TutorialStage { get; protected set; }
		/// <summary>
		/// Dictionary of un claimed rewards keyed by type of reward.
		/// </summary>
		public Dictionary<string, UnclaimedReward> UnclaimedRewards { get; protected set; }
		/// <summary>
		/// Current objectives active for the player.
		/// </summary>
		public Dictionary<string, Objective> CurrentObjectives { get; protected set; }
		/// <summary>
		/// Level of the watchtower
		/// </summary>
		public int WatchtowerLevel { get; protected set; }
		/// <summary>
		/// Returns the server expiration time of the kingdoms shield: the amount of time that they
		/// can't be attacked for.
		/// </summary>
		public CustomDateTime ShieldExpiryServer { get; protected set; }
		/// <summary>
		/// Returns the local expiration time of the kingdoms shield (the amount of time a kingdom canâ€™t be attacked for).
		/// </summary>
		public CustomDateTime ShieldExpiryLocal { get { return ServerSync.ServerToLocal(ShieldExpiryServer); } }
		/// <summary>
		/// Time in milliseconds left on the shield 0 if the kingdom shield has expired.
		/// </summary>
		public long ShieldTimeLeft { get {
			// Compares local times: ShieldExpiryLocal is converted from server time, and "now"
			// comes from the client's UTC clock.
			long now = KotrContext.Instance.DateTimeFactory.UtcNow.Ticks;
			// An expired shield gives a negative span, so it is clamped to zero. For example, an
			// expiry 90 seconds ago gives 0, and one 90 seconds ahead gives 90000.
			return Math.Max(0, CustomTimeSpan.FromTicks(ShieldExpiryLocal.Ticks - now).TotalMilliseconds);
		} }

		/// <summary>
		/// Returns true if the kingdom has a shield that has not expired yet.
		/// </summary>
		public bool Shielded { get { return (ShieldExpiryServer != null ? ShieldExpiryServer > KotrContext.Instance.ServerSync.ServerTime : false); } }
		/// <summary>
		/// String encoding for the kingdoms sigil.  This is to be parsed by a specialized class which will know how to construct the 
		/// graphical representation of the sigil.
		/// </summary>
		public string SigilConfig { get; protected set; }
		/// <summary>
		/// Total number of builders that this kingdom has.
		/// </summary>
		public int NumBuilders { get; protected set; }
		/// <summary>
		/// Total number of recruiters that this kingdom has.
		/// </summary>
		public int NumRecruiters { get;protected set; }
		/// <summary>
		/// Total number of researchers that this kingdom has.
		/// </summary>
		public int NumResearchers { get; protected set; }
		/// <summary>
		/// The raw rating of this kingdom based on levels of it's buildings.  More useful for ranking purposes.
		/// </summary>
		public int BuildingRating { get; protected set; }
		/// <summary>
		/// Associated alliance.
		/// </summary>
		public string Alliance { get; set; }
		/// <summary>
		/// The number of times this kingdom has been renamed.  Renames cost progressively more beyond the first one.
		/// </summary>
		public int NameChangeCount { get;protected set; }
		/// <summary>
		/// Flag determining if this kingdom is newbie protected?
		/// </summary>
		public bool Protected { get; protected set; }
		/// <summary>
		/// Returns the server time that the kingdom last moved at.
		/// </summary>
		public CustomDateTime LastMovedServer { get; protected set;  }
		/// <summary>
		/// Returns the local time that the kingdom last moved at.
		/// </summary>
		public CustomDateTime LastMovedLocal { get { return ServerSync.ServerToLocal(LastMovedServer); } }
		/// <summary>
		/// Returns how much time is left before you can next move your kingdom.
		/// This is in milliseconds.
		/// </summary>
		public long LastMovedCooldownRemaining { get {
				// The config holds the cooldown in minutes, so it is multiplied by 60 to get
				// seconds. For example, 30 minutes gives 1800 seconds added to the last move time.
				long end = (LastMovedLocal + CustomTimeSpan.FromSeconds(KotrContext.Instance.Model.StaticModel.Config.MoveCooldownMinutes * 60)).Ticks;
				long now = KotrContext.Instance.DateTimeFactory.UtcNow.Ticks; 
				// Clamped like ShieldTimeLeft, so a cooldown that has passed reads as 0 and not as
				// a negative value.
				return Math.Max(0, CustomTimeSpan.FromTicks(end - now).TotalMilliseconds);
			} }
		#endregion

		#region Parsing

		/// <summary>
		/// Optional fields fall back to defaults: gender "", location null, population cap 0, race
		/// null, sigil "", and name change count 0. Required fields such as xp and level are read
		/// with no fallback.
		/// </summary>
		public static Kingdom FromJson(JsonNode json)
		{
			string name = json.GetField("name").str;
			// The user id comes from the record's "_id" field, not from a separate user field.
			string userId = json["_id"].str;
			// Gender, location and race are read inside try/catch because GetField throws
			// FieldNotFoundException when the key is absent. Those cases are logged and parsing
			// goes on.
			string gender = "";
			try
			{
				gender = json.GetField("gender_id").str;
			}
			catch (FieldNotFoundException)
			{
				Logger.LogModel(LogLevel.DEBUG, "No gender set for kingdom.");
			}
			MapPoint location = null;
			try
			{
				location = MapPoint.FromJson(json.GetField("location"));
			}
			catch (FieldNotFoundException)
			{
				Logger.LogModel(LogLevel.DEBUG, "Kingdom location not set.");
			}

			int popCap = 0;
			if (json.HasField("population_cap"))
			{
				popCap = (int)json.GetField("population_cap").n;
			}

			CustomDateTime lastHarvestTime = null;
			if (json.HasField("last_harvest_time"))
			{
				lastHarvestTime = KotrContext.Instance.DateTimeFactory.Parse(json["last_harvest_time"].str);
			}

			string raceSpecId = null;
			try
			{
				raceSpecId = json["race_spec"].str;
			}
			catch (FieldNotFoundException)
			{
				Logger.LogModel(LogLevel.DEBUG, "Race not yet set.");
			}
			List<string> spottedBattles = new List<string>();
			if (json.HasField("spotted_battles"))
			{
				foreach (JsonNode node in json.GetField("spotted_battles").list)
				{
					// Null entries in spotted_battles are skipped, so the list holds only real
					// battle ids.
					if (node.type != JsonNode.Type.NULL)
					{
						spottedBattles.Add(node.str);
					}
				}
			}
			int xp = json["xp"].i;
			int level = json["level"].i;
			int startXP = json["level_start_xp"].i;
			int endXP = json["level_end_xp"].i;
			int tutorialStage = json["tutorial_stage"].i;

			Dictionary<string, UnclaimedReward> unclaimedRewards = new Dictionary<string, UnclaimedReward>();
			// unclaimed_rewards is indexed with no presence check, so it must be present. An empty
			// object gives an empty dictionary.
			foreach (string rewardType in json["unclaimed_rewards"].keys)
			{
				unclaimedRewards[rewardType] = UnclaimedReward.FromJson(json["unclaimed_rewards"][rewardType]);
			}

			Dictionary<string, Objective> objectives = new Dictionary<string, Objective>();
			// current_objectives may be null or a non-object. Only an object is walked, through
			// its nested "objectives" map; any other value leaves the dictionary empty.
			if (json["current_objectives"].type == JsonNode.Type.OBJECT)
			{
				foreach (string obdId in json["current_objectives"]["objectives"].keys)
				{
					objectives[obdId] = Objective.FromJson(json["current_objectives"]["objectives"][obdId]);
				}
			}
			int watchtowerLevel = json["watchtower_level"].i;
			// shield_expiry and last_moved are parsed as required server time strings. They are
			// stored as server times and converted to local time only when read.
			CustomDateTime shieldExpiry = KotrContext.Instance.DateTimeFactory.Parse(json.GetField("shield_expiry").str);
			string sigilConfig = "";
			if (json.HasField("sigil"))
			{
				sigilConfig = json.GetField("sigil").str;
			}
			int numRecruiters = json["num_recruiters"].i;
			int numResearchers = json["num_researchers"].i;
			int numBuilders = json["num_builders"].i;
			int buildRating = json["build_rating"].i;

			CustomDateTime lastMoved = KotrContext.Instance.DateTimeFactory.Parse(json.GetField("last_moved").str);

			// A JSON null alliance becomes a C# null instead of the node's string value. GetField
			// still requires the key to exist.
			string alliance = json.GetField("alliance").type != JsonNode.Type.NULL ? json.GetField("alliance").str : null;

			// Older records may not have name_change_cnt, so 0 is used when it is absent.
			int nameChangeCount = json.HasField("name_change_cnt") ? json["name_change_cnt"].i : 0;

			Kingdom kingdom = new Kingdom(name, userId, gender, popCap, lastHarvestTime, location, raceSpecId,
				spottedBattles, xp, level, startXP, endXP, tutorialStage, unclaimedRewards, objectives, watchtowerLevel, shieldExpiry, sigilConfig,
				numRecruiters, numResearchers, numBuilders, buildRating, alliance, nameChangeCount, json["protected"].b,
				lastMoved);
			return kingdom;
		}
		#endregion
	}
}
