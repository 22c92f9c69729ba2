/*
 * Reply mapping string keys to harvest results.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.Kotr.Context.Events;
	using Belvevik.Kotr.Controller;
	using System.Collections.Generic;

	public class HarvestResponseEvent : ResponseEvent
	{
		public Dictionary<string, HarvestData> HarvestResult
		{
			get;
			private set;
		}

		public HarvestResponseEvent(Dictionary<string, HarvestData> harvestResult) : base("HARVEST_RESPONSE")
		{
			this.HarvestResult = harvestResult;
		}

		/// <summary>
		/// Error path: hasErrors is true and the result is an empty dictionary, so HarvestResult is
		/// not null on this path and can be iterated without a check.
		/// </summary>
		public HarvestResponseEvent() : base("HARVEST_RESPONSE", true)
		{
			this.HarvestResult = new Dictionary<string, HarvestData>();
		}
	}
}
