using System.Collections.Generic;

using Belvevik.Kotr.Context;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model.WorldMap;

namespace Belvevik.Kotr.Model.KingdomInfo
{
    /// <summary>
    /// Class used to wrap information about a kingdom.  Typically as a result of the world map request.
    /// </summary>
	public class KingdomInfo : IInfo
	{
		//By default most of the properties in KingdomInfo will be null or empty. To avoid NulPointers, cache this static _default instance
		//and return it when requested.
		private static readonly KingdomInfo _defaultKingdomInfo =
			new KingdomInfo
			{
				Position = new MapPoint(0, 0),
				Name = "?",
				BuildingRating = 0,
				Sigil = string.Empty,
				ShieldExpiryServer = KotrContext.Instance.ServerSync.ServerTime,
				Level = 0,
				Shrines = new List<string>(),
				RealmTowers = new List<MapPoint>(),
				Alliance = null,
				fetchTime = KotrContext.Instance.DateTimeFactory.UtcNow,
				_default = true
			};
		
		/// <summary>
		/// Set whenever an instance is built or reset. IsFresh measures a 60 second lifetime from
		/// this value.
		/// </summary>
		private CustomDateTime fetchTime;

		//True only in the case when the _defaultKingdomInfo is returned in FromJson(null input)
		private bool _default = false;

        /// <summary>
        /// Empty constructor.
		/// Use static method FromJson to construct a KingdomInfo instnace
        /// </summary>
        public KingdomInfo() { }

		#region Properties

		/// <summary>
		/// Returns the location of the kingdom
		/// </summary>
		public MapPoint Position { get; protected set; }

		/// <summary>
		/// Returns the name of the Kingdom.
		/// </summary>
		public string Name { get; protected set; }

		/// <summary>
		/// Get the overall rating of the kingdom based on the levels of the buildings it contains.
		/// This controls rank.
		/// </summary>
		public int BuildingRating { get; protected set; }

		/// <summary>
		/// Get the server expiration time of the kingdoms shield: the amount of time that it can't be attacked for.
		/// </summary>
		public CustomDateTime ShieldExpiryServer { get; protected set; }

		/// <summary>
		/// Returns the local expiration time of the kingdoms shield (the amount of time a kingdom canâ€™t be attacked for) 
		/// </summary>
		public CustomDateTime ShieldExpiryLocal { get { return Service.ServerSync.ServerToLocal(ShieldExpiryServer); } }

		/// <summary>
		/// Returns the sigil configuration.  This should be passed to the Sigil factory to finish constructing the game equivelant
		/// objects.
		/// </summary>
		public string Sigil { get; protected set; }

		/// <summary>
		/// Returns the Level that the kingdom is currently at.
		/// </summary>
		public int Level { get; protected set; }

		/// <summary>
		/// Returns the name of the alliance this kingdom is a member of.
		/// CAUTION: Be careful with this method. It does not, currently, do anything to ensure the kingdom is a member
		/// of a alliance that is spotted.  That's the server's job to ensure all alliances are spotted in the kingdom info that is incoming.
		/// </summary>
		public string Alliance { get; protected set; }

		/// <summary>
		/// Returns a list of the shrines that exist in this kingdom.
		/// </summary>
		public List<string> Shrines { get; protected set; }

		/// <summary>
		/// Kept only through the protected setter. FromJson fills it from the "x:y" strings in
		/// realm_towers.
		/// </summary>
		private List<MapPoint> _realmTowers;
		protected List<MapPoint> RealmTowers { set { _realmTowers = value; } }

		/// <summary>
		/// Returns true if the Kingdom is under newbie protection
		/// </summary>
		public bool Protected { get; protected set; }

		/// <summary>
		/// Returns true if the Kingdom is under shield protection, or it is newbie protected
		/// </summary>
		public bool Shielded { get { return ShieldExpiryLocal > KotrContext.Instance.DateTimeFactory.UtcNow || Protected; } }

		/// <summary>
		/// Returns true if this instance was instanciated as a default instance.
		/// </summary>
		public bool IsDefault { get { return _default; } }
		#endregion

		/// <summary>
		/// Returns true for 60 seconds after fetchTime. For example, data fetched at 12:00:00 is
		/// fresh until just before 12:01:00.
		/// </summary>
		public bool IsFresh()
		{
			return fetchTime + CustomTimeSpan.FromSeconds(60) > KotrContext.Instance.DateTimeFactory.UtcNow;
		}

