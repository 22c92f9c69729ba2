
/*
 * Holds per-resource storage limits parsed from JSON, which only this class or its subclasses can
 * change.
 */
namespace Belvevik.Kotr.Model
{
	public class ResourceCaps
	{
		public ResourceCaps (int food, int stone, int timber, int ore, int silver)
		{
			this.Food   = food;
			this.Stone  = stone;
			this.Timber = timber;
			this.Ore    = ore;
			this.Silver = silver;
		}
		
		public int Food   { get; protected set; }
		public int Stone  { get; protected set; }
		public int Timber { get; protected set; }
		public int Ore    { get; protected set; }
		public int Silver { get; protected set; }

		/// <summary>
		/// The JSON key "wood" fills Timber, and each number is cast to int, dropping any
		/// fractional part.
		/// </summary>
		public static ResourceCaps FromJson (JsonNode json)
		{
			int food   = (int)json.GetField("food").n;
			int stone  = (int)json.GetField("stone").n;
			int timber = (int)json.GetField("wood").n;
			int ore    = (int)json.GetField("ore").n;
			int silver = (int)json.GetField("silver").n;
			
			var caps = new ResourceCaps (food, stone, timber, ore, silver);
			
			return caps;
		}
	}
}
