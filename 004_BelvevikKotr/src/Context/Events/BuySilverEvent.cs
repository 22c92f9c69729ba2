/*
 * Requests converting an amount of one resource into silver; MarketplaceService.BuySilver
 * dispatches it after checking that the amount is available.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.Kotr.Model;
	using Belvevik.RoboPuppy;

	public class BuySilverEvent : Event
	{
		public int Denomination
		{
			get;
			protected set;
		}

		public ResourceTypes ResourceType
		{
			get;
			protected set;
		}

		public BuySilverEvent(ResourceTypes resourceId, int denomination) : base("BUY_SILVER")
		{
			this.ResourceType = resourceId;
			this.Denomination = denomination;
		}
	}
}
