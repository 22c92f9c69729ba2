/*
 * Models a conquerable map tile built from server JSON. FromJson works out the occupancy state by
 * comparing the occupier's user id with the current kingdom's user id, and parses the occupation
 * time when one is present. That time is kept in server time. OccupyTimeLocal converts it on each
 * read, and OccupyDuration measures that converted time against the local clock.
 */
using System;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model.ResourceTiles;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Model.ShrineTiles
{
	public class ConquerableTile : Tile
	{

		public ConquerableTile(string id, MapPoint position)
			:base(id, position.X, position.Y)
		{
		}
		
		public ConquerableTypes Type { get; set; }
		public string CID { get; set;}
		public CustomDateTime OccupyTimeServer { get; set;}
		public CustomDateTime OccupyTimeLocal
		{
			get
			{
				return Service.ServerSync.ServerToLocal(OccupyTimeServer);
			}
		}

		public long OccupyDuration
		{
			// Gives the milliseconds since occupation, never below zero. A tile occupied at local
			// 10:00:00 and read at 10:00:05 gives 5000, while a converted time still ahead of now
			// gives 0 rather than a negative value.
			get{
				if(OccupyTimeServer == null)
				{
					return 0;
				}
				var elapsed = KotrContext.Instance.DateTimeFactory.UtcNow - OccupyTimeLocal;
				return Math.Max(0, (long)elapsed.TotalMilliseconds);
			}
  		}


		
		public TileOccupier UserInfo { get; set; }

		public ConquerableTileState State { get; set; }

		/// <summary>
		/// Equality is based only on map point and conquerable type; occupier, state and timing are
		/// ignored.
		/// </summary>
		public override bool Equals (object rhs)
		{
			if (rhs == null) {
				return false;
			}

			if (rhs is ConquerableTile) {
				return Equals ((ConquerableTile)rhs);
			}
			return false;
		}

		/// <summary>
		/// Two tiles are equal when they share a map point and a conquerable type, even if their
		/// occupiers differ.
		/// </summary>
		public bool Equals (ConquerableTile rhs)
		{
			if (rhs == null) {
				return false;
			}

			return Point.Equals (rhs.Point) && Type == rhs.Type;
		} 


		public static ConquerableTile FromJson(int x, int y, JsonNode json)
		{
			
			var occupier = TileOccupier.FromJson(json);
	
			ConquerableTileState state;
			// A null or empty occupier id means nobody holds the tile; otherwise the id is matched
			// against the kingdom's user id to choose between mine and another player's.
			if (string.IsNullOrEmpty(occupier.UserId)) {
				
				state = ConquerableTileState.UNOCCUPIED;
			
			} else if (occupier.UserId.Equals(KotrContext.Instance.Model.Kingdom.UserId)) {

				state = ConquerableTileState.OCCUPIEDBYME;

			} else {
				
				state = ConquerableTileState.OCCUPIEDOTHER;
			
			}

			var point = new MapPoint (x, y);
			
			CustomDateTime occupyTime = null;
			// occupy_time is optional; without it OccupyTimeServer stays null, which
			// OccupyDuration reports as zero.
			if(json["occupy_time"].str != null)
			{
				occupyTime = KotrContext.Instance.DateTimeFactory.Parse(json["occupy_time"].str);
			}
			
			// Every tile built here gets the id "S", and the integer ctype is cast straight to
			// ConquerableTypes.
			return new ConquerableTile("S", point){
				CID = json["cid"].str,
				Type = (ConquerableTypes)(int)json["ctype"].i,
				UserInfo = occupier,
				State = state,
				OccupyTimeServer = occupyTime

			};
				
		}
	}
}
