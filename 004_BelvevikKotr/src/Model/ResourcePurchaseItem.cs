
/*
 * Describes one gold purchase option for a resource; it can only be built through FromJson.
 */
namespace Belvevik.Kotr.Model
{
	public class ResourcePurchaseItem
	{
		internal ResourcePurchaseItem() { }
		
		public int PercentageCapacity { get; private set; }
		public int NumResources       { get; private set; }
		public int GoldCost           { get; private set; }

		public static ResourcePurchaseItem FromJson(JsonNode json)
		{
			// "pct" is a fraction that is turned into a whole percentage and truncated, so 0.5
			// gives 50.
			return new ResourcePurchaseItem() {
				PercentageCapacity = (int)(json.GetField("pct").f * 100),
				NumResources       = json.GetField("resources_to_fill").i,
				GoldCost           = json.GetField("gold_cost").i,
			};
		}
	}
}
