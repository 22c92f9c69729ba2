/*
 * Holds the hourly production rate for one resource-tile level; ResourceTilesSpec builds one per
 * level from JSON, and ResourceTile reads PerHourRate from it.
 */
namespace Belvevik.Kotr.Model.ResourceTiles
{
    public class ResourceLevelSpec
    {
		private int _level;

        public ResourceLevelSpec(int level, int perHourRate)
        {
            this.Level = level;
            this.PerHourRate = perHourRate;
        }
		
		protected int Level
		{
			set { this._level = value; }
		}

		public int PerHourRate { get; protected set; }
        
		public static ResourceLevelSpec FromJson(JsonNode json)
		{
			int level = json["level"].i;
			int perHourRate = json["per_hour_rate"].i;
			
			return new ResourceLevelSpec(level, perHourRate);
		}
    }
}
