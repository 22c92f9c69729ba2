/*
 * Requests a harvest over a dictionary of string keys to integers, which is stored without
 * copying.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.RoboPuppy;
	using System.Collections.Generic;

	public class HarvestEvent : Event
	{
		public Dictionary<string, int> DistrictsToHarvest
		{
			get;
			protected set;
		}

		public HarvestEvent(Dictionary<string, int> harvestingDistricts) : base("HARVEST")
		{
			this.DistrictsToHarvest = harvestingDistricts;
		}
	}
}
