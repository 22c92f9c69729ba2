/*
 * Base class for view mediators. The constructor binds to the shared KotrContext, subscribes
 * Refresh to the static OnServicesNeedRefresh event, looks up each service from the context's
 * service controller, raises the static live count and announces the construction. Subclasses use
 * the typed service properties and override ModelUpdated, which runs on each MODEL_UPDATE context
 * event once RegisterEvents has added its handler. OnDestroy removes the subscription and lowers
 * the count again, so each mediator should reach it exactly once for BaseActiveCount to stay
 * balanced.
 */
using Belvevik.Kotr.Context.Events;
using UnityEngine;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Gripeclient.Api;

namespace Belvevik.Kotr.View.Mediators
{
	public abstract class BaseMediator : Belvevik.RoboPuppy.Mediator
	{
		/// <summary>
		/// Backing field for the set-only ResourceTileInfoService property; subclasses cannot read
		/// it.
		/// </summary>
		private IInfoService<Model.Info.ResourceTileInfo> _resourceTileInfoService;

		/// <summary>
		/// SetupServices runs before TriggerMediatorConstructed, so listeners to that notice get a
		/// mediator whose service properties are already assigned.
		/// </summary>
		public BaseMediator()
			: base(KotrContext.Instance)
		{
			Belvevik.Kotr.Events.Mediator.OnServicesNeedRefresh += Refresh;

			SetupServices();
			BaseActiveCount++;

			Belvevik.Kotr.Events.Mediator.TriggerMediatorConstructed(this.ToString());
		}

		protected ISettlementService SettlementService {get; private set;}
		protected IDistrictService DistrictService {get; private set;}
		protected IWorkerService WorkerService {get; private set;}
		protected IMilitaryService MilitaryService {get; private set;}
		protected IProducerService ProducerService {get; private set;}
		protected IBattleService BattleService {get; private set;}
		protected IWorldMapService WorldMapService {get; private set;}
		protected IChatService ChatService {get; private set;}
		protected IMarketplaceService MarketplaceService {get; private set;}
		protected IDefenseService DefenseService {get; private set;}
		protected IPveService PveService {get; private set;}
		protected IResourceTilesService ResourceTilesService {get; private set;}
		protected IConquerableTilesService ConquerableTilesService {get; private set;}
		protected ICommanderService CommanderService { get; private set; }
		protected IScoutingService ScoutingService { get; private set; }
		protected IInfoService<KingdomInfo> KingdomInfoService { get; private set; }
		protected IInfoService<Model.Info.AllianceInfo> AllianceInfoService { get; private set; }
		protected IInfoService<Model.Info.ShrineInfo> ShrineInfoService { get; private set; }
		private IInfoService<Model.Info.ResourceTileInfo> ResourceTileInfoService { set { _resourceTileInfoService = value; } }
		protected IInfoAggregatorService InfoAggregratorService { get; private set; }
		protected IPaymentGatewayService PaymentGatewayService { get; private set; }
		protected IAccountsService AccountsService { get; private set; }
		protected ILeaderboardsService LeaderboardsService { get; private set; }

		// New service to support buff/debuff logic.
		protected IBuffService BuffService { get; private set; }

		/// <summary>
		/// Shared by all mediators: incremented by each constructor and decremented by each
		/// OnDestroy, so it counts mediators built but not yet destroyed.
		/// </summary>
		public static int BaseActiveCount { get; private set; }

