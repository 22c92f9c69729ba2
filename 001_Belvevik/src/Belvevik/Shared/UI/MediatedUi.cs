using UnityEngine;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Mediators;
using Belvevik.RoboPuppy;

namespace Belvevik.Shared.UI
{
	/// <summary>
	/// Base of the screens that hold a mediator. Awake calls Awoken, where a screen creates its
	/// mediator; while UpdateInterval is above zero the mediator's PeriodicUpdate runs at that
	/// interval; OnDestroy removes the mediator. A screen is also the ui its mediator listens to:
	/// DispatchToMediator hands an event to the handlers the mediator mapped on it.
	/// </summary>
	public abstract class MediatedUi : MonoBehaviour, IUi
	{
		protected BaseMediator _mediator;

		private readonly Ui _ui = new Ui();

		private float _updateInterval;

		/// <summary>
		/// Seconds between two PeriodicUpdate calls; zero or less stops them.
		/// </summary>
		protected float UpdateInterval
		{
			get { return _updateInterval; }
			set
			{
				_updateInterval = value;
				CancelInvoke("PeriodicUpdate");
				if (_updateInterval > 0f)
				{
					InvokeRepeating("PeriodicUpdate", _updateInterval, _updateInterval);
				}
			}
		}

		protected virtual void Awake()
		{
			Awoken();
		}

		protected virtual void Awoken()
		{
		}

		protected virtual void OnDestroy()
		{
			CancelInvoke("PeriodicUpdate");
			RemoveMediator();
		}

		/// <summary>
		/// Destroys the mediator (unregistering it from the services and its handlers from the
		/// context and this ui) and forgets it.
		/// </summary>
		protected void RemoveMediator()
		{
			if (_mediator != null)
			{
				_mediator.UnRegisterEvents(this);
				_mediator.OnDestroy();
				_mediator = null;
			}
		}

		protected void CancelPeriodicUpdate()
		{
			UpdateInterval = 0f;
		}

		public void MapHandler(string eventType, RoboEventHandler callback)
		{
			_ui.MapHandler(eventType, callback);
		}

		public void UnmapHandler(string eventType, RoboEventHandler callback)
		{
			_ui.UnmapHandler(eventType, callback);
		}

		public void DispatchToMediator(Belvevik.RoboPuppy.Event evt)
		{
			_ui.DispatchToMediator(evt);
		}

		protected UiModel UiModel { get { return ClientSingleton.Instance.UiModel; } }
		protected KotrModel KotrModel { get { return KotrContext.Instance.Model; } }

		protected ISettlementService SettlementService { get { return (ISettlementService)GetService(KotrContext.ServiceType.SETTLEMENT_SERVICE); } }
		protected IDistrictService DistrictService { get { return (IDistrictService)GetService(KotrContext.ServiceType.DISTRICT_SERVICE); } }
		protected IMilitaryService MilitaryService { get { return (IMilitaryService)GetService(KotrContext.ServiceType.MILITARY_SERVICE); } }
		protected IProducerService ProducerService { get { return (IProducerService)GetService(KotrContext.ServiceType.PRODUCER_SERVICE); } }
		protected IWorldMapService WorldMapService { get { return (IWorldMapService)GetService(KotrContext.ServiceType.WORLDMAP_SERVICE); } }
		protected IPveService PveService { get { return (IPveService)GetService(KotrContext.ServiceType.PVE_SERVICE); } }
		protected IConquerableTilesService ConquerableTilesService { get { return (IConquerableTilesService)GetService(KotrContext.ServiceType.SHRINE_TILE_SERVICE); } }
		protected ICommanderService CommanderService { get { return (ICommanderService)GetService(KotrContext.ServiceType.COMMANDER_SERVICE); } }
		protected IInfoService<KingdomInfo> KingdomInfoService { get { return (IInfoService<KingdomInfo>)GetService(KotrContext.ServiceType.KINGDOM_INFO_SERVICE); } }
		protected IInfoService<Belvevik.Kotr.Model.Info.AllianceInfo> AllianceInfoService { get { return (IInfoService<Belvevik.Kotr.Model.Info.AllianceInfo>)GetService(KotrContext.ServiceType.ALLIANCE_INFO_SERVICE); } }
		protected IAccountsService AccountsService { get { return (IAccountsService)GetService(KotrContext.ServiceType.ACCOUNTS_SERVICE); } }

		private static object GetService(KotrContext.ServiceType type)
		{
			return KotrContext.Instance.Services.GetService(type);
		}

		protected virtual void PeriodicUpdate()
		{
			if (_mediator != null)
			{
				_mediator.PeriodicUpdate();
			}
		}
	}
}