		/// <summary>
		/// Changes only the local copy. It does not touch fetchTime, so freshness is not renewed.
		/// </summary>
		public void SetClientSideAlliance(string allianceId) { Alliance = allianceId; }
		/// <summary>
		/// DO NOT USE THIS METHOD.  FOR INTERNAL USE ONLY
		/// Methddo used by the Info service to setup a kingdom info in a way that is suitable for client side loading
		/// without HTTP
		/// </summary>
		/// <param name="position"></param>
		/// <param name="kingdomName"></param>
		/// <param name="buildRating"></param>
		/// <param name="sigil"></param>
		/// <param name="shieldExpiryServer"></param>
		/// <param name="level"></param>
		/// <param name="alliance"></param>
		/// <param name="isProtected"></param>
		public void ExplicitSetAll(MapPoint position, string kingdomName, int buildRating, string sigil, CustomDateTime shieldExpiryServer, 
			int level, string alliance, bool isProtected)
		{
			// Sets every field except Shrines and realm towers. It resets fetchTime and clears the
			// default flag, so the instance counts as freshly loaded.
			Position = position;
			Name = kingdomName;
			BuildingRating = buildRating;
			Sigil = sigil;
			ShieldExpiryServer = shieldExpiryServer;
			Level = level;
			Alliance = alliance;
			fetchTime = KotrContext.Instance.DateTimeFactory.UtcNow;
			Protected = isProtected;
			_default = false;
		}

		/// <summary>
		/// Method used to construct a KingdomInfo from json.
		/// If passed a null json node is will return an unmodifiable static instance of KingdomInfo.
		/// </summary>
		/// <param name="json"></param>
		/// <returns></returns>
		public static KingdomInfo FromJson(JsonNode json)
		{
			// A JSON null returns the one shared default instance. Callers must not change it
			// through ExplicitSetAll or SetClientSideAlliance, because every null lookup sees the
			// same object.
			if (json.type == JsonNode.Type.NULL)
			{
				//Return the static _default instance
				return _defaultKingdomInfo;
			}

			MapPoint position = null;
			// With no position the field stays null. Shielded and other readers do not depend on
			// it, but callers that read Position do.
			if (json.HasFieldValue("position"))
			{
				int x = json["position"]["x"].i;
				int y = json["position"]["y"].i;
				position = new MapPoint(x, y);
			}
			List<string> shrines = new List<string>();
			// The shrines and realm_towers lists must be present. Non-string entries are skipped.
			foreach (JsonNode node in json.GetField("shrines").list)
			{
				if (node.type == JsonNode.Type.STRING)
				{
					shrines.Add(node.str);
				}
			}

			List<MapPoint> realmTowerPoints = new List<MapPoint>();
			foreach (JsonNode node in json.GetField("realm_towers").list)
			{
				if (node.type == JsonNode.Type.STRING)
				{
					// Each tower is written as "x:y", for example "12:-4" gives MapPoint(12, -4).
					// A badly formed string makes int.Parse throw, or the index throw.
					string[] ptStr = node.str.Split(':');
					realmTowerPoints.Add(new MapPoint(int.Parse(ptStr[0]), int.Parse(ptStr[1])));
				}
			}

			KingdomInfo info = new KingdomInfo();
			info.Position = position;
			// GetNullableField allows the kingdom name to be missing or null.
			info.Name = json.GetNullableField("kingdom_name").str;
			info.BuildingRating = json["build_rating"].i;
			info.Sigil = json.HasFieldValue("sigil") ? json["sigil"].str : null;
			info.ShieldExpiryServer = KotrContext.Instance.DateTimeFactory.Parse(json["shield_expiry"].str);
			info.Level = json["level"].i;
			info.Shrines = shrines;
			info.RealmTowers = realmTowerPoints;
			info.Alliance = json.HasFieldValue("alliance") ? json["alliance"].str : null;
			info.fetchTime = KotrContext.Instance.DateTimeFactory.UtcNow;
			// A missing protected flag is treated as not protected.
			info.Protected = json.HasFieldValue("protected") ? json["protected"].b : false;
			info._default = false;
			return info;
		}

	}
}
