/*
 * Snapshot of a resource tile's type, level, remaining count and collectable cap, parsed from JSON
 * with a fetch time that IsFresh checks against a 60-second window. ResourcesCollected estimates
 * how much has been gathered since production started. It uses the per-hour rate for the tile's
 * level from the static spec and caps the result by both the tile's count and its collectable
 * limit.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Utility;
using System;
namespace Belvevik.Kotr.Model.Info
{
	public class ResourceTileInfo : IInfo
	{
		public ResourceTileInfo(){}

		private Utility.CustomDateTime fetchTime;

		public ResourceTileTypes Type{ get; protected set; }
		public int Level{ get; private set; }
		public int Count{ get; private set; }
		public int MaxCollectable{ get; private set; }
		private int FillRatePerHour{ set; get; }
		public Utility.CustomDateTime ProductionStartTimeServer{ get; set; }
		public Utility.CustomDateTime ProductionStartTimeLocal{ get{ return Service.ServerSync.ServerToLocal(ProductionStartTimeServer); } }

		/// <summary>
		/// Example: a rate of 120 per hour and 30 elapsed minutes gives 60; with Count 50 and
		/// MaxCollectable 100, the result is min(50, min(60, 100)) = 50.
		/// </summary>
		public int ResourcesCollected {
			get{
				if(ProductionStartTimeServer == null)
					return 0;
				CustomDateTime now=KotrContext.Instance.DateTimeFactory.UtcNow;
				// When the local start time is null, now is used, so the elapsed span is about
				// zero and the result is 0.
				CustomDateTime then=ProductionStartTimeLocal == null ? KotrContext.Instance.DateTimeFactory.UtcNow : ProductionStartTimeLocal;
				CustomTimeSpan timeSpan=now-then;
				float hoursCollected = (float)TimeSpan.FromMilliseconds (timeSpan.TotalMilliseconds).TotalHours;
				// The level is looked up by its string form, so level 3 uses the key "3".
				int amountCollected = (int)(KotrContext.Instance.Model.StaticModel.ResourceTilesSpec.Levels[Level.ToString()].PerHourRate * hoursCollected);
				return Math.Min(Count,Math.Min(amountCollected,MaxCollectable));
			}
		}

		public bool IsFresh(){
			return (this.fetchTime+CustomTimeSpan.FromSeconds(60)) > KotrContext.Instance.DateTimeFactory.UtcNow;
		}

		public static ResourceTileInfo FromJson(JsonNode json)
		{
			if(json.type == JsonNode.Type.NULL)
				throw new Exception ("ResourceTileInfo.FromJson recieved null json object");
			int level = (int)json ["level"].i;
			ResourceTileTypes type = (ResourceTileTypes)((int)json ["rtype"].i);
			int count = (int)json ["count"].i;
			int max_collectable = (int)json ["collectable_amount"].i;
			CustomDateTime startTime=null;
			// A missing, null, non-string or empty production_start_time leaves startTime null, as
			// does a parse failure, which is the only case that gets logged. ResourcesCollected
			// then reports 0 instead of the parse failing.
			try{
				if(json.HasField("production_start_time") && json["production_start_time"].type!=JsonNode.Type.NULL && json["production_start_time"].type==JsonNode.Type.STRING){
					string sst=json["production_start_time"].str;
					if(!String.IsNullOrEmpty(sst)){
						startTime=KotrContext.Instance.DateTimeFactory.Parse(sst);
					}
				}
			}catch(Exception e){
				Lumberjack.Logger.LogModel(Lumberjack.LogLevel.ERROR,"Failed to parse ResourceTileInfo json:"+e.Message);
			}
			return new ResourceTileInfo()
			{
				Level=level,
				Type=type,
				ProductionStartTimeServer=startTime,
				FillRatePerHour=(int)KotrContext.Instance.Model.StaticModel.ResourceTilesSpec.Levels[level.ToString()].PerHourRate,
				Count=count,
				MaxCollectable=max_collectable,
				fetchTime=KotrContext.Instance.DateTimeFactory.UtcNow
			};
		}
	}
}
