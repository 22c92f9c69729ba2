/*
 * Models a resource tile on the world map: its level, type, remaining Count, occupier and
 * production start. The constructor reads the level's hourly rate from the static
 * ResourceTilesSpec and derives State by comparing the occupier's user id with the current user.
 * ResourcesCollected estimates how much has been gathered since production started.
 */
using System;

using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Model.WorldMap;

namespace Belvevik.Kotr.Model.ResourceTiles
{
	public class ResourceTile : Tile
	{
		/// <summary>
		/// Throws KeyNotFoundException if the static spec has no entry keyed by level.ToString(),
		/// such as "3".
		/// </summary>
		public ResourceTile(string id, int level, ResourceTypes rtype, int count, TileOccupier userInfo, MapPoint position, CustomDateTime productionStartTimeServer, string currentUser, int collectableAmount) : base(id, position.X, position.Y)
		{
			this.Level = level;
			this.Type = rtype;
			this.Count = count;
			this.UserInfo = userInfo;
			this.FillRatePerHour = KotrContext.Instance.Model.StaticModel.ResourceTilesSpec.Levels[level.ToString()].PerHourRate;
			this.Id = id;
			this.Position = position;
			this.ProductionStartTimeServer = productionStartTimeServer;

			// A null or empty occupier id means nobody holds the tile; otherwise the id decides
			// between the current user and someone else.
			if (string.IsNullOrEmpty(UserInfo.UserId))
			{
				State = ResourceTileState.UNOCCUPIED;
			}
			else
			{
				if (UserInfo.UserId.Equals(currentUser))
					State = ResourceTileState.OCCUPIEDBYME;
				else
					State = ResourceTileState.OCCUPIEDOTHER;
			}

			this.CollectableAmount = collectableAmount;
		}

		public int Level { get; private set; }

		public ResourceTypes Type { get; private set; }

		public int Count { get; private set; }

		public int CollectableAmount { get; private set; }

		public int FillRatePerHour { get; private set; }

		public TileOccupier UserInfo { get; private set; }

		public string Id { get; private set; }

		public MapPoint Position { get; private set; }

		public CustomDateTime ProductionStartTimeServer { get; set; }

		public CustomDateTime ProductionStartTimeLocal
		{
			get { return ServerSync.ServerToLocal(ProductionStartTimeServer); }
		}

		public ResourceTileState State { get; private set; }

		public override bool IsResource()
		{
			return true;
		}

		/// <summary>
		/// Two tiles are equal when position, type and level match; Count, occupier and timing are
		/// ignored.
		/// </summary>
		public override bool Equals(object rhs)
		{
			if (null == rhs)
				return false;
			if (rhs is ResourceTile)
				return Equals((ResourceTile)rhs);
			return false;
		}

		public bool Equals(ResourceTile rhs)
		{
			if (null == rhs)
				return false;
			return this.Position.Equals(rhs.Position) && this.Type == rhs.Type && this.Level == rhs.Level;
		}

		/// <summary>
		/// Multiplies the hours since the local production start by the level's hourly rate,
		/// truncates the result, then caps it by Count and CollectableAmount. At 120 per hour after
		/// 1.5 hours that is 180, and with CollectableAmount 150 and Count 500 the result is 150.
		/// Returns 0 when production has not started.
		/// </summary>
		public int ResourcesCollected
		{
			get
			{
				if (null == ProductionStartTimeServer)
				    return 0;

			    CustomDateTime currentTime = KotrContext.Instance.DateTimeFactory.UtcNow;

				CustomTimeSpan timeSpan = currentTime - ProductionStartTimeLocal;
				float hoursElapsed = (float)TimeSpan.FromMilliseconds(timeSpan.TotalMilliseconds).TotalHours;

				int producedAmount = (int)(KotrContext.Instance.Model.StaticModel.ResourceTilesSpec.Levels[Level.ToString()].PerHourRate * hoursElapsed);
				return Math.Min(Count, Math.Min(producedAmount, CollectableAmount));
			}
		}

		public static ResourceTile FromJson(JsonNode json, string id, string currentUserId)
		{
			int level = json["level"].i;
			ResourceTypes rtype = (ResourceTypes)json["rtype"].i;
			int count = json["count"].i;

			// The id has the form "x:y", so "12:34" gives position (12, 34); a non-numeric part
			// makes int.Parse throw.
			string[] parts = id.Split(new char[ ] { ':' });
			int x = int.Parse(parts[0]);
			int y = int.Parse(parts[1]);

			MapPoint position = new MapPoint(x, y);

			CustomDateTime productionStartTimeServer = null;
			// A missing or JSON-null start time leaves the start null, which ResourcesCollected
			// reads as nothing produced.
			if (json.HasField("production_start_time") && json["production_start_time"].type != JsonNode.Type.NULL)
			{
				productionStartTimeServer = KotrContext.Instance.DateTimeFactory.Parse(json["production_start_time"].str);
			}

			TileOccupier tileOccupier = TileOccupier.FromJson(json);

			ResourceTile resourceTile = new ResourceTile(id, level, rtype, count, tileOccupier, position, productionStartTimeServer, KotrContext.Instance.Model.Kingdom.UserId, json["collectable_amount"].i);

			return resourceTile;
		}
	}
}
