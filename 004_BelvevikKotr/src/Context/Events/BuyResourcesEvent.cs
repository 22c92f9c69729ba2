/*
 * Requests a resource purchase at a purchase level, sending the resource as a lowercase string.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.Kotr.Model;
	using Belvevik.RoboPuppy;
	using System;

	public class BuyResourcesEvent : Event
	{
		public int PurchaseLevel
		{
			get;
			private set;
		}

		public string ResourceType
		{
			get;
			private set;
		}

		public BuyResourcesEvent(ResourceTypes resourceType, int purchaseLevel) : base("BUY_RES")
		{
			// TIMBER is sent as wood; every other member is sent as its enum name in lower case.
			if (resourceType != ResourceTypes.TIMBER)
			{
				this.ResourceType = resourceType.ToString().ToLower();
			}
			else
			{
				this.ResourceType = "wood";
			}
			this.PurchaseLevel = purchaseLevel;
		}
	}
}
