/*
 * Keeps a market trade screen in step with the marketplace. The mediator fills the resource price
 * plan and the silver trade rows and sends buy, sell and fill requests. It refreshes the screen
 * when model, fill or buy-silver responses arrive. MarketResource carries one row of the silver
 * trade view.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Context.Events;

using Belvevik.Kotr.Context;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.View.Hud.Mediators
{
	public class MarketResource
	{
		public ResourceTypes ResourceType { get; private set; }
		public int FromSilver     { get; private set; }
		public int ToSilver       { get; private set; }

		public MarketResource(ResourceTypes resourceType, int fromSilver, int toSilver)
		{
			ResourceType = resourceType;
			ToSilver     = toSilver;
			FromSilver   = fromSilver;
		}	
	}

	public class MarketTradeScreenMediator : BaseMediator
	{
		private MarketTradeScreen _ui = null;

		public MarketTradeScreenMediator(MarketTradeScreen ui) : base()
		{
			_ui = ui;
			// Trade quantities are set before the first ManualRefresh, which reads the screen's
			// trade quantity and selected resource type.
			_ui.SetTradeQuantities(MarketplaceService.GetTradeQuantities());
			RegisterEvents();
			_ui.OnResourceTypeChange -= ManualRefresh;
			_ui.OnResourceTypeChange += ManualRefresh;
			ManualRefresh();
		}

		public override void RegisterEvents ()
		{
			base.RegisterEvents();
		
			AddContextHandler("MODEL_UPDATE", HandleResourcesChangedResponse);
			AddContextHandler("BUY_RES_R", HandleFillResourcesResponse);
			AddContextHandler("BUY_SILVER_RESPONSE", HandleBuySilverResponse);
		}

		public override void OnDestroy()
		{
			_ui.OnResourceTypeChange -= ManualRefresh;
			base.OnDestroy();
		}

		public void RefreshTradeUI()
		{
			// All four resource rows get the same range, from 0 up to the silver value of the
			// current trade quantity.
			var valueOfUnit1Coin = MarketplaceService.GetSilverValue(_ui.TradeQty);
			var buyResult = new List<MarketResource> {
				new MarketResource(ResourceTypes.FOOD, 0, valueOfUnit1Coin),
				new MarketResource(ResourceTypes.STONE, 0, valueOfUnit1Coin),
				new MarketResource(ResourceTypes.TIMBER, 0, valueOfUnit1Coin),
				new MarketResource(ResourceTypes.ORE, 0, valueOfUnit1Coin)
			};

			var qty = _ui.TradeQty;
			// The bundle puts qty in its four middle slots and 0 in the first and last; for a
			// trade quantity of 100 it is (0, 100, 100, 100, 100, 0).
			var silverValueInResources = SettlementService.QueryResources(new ResourceBundle( 0, qty, qty, qty, qty, 0));

			_ui.UpdateGetSilverUI(buyResult, silverValueInResources);
		}

		public void BuySilver(ResourceTypes type, int amount)
		{
			MarketplaceService.BuySilver(type, amount);
		}

		public void SellSilver(ResourceTypes type, int amount)
		{
			Dispatch(new SellSilverEvent(ResourceTypesToMarketResourceTypeStr(type), amount));
		}

		//--------------------------------------------------------------------------
		//	EVENT HANDLERS
		//--------------------------------------------------------------------------
		private void HandleFillResourcesResponse(Belvevik.RoboPuppy.Event evt)
		{
			_ui.FillResourcesComplete();
			ManualRefresh();
		}

		private void HandleResourcesChangedResponse(Belvevik.RoboPuppy.Event evt)
		{
			ManualRefresh();
		}

		private void HandleBuySilverResponse(Belvevik.RoboPuppy.Event evt)
		{
			BuySilverResponseEvent responseEvent = (BuySilverResponseEvent)evt;
			// On error the screen is not told the purchase completed, and nothing is refreshed.
			if(responseEvent.Error)
			{
				Logger.LogUi(LogLevel.ERROR, "Failed to buy silver");
				return;
			}

			_ui.BuySilverComplete();
			RefreshTradeUI();
		}

		private string ResourceTypesToMarketResourceTypeStr(ResourceTypes type)
		{
			// For example, TIMBER becomes "timber".
			return type.ToString().ToLower();
		}

		public void FillResources(int itemIndex, ResourceTypes resType)
		{
			// The screen refreshes at once here and again when the fill response arrives.
			MarketplaceService.BuyResources(resType, itemIndex);
			ManualRefresh();
		}

		public void ManualRefresh() {
			_ui.UpdateFillResourcesUI (MarketplaceService.GetResourcePricePlan (_ui.ResourceTypeSelected));
			RefreshTradeUI ();
		}
	}
}