		/// <summary>
		/// Each service is fetched by its ServiceType and cast to its interface. A registered
		/// service of the wrong type makes the cast throw InvalidCastException, while a null result
		/// is simply stored as null.
		/// </summary>
		public void SetupServices()
		{
			ServiceController<KotrContext.ServiceType> services = KotrContext.Instance.Services;
			
			SettlementService = (ISettlementService)services.GetService(KotrContext.ServiceType.SETTLEMENT_SERVICE);
			DistrictService = (IDistrictService)services.GetService(KotrContext.ServiceType.DISTRICT_SERVICE);
			WorkerService = (IWorkerService)services.GetService(KotrContext.ServiceType.WORKER_SERVICE);
			MilitaryService = (IMilitaryService)services.GetService(KotrContext.ServiceType.MILITARY_SERVICE);
			ProducerService = (IProducerService)services.GetService(KotrContext.ServiceType.PRODUCER_SERVICE);
			BattleService = (IBattleService)services.GetService(KotrContext.ServiceType.BATTLE_SERVICE);
			WorldMapService = (IWorldMapService)services.GetService(KotrContext.ServiceType.WORLDMAP_SERVICE);
			ChatService = (IChatService)services.GetService(KotrContext.ServiceType.CHAT_SERVICE);
			MarketplaceService = (IMarketplaceService)services.GetService(KotrContext.ServiceType.MARKETPLACE_SERVICE);
			DefenseService = (IDefenseService)services.GetService(KotrContext.ServiceType.DEFENSE_SERVICE);
			PveService = (IPveService)services.GetService(KotrContext.ServiceType.PVE_SERVICE);
			ResourceTilesService = (IResourceTilesService)services.GetService(KotrContext.ServiceType.RESOURCE_TILE_SERVICE);
			// ConquerableTilesService is filled from the SHRINE_TILE_SERVICE entry.
			ConquerableTilesService = (IConquerableTilesService)services.GetService(KotrContext.ServiceType.SHRINE_TILE_SERVICE);
			CommanderService = (ICommanderService)services.GetService(KotrContext.ServiceType.COMMANDER_SERVICE);
			ScoutingService = (IScoutingService)services.GetService(KotrContext.ServiceType.SCOUTING_SERVICE);
			KingdomInfoService = (IInfoService<KingdomInfo>)services.GetService(KotrContext.ServiceType.KINGDOM_INFO_SERVICE);

			AllianceInfoService = (IInfoService<Model.Info.AllianceInfo>)services.GetService(KotrContext.ServiceType.ALLIANCE_INFO_SERVICE);
			ShrineInfoService = (IInfoService<Model.Info.ShrineInfo>)services.GetService(KotrContext.ServiceType.SHRINE_INFO_SERVICE);
			ResourceTileInfoService = (IInfoService<Model.Info.ResourceTileInfo>)services.GetService(KotrContext.ServiceType.RESOURCE_TILE_INFO_SERVICE);
			InfoAggregratorService = (IInfoAggregatorService)services.GetService(KotrContext.ServiceType.INFO_AGGREGATOR_SERVICE);

			PaymentGatewayService = (IPaymentGatewayService)services.GetService(KotrContext.ServiceType.PAYMENT_GATEWAY_SERVICE);
			AccountsService = (IAccountsService)services.GetService(KotrContext.ServiceType.ACCOUNTS_SERVICE);
			LeaderboardsService = (ILeaderboardsService)services.GetService(KotrContext.ServiceType.LEADERBOARDS_SERVICE);

			BuffService = (IBuffService)services.GetService(KotrContext.ServiceType.BUFF_SERVICE);
		}

		/// <summary>
		/// Fetches again only the info services, the aggregator and the accounts service; the other
		/// properties keep the instances found in SetupServices. An override that skips base leaves
		/// these unrefreshed.
		/// </summary>
		protected virtual void Refresh()
		{
			ServiceController<KotrContext.ServiceType> services = KotrContext.Instance.Services;

			KingdomInfoService = (IInfoService<KingdomInfo>)services.GetService(KotrContext.ServiceType.KINGDOM_INFO_SERVICE);
			AllianceInfoService = (IInfoService<Model.Info.AllianceInfo>)services.GetService(KotrContext.ServiceType.ALLIANCE_INFO_SERVICE);
			ShrineInfoService = (IInfoService<Model.Info.ShrineInfo>)services.GetService(KotrContext.ServiceType.SHRINE_INFO_SERVICE);
			ResourceTileInfoService = (IInfoService<Model.Info.ResourceTileInfo>)services.GetService(KotrContext.ServiceType.RESOURCE_TILE_INFO_SERVICE);
			InfoAggregratorService = (IInfoAggregatorService)services.GetService(KotrContext.ServiceType.INFO_AGGREGATOR_SERVICE);

			AccountsService = (IAccountsService)services.GetService(KotrContext.ServiceType.ACCOUNTS_SERVICE);
		}

		/// <summary>
		/// Forwards to the same shared context that the constructor passes to the base Mediator.
		/// </summary>
		protected void Dispatch(Event evt) 
		{
			KotrContext.Instance.Dispatch(evt);
		}

		/// <summary>
		/// An override that adds handlers must call base to keep the MODEL_UPDATE handler that
		/// drives ModelUpdated.
		/// </summary>
		public override void RegisterEvents()
		{
			AddContextHandler("MODEL_UPDATE", HandleModelUpdate);
		}

		/// <summary>
		/// The static event holds a delegate to Refresh, which keeps this instance reachable. This
		/// finalizer can therefore run only after the handler has been removed, as OnDestroy does.
		/// </summary>
		~BaseMediator()
		{
			Belvevik.Kotr.Events.Mediator.OnServicesNeedRefresh -= Refresh;
		}

		/// <summary>
		/// Overrides must call base, or the subscription stays and BaseActiveCount is never
		/// lowered; calling this twice lowers the count twice.
		/// </summary>
		public virtual void OnDestroy() 
		{
			Belvevik.Kotr.Events.Mediator.OnServicesNeedRefresh -= Refresh;
			BaseActiveCount--;

			Belvevik.Kotr.Events.Mediator.TriggerMediatorDestroyCalled(this.ToString());
		}

		/// <summary>
		/// The event's contents are ignored; every MODEL_UPDATE simply triggers ModelUpdated.
		/// </summary>
		protected void HandleModelUpdate(Event evt)
		{
			ModelUpdated();
		}

		/// <summary>
		/// Empty by default for subclasses to override; nothing in this class calls it.
		/// </summary>
		public virtual void PeriodicUpdate()
		{
		}

		/// <summary>
		/// Empty by default; invoked once per MODEL_UPDATE event through HandleModelUpdate.
		/// </summary>
		protected virtual void ModelUpdated()
		{
		}
	}
}
