/*
 * Market actions over cached model data. Update copies the resources and market config from the
 * model, the query methods read those copies, and the buy methods dispatch events through the
 * context rather than changing state directly. Update must run before any other call, since both
 * cached fields start null.
 */
namespace Belvevik.Kotr.Api
{
	using Belvevik.Kotr;
	using Belvevik.Kotr.Api;
	using Belvevik.Kotr.Context;
	using Belvevik.Kotr.Context.Events;
	using Belvevik.Kotr.Model;
	using Belvevik.Kotr.Service;
	using System;
	using System.Collections.Generic;

	public class MarketplaceService : BaseService, IMarketplaceService, IModelService
	{
		private Resources _resources;

		private MarketConfig _marketConfig;

		private int[] _tradeQuantities;

		public MarketplaceService(Belvevik.RoboPuppy.Context context) : base(context)
		{
		}

		public void BuyResources(ResourceTypes resource, int lvl)
		{
			this.Context.Dispatch(new BuyResourcesEvent(resource, lvl));
		}

		public void BuySilver(ResourceTypes resourceType, int amount)
		{
			// Equal amounts pass: 500 available against a request of 500 dispatches, while 501
			// throws before anything is sent.
			if (this._resources.GetAvailableAmount(resourceType) < amount)
			{
				throw new InsufficientResourcesException(string.Format("There isn't enough {0} to convert {1} items to silver", resourceType, amount));
			}
			else
			{
				BuySilverEvent buySilverEvent = new BuySilverEvent(resourceType, amount);
				this.Context.Dispatch(buySilverEvent);
				return;
			}
		}

		public int GetSilverValue(int resourceAmount)
		{
			List<MarketRate>.Enumerator enumerator = this._marketConfig.Rates.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					MarketRate rate = enumerator.Current;
					// The first rate whose valid amounts include the exact amount wins: with an
					// exchange of 2, an amount of 1000 gives 2000. An amount listed under no rate
					// returns 0.
					if (!rate.ValidAmounts.Contains(resourceAmount))
					{
						continue;
					}
					return (int)(resourceAmount * rate.Exchange);
				}
			}
			finally
			{
				enumerator.Dispose();
			}
			return 0;
		}

		public List<ResourcePurchaseItem> GetResourcePricePlan(ResourceTypes type)
		{
			return this._resources.ResourcePurchaseCosts[type];
		}

		public int[] GetTradeQuantities()
		{
			// Built once from every rate's valid amounts, joined in rate order with duplicates
			// kept, then reused; later Update calls do not rebuild it.
			if (this._tradeQuantities == null)
			{
				List<int> amounts = new List<int>();
				List<MarketRate>.Enumerator enumerator = this._marketConfig.Rates.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						MarketRate rate = enumerator.Current;
						amounts.AddRange(rate.ValidAmounts);
					}
				}
				finally
				{
					enumerator.Dispose();
				}
				this._tradeQuantities = amounts.ToArray();
			}
			return this._tradeQuantities;
		}

		public override void Update(KotrModel model)
		{
			this._resources = model.Resources;
			this._marketConfig = model.StaticModel.MarketConfig;
		}
	}
}
