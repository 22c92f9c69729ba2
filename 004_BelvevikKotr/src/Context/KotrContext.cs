/*
 * Holds the game client's single shared context: it is created lazily through Instance, registers
 * model services keyed by ServiceType, maps command names to network command objects, and stores
 * server addresses, factories and log buffers keyed by LogContextType and LogLevel. Setup happens
 * in stages: the private constructor registers the core services, SetupPlatform adds the accounts,
 * payment and leaderboard services, SetupGame builds ServerSync, maps the network commands and
 * attaches the parser chains, and SetupChat supplies the chat service. Update drives ServerSync
 * and pumps chat each time it is called. Chat connection attempts are counted in a static counter
 * capped at MAX_CHAT_RECONNECTIONS, with a growing retry interval and an event raised once the cap
 * is reached.
 */
using System;
using System.Collections.Generic;

using Belvevik;

using UnityEngine;

using Belvevik.Kotr.Utility.CrossPlatform;
using Belvevik.Gripeclient.Api;

using Belvevik.RoboPuppy;

using Belvevik.Kotr.Service;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Api;


using Belvevik.Kotr.Controller;

using Belvevik.Kotr.Controller.Info;

using Belvevik.Kotr.Controller.Battle;

using Belvevik.Kotr.Controller.WorldMap;

using Belvevik.Kotr.Controller.KingdomInfo;
using Belvevik.Kotr.ResourceTiles.Command;
using Belvevik.Kotr.ResourceTiles.Events;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Context
{
	public class KotrContext : Belvevik.RoboPuppy.Context
	{
		#region Login Events
		/// <summary>
		/// Public wrapper over the private OnRetryNeeded field, so outside code can subscribe and
		/// unsubscribe but only this class can invoke the delegate.
		/// </summary>
		public static event SimpleEvent OnRetryNeededDelegate
		{
			add
			{
				OnRetryNeeded += value;
			}
			remove
			{
				OnRetryNeeded -= value;
			}
		}
		public static event SimpleEvent OnMaxRetriesDelegate
		{
			add
			{
				// The handler is added first, so the check below includes it when it fires.
				KotrContext.OnMaxRetriesReached += value;
				// A subscriber that arrives after the cap was already reached would otherwise
				// never hear about it. Because the whole OnMaxRetriesReached delegate is invoked,
				// handlers registered earlier fire again as well.
				if (chatReconnectionCnt >= MAX_CHAT_RECONNECTIONS)
				{
					if (OnMaxRetriesReached != null)
					{
						OnMaxRetriesReached();
					}
				}
					
			}
			remove
			{
				KotrContext.OnMaxRetriesReached -= value;
			}
		}

		//This is needed to trigger max retry from within the context class
		public static void TriggerOnMaxRetriesReached()
		{
			// Null check: a field-style delegate with no subscribers is null, and invoking it
			// would throw.
			if (KotrContext.OnMaxRetriesReached != null)
			{
				KotrContext.OnMaxRetriesReached();
			}
		}

		public const int LOG_LIMIT = 500;
		public const int MAX_CHAT_RECONNECTIONS = 10;
		public const int BASE_CHAT_RETRY_INTERVAL = 3;

		private static SimpleEvent OnMaxRetriesReached;
		private static SimpleEvent OnRetryNeeded;

		public delegate void SimpleEvent();

		public bool IsDebug { get; set; }

		#endregion

		/// <summary>
		/// Private constructor: the only instance comes from Instance. Init registers the services
		/// first. The _logs field initializer has already run by this point, so the loop below can
		/// fill it.
		/// </summary>
		private KotrContext()
		{
			this.Init();
			// Pre-creates an empty list for every LogContextType × LogLevel pair, so readers of
			// Logs can index any pair without a missing-key check.
			foreach (LogContextType context in Enum.GetValues(typeof(LogContextType)))
			{
				_logs[context] = new Dictionary<LogLevel, List<string>>();
				foreach (LogLevel level in Enum.GetValues(typeof(LogLevel)))
				{
					_logs[context][level] = new List<string>();
				}
			}
		}

		/// <summary>
		/// Three multicast parser stages. Within each stage, handlers run in the order they were
		/// added by InitModels.
		/// </summary>
		public delegate void ParseModel(JsonNode json);
		public ParseModel PreParsers;
		public ParseModel ModelParsers;
		public ParseModel PostParsers;

		/// <summary>
		/// Keys for the Services controller. Entries are registered at different times: the core
		/// ones in SetupServices, the platform ones in SetupPlatform, the game ones in InitNetwork,
		/// and chat in SetupChat.
		/// </summary>
		public enum ServiceType {
			SETTLEMENT_SERVICE,
			DISTRICT_SERVICE,
			PRODUCER_SERVICE,
			MILITARY_SERVICE,
			WORKER_SERVICE,
			BATTLE_SERVICE,
			WORLDMAP_SERVICE,
			CHAT_SERVICE,
			MARKETPLACE_SERVICE,
			LEADERBOARDS_SERVICE,
			SQUAD_SERVICE,
			DEFENSE_SERVICE,
			PVE_SERVICE,
			RESOURCE_TILE_SERVICE,
			SHRINE_TILE_SERVICE,
			COMMANDER_SERVICE,
			SCOUTING_SERVICE,
			KINGDOM_INFO_SERVICE,
			ALLIANCE_INFO_SERVICE,
			SHRINE_INFO_SERVICE,
			RESOURCE_TILE_INFO_SERVICE,
			INFO_AGGREGATOR_SERVICE,
			PAYMENT_GATEWAY_SERVICE,
			BUFF_SERVICE,
			ACCOUNTS_SERVICE
		}

		/// <summary>
		/// Static and shared by every chat call. It is reset only by ResetConnectionAttempts and
		/// ForceReconnect. It also feeds ChatRetryInterval.
		/// </summary>
		private static int chatReconnectionCnt = 0;

		/// <summary>
		/// Checks connection to chat server. if not connected, will attempt to connect,
		/// doing at most 10 attempts before signalling that the maximum was reached
		/// </summary>
		public void ChatConnectFailsafe()
		{
			try{
				// When already connected and under the cap, nothing happens and the counter is
				// unchanged.
				if (!this.ChatService.IsConnected () && chatReconnectionCnt < MAX_CHAT_RECONNECTIONS) { //only if not already connected
					Logger.LogCommand(LogLevel.INFO, string.Format("Connecting to chat address {0}", _chatServerAddress));
					// The address is expected as "host:port", for example "host:5222" gives host
					// "host" and port 5222. A missing colon or a non-numeric port throws inside
					// the try, and that still counts as an attempt.
					this.ChatService.Connect (
						_chatServerAddress.Split (':')[0],
						Convert.ToInt32 (_chatServerAddress.Split (':') [1]),
						this.Model.Kingdom.Name);
					// The counter grows on every attempt, not only on failures. Success is never
					// observed here, so ten connects in a row reach the cap unless the counter is
					// reset.
					chatReconnectionCnt++;
				}
				else if (chatReconnectionCnt >= MAX_CHAT_RECONNECTIONS)
				{
					// Reached when the cap is hit, whether or not the service is currently
					// connected.
					TriggerOnMaxRetriesReached();
				}
			}catch(Exception e){
				Logger.LogCommand(LogLevel.INFO, string.Format("Error connecting to chat server {0}", e));
				chatReconnectionCnt ++;
			}
		}

		public void ResetConnectionAttempts()
		{
			chatReconnectionCnt = 0;
		}
		
		/// <summary>
		/// Resets the counter first, so the reconnect attempt goes ahead even after the cap was
		/// reached.
		/// </summary>
		public void ForceReconnect()
		{
			chatReconnectionCnt = 0;
			ReconnectChat ();
		}

		/// <summary>
		/// Does not reset the counter. Once at the cap, this disconnects and then only raises the
		/// max-retries event.
		/// </summary>
		public void ReconnectChat()
		{
			ChatService.Disconnect ();
			this.ChatConnectFailsafe ();
		}

		public void DisconnectChat()
		{
			// Leaves the attempt counter untouched.
			ChatService.Disconnect ();
		}

		/// <summary>
		/// returns the amount of time to wait between retrying chat server connection
		/// </summary>
		/// <returns>The retry interval.</returns>
		public int ChatRetryInterval{
			get{
				// exp(n) / exp(0.6n) equals exp(0.4n), truncated to int. For example, n=0 gives 1,
				// n=5 gives exp(2)≈7.39 so 7, and n=10 gives exp(4)≈54.6 so 54.
				return (int)(Mathf.Exp((float)chatReconnectionCnt) / Mathf.Exp((float)chatReconnectionCnt * 0.6f));
			}
		}

		public RequestMaker RequestMaker { get; protected set; }
		public ServiceController<ServiceType> Services { get; private set; }

		private static KotrContext _instance;

		private KotrModel _model;

		public static KotrContext Instance
		{
			get
			{
				// Lazy creation on first access. The constructor's Init and SetupServices run at
				// that moment.
				if (_instance == null)
				{
					_instance = new KotrContext();
				}
				
				return _instance;
			}
		}

		public string GameServerAddress
		{
			get
			{
				return _gameServerAddress;
			}
		}

		public string AccountsServerAddress
		{
			get
			{
				return _accountsServerAddress;
			}
		}

		public string PlatformServicesServerAddress
		{
			get
			{
				return _platformServicesServerAddress;
			}
		}

		public string PaymentsServerAddress
		{
			get
			{
				return _paymentsServerAddress;
			}
		}

		public  ServerSync ServerSync
		{
			get
			{
				return _serverSync;
			}
		}

		public KotrModel Model
		{
			get
			{
				return _model;
			}
		}

		/// <summary>
		/// Replaces the model with a fresh instance. Holders of the old KotrModel reference keep
		/// the old object.
		/// </summary>
		public void ClearModel()
		{
			_model = new KotrModel ();
		}

		public ICoroutineStarter CoroutineStarter
		{
			get
			{
				return _coroutineStarter;
			}
			set
			{
				this._coroutineStarter = value;
				// The RequestMaker is rebuilt around the new starter. Init builds the first one
				// while _coroutineStarter is still null, so this setter must run before SetupGame.
				// InitNetwork hands the RequestMaker present at that moment to BaseNetContext, and
				// a later replacement of this property does not change what was already passed.
				this.RequestMaker = new RequestMaker (this._coroutineStarter);
				DigitThread.SetCoroutineStarter(this._coroutineStarter);
			}
		}

		public string ClientVersion { get; set; }
		public string PlatformApiKey { get; set; }

		public IDateTimeFactory DateTimeFactory
		{
			get
			{
				if (dateTimeFactory == null)
				{
					// Fails loudly until a factory has been assigned through the setter.
					throw new Exception("dateTimeFactory not initialized.");
				}
				
				return dateTimeFactory;
			}
			
			set
			{
				dateTimeFactory = value;
			}
		}

		public IWWWFactory WWWFactory
		{
			get
			{
				if (wwwFactory == null)
				{
					throw new Exception("wwwFactory not initialized.");
				}
				
				return wwwFactory;
			}
			
			set
			{
				wwwFactory = value;
			}
		}

		public Dictionary<LogContextType, Dictionary<LogLevel, List<string>>> Logs 
		{
			get
			{
				return _logs;
			}
		}

		public string LastSceneName
		{
			set
			{
				_lastSceneName = value;
			}
		}

		public void SetupPlatform(string accountsUrl, string paymentsServerAddress, string platformServicesServerAddress)
		{
			// _serverSync is assigned only by InitNetwork during SetupGame. So this method is
			// accepted until SetupGame has run and refused with a warning afterwards.
			if (_serverSync == null)
			{
				_accountsServerAddress = accountsUrl;
				_paymentsServerAddress = paymentsServerAddress;
				_platformServicesServerAddress = platformServicesServerAddress;

				// These three services exist only after this call. OverridePlatformUrls depends on
				// them being registered.
				this.Services.RegisterModelService(ServiceType.ACCOUNTS_SERVICE, new AccountsService(this));
				this.Services.RegisterModelService(ServiceType.PAYMENT_GATEWAY_SERVICE, new PaymentGatewayService(this));
				this.Services.RegisterModelService(ServiceType.LEADERBOARDS_SERVICE, new LeaderboardsService(this));
			}
			else
			{
				Logger.LogCommand(LogLevel.WARN, "SetupPlatform Attempting to set auth and server URLs multiple times");
			}
		}

		/// <summary>
		/// Requires SetupPlatform to have run, since each service is fetched and cast to its
		/// interface. The stored address fields are not changed, so the *ServerAddress properties
		/// still report the SetupPlatform values.
		/// </summary>
		public void OverridePlatformUrls(string accountsUrl, string paymentsServerAddress, string platformServicesServerAddress)
		{
			IAccountsService accountsService = (IAccountsService) this.Services.GetService(ServiceType.ACCOUNTS_SERVICE);
			accountsService.OverrideUrl(accountsUrl);

			IPaymentGatewayService paymentGatewayService = (IPaymentGatewayService) this.Services.GetService(ServiceType.PAYMENT_GATEWAY_SERVICE);
			paymentGatewayService.OverrideUrl(paymentsServerAddress);

			ILeaderboardsService leaderboardsService = (ILeaderboardsService) this.Services.GetService(ServiceType.LEADERBOARDS_SERVICE);
			leaderboardsService.OverrideUrl(platformServicesServerAddress);
		}

		public void SetupGame(string gameUrl, string chatUrl)
		{
			// InitNetwork assigns _serverSync, so a second SetupGame call takes the warning branch
			// and nothing is set up twice.
			if (_serverSync == null)
			{
				_gameServerAddress = gameUrl;
				_chatServerAddress = chatUrl;
				
				// Network setup comes first: it reads GameServerAddress, which was assigned just
				// above, along with ClientVersion and RequestMaker, which should be set before
				// this call.
				this.InitNetwork();
				this.InitModels ();
			}
			else
			{
				Logger.LogCommand(LogLevel.WARN, "Attempting to set auth and server URLs multiple times");
			}
		}

		private void Init()
		{
			_gameServerAddress = null;
			_accountsServerAddress = null;
			_platformServicesServerAddress = null;

			_model = new KotrModel();
			_coroutineStarter = null;
			// CoroutineStarter is null at this point. The CoroutineStarter setter builds the
			// RequestMaker that is actually usable.
			this.RequestMaker = new RequestMaker (this.CoroutineStarter);
			_lastSceneName = null;
			
			this.SetupServices ();
		}
		
		private void SetupServices ()
		{
			this.Services = new ServiceController<ServiceType> ();
			this.Services.RegisterModelService (ServiceType.DISTRICT_SERVICE, new DistrictService (this));
			this.Services.RegisterModelService (ServiceType.SETTLEMENT_SERVICE, new SettlementService (this));
			this.Services.RegisterModelService (ServiceType.PRODUCER_SERVICE, new ProducerService (this));
			this.Services.RegisterModelService (ServiceType.MILITARY_SERVICE, new MilitaryService (this));
			this.Services.RegisterModelService (ServiceType.WORKER_SERVICE, new WorkerService (this));
			this.Services.RegisterModelService (ServiceType.BATTLE_SERVICE, new BattleService (this));
			this.Services.RegisterModelService (ServiceType.WORLDMAP_SERVICE, new WorldMapService (this));
			this.Services.RegisterModelService (ServiceType.MARKETPLACE_SERVICE, new MarketplaceService (this));
			this.Services.RegisterModelService (ServiceType.DEFENSE_SERVICE, new DefenseService (this));
			this.Services.RegisterModelService (ServiceType.COMMANDER_SERVICE, new CommanderService (this));

			// The service controller itself is mapped as the handler for MODEL_UPDATE.
			this.MapCommand("MODEL_UPDATE", this.Services);
		}
		
		public void SetupChat (IChatService chatService)
		{
			ChatService = chatService;
			// Registered with RegisterService rather than RegisterModelService.
			Services.RegisterService (ServiceType.CHAT_SERVICE, ChatService);
		}

		/// <summary>
		/// Inits the network controllers.
		/// </summary>
		private void InitNetwork()
		{
			// A single BaseNetContext is shared by every request command below. It carries the
			// RequestMaker, GameServerAddress and ClientVersion values current at this call.
			BaseNetCommand.BaseNetContext baseNetContext = new BaseNetCommand.BaseNetContext(RequestMaker, GameServerAddress, ClientVersion);
			_serverSync = new ServerSync(baseNetContext);

			// The response commands at the top are created without the shared context. Names are
			// mapped exactly as written, in mixed case.
			this.MapCommand("SYNC_RESPONSE", new SyncResponseCommand ());
			this.MapCommand("GET_PENDING_BATTLES_RESPONSE", new GetPendingBattlesResponseCommand());
			this.MapCommand("STATIC_SYNC_RESPONSE", new StaticSyncResponseCommand());
			this.MapCommand("GET_GRID_RESPONSE", new GetGridResponseCommand());
			this.MapCommand("MARK_BATTLE_REPORTS_RESPONSE", new MarkBattleResultsResponseCommand());
			this.MapCommand("SELECT_RACE", new RaceSelectionCommand(baseNetContext));
			this.MapCommand("SELECT_GENDER", new GenderSelectionCommand(baseNetContext));
			this.MapCommand("CREATE_KINGDOM", new CreateKingdomCommand(baseNetContext));
			this.MapCommand("REPAIR_DISTRICT", new RepairDistrictCommand(baseNetContext));
			this.MapCommand("MODIFY_WORKERS", new ModifyWorkersCommand(baseNetContext));
			this.MapCommand("HARVEST", new HarvestCommand(baseNetContext));
			this.MapCommand("DISBAND_MILITARY_UNITS", new DisbandMilitaryUnitsCommand(baseNetContext));
			this.MapCommand ("SYNC", new SyncCommand ());
			this.MapCommand("STATIC_SYNC", new StaticSyncCommand(baseNetContext));
			this.MapCommand("GET_STATIC_GRID", new GetStaticGridCommand(baseNetContext));
			this.MapCommand("GET_GRID", new GetGridCommand(baseNetContext));
			this.MapCommand("STATIC_BUFF", new StaticBuffSyncCommand(baseNetContext));
			this.MapCommand("RELOCATE_KINGDOM_TILE", new RelocateKingdomTileCommand(baseNetContext));
			this.MapCommand("CREATE_BATTLE", new CreateBattleCommand(baseNetContext));
			this.MapCommand("GET_BATTLE_REPORTS", new GetBattleResultsCommand(baseNetContext));
			this.MapCommand("MARK_BATTLE_REPORTS", new MarkBattleResultsCommand(baseNetContext));
			this.MapCommand("GET_PENDING_BATTLES", new GetPendingBattlesCommand(baseNetContext));
			this.MapCommand("GET_MARKET_PRICES", new GetMarketPricesCommand(baseNetContext));
			this.MapCommand("BUY_SILVER", new BuySilverCommand(baseNetContext));
			this.MapCommand("SELL_SILVER", new SellSilverCommand(baseNetContext));
			this.MapCommand("UPDATE_SQUAD", new UpdateArmyCommand(baseNetContext));
			this.MapCommand("UPDATE_DEFENSES", new UpdateDefensesCommand(baseNetContext));
			this.MapCommand("CLAIM_REWARD", new ClaimRewardCommand(baseNetContext));
			this.MapCommand("GET_PUBLIC_PATHS", new GetPublicPathsCommand(baseNetContext));
			this.MapCommand("UPDATE_SIGIL", new UpdateSigilCommand(baseNetContext));
			this.MapCommand("activate_cmd", new ActivateCommanderCommand(baseNetContext));
			this.MapCommand("deactivate_cmd", new DeactivateCommanderCommand(baseNetContext));
			this.MapCommand("set_army_n", new SetArmyNameCommand(baseNetContext));
			this.MapCommand("unl_cmd", new UnlockCommanderCommand(baseNetContext));
			this.MapCommand(EventTypes.CONQUER_RESOURCE_TILE.ToString(), new ConquerResourceTileCommand(baseNetContext));
			this.MapCommand("ACKNOWLEDGE_NOTIFICATION", new AcknowledgeNotificationCommand(baseNetContext));
			this.MapCommand("GET_ADDITIONAL_REPORT_DATA", new GetAdditionalDataCommand());
			this.MapCommand("heal_army", new HealArmyCommand(baseNetContext));
			this.MapCommand("speedup_healing", new SpeedupHealingCommand(baseNetContext));
			this.MapCommand("rc_cmd", new RecallCommanderCommand(baseNetContext));
			this.MapCommand("buy_xp", new BuyCommanderXpCommand(baseNetContext));
			this.MapCommand("unl_q_slot", new UnlockQueueSlotCommand(baseNetContext));
			this.MapCommand("BUY_RES", new BuyResourcesCommand(baseNetContext));
			this.MapCommand("REPAIR_WALL", new RepairWallCommand(baseNetContext));
			this.MapCommand("ALLIANCE_MODIFY", new ModifyAllianceCommand(baseNetContext));
			this.MapCommand("CONQUER_SHRINE_TILE", new ConquerShrineTileCommand(baseNetContext));
			this.MapCommand("cmd_info", new CommanderInfoCommand(baseNetContext));
			this.MapCommand("async", new AsyncTaskCommand(baseNetContext));
			this.MapCommand("awk_async", new AwkTaskCommand(baseNetContext));
			this.MapCommand("s_async", new SpeedupTaskCommand(baseNetContext));
			this.MapCommand("SKIP_TUTORIAL", new SkipTutorialCommand(baseNetContext));


			this.Services.RegisterModelService(ServiceType.PVE_SERVICE, new PveService(this));
			// Each InfoService pairs a request name and a response name with the command that
			// performs the request.
			this.Services.RegisterModelService(ServiceType.KINGDOM_INFO_SERVICE, new InfoService<Model.KingdomInfo.KingdomInfo>(this, "GET_KINGDOM_INFO", "GET_KINGDOM_INFO_RESPONSE", new GetKingdomInfoCommand(baseNetContext)));
			this.Services.RegisterModelService(ServiceType.ALLIANCE_INFO_SERVICE, new InfoService<Model.Info.AllianceInfo>(this, "GET_ALLIANCE_INFO", "GET_ALLIANCE_INFO_RESPONSE", new GetAllianceInfoCommand(baseNetContext)));
			this.Services.RegisterModelService(ServiceType.SHRINE_INFO_SERVICE, new InfoService<Model.Info.ShrineInfo>(this, "GET_SHRINE_INFO", "GET_SHRINE_INFO_RESPONSE", new GetShrineInfoCommand(baseNetContext)));
			this.Services.RegisterModelService(ServiceType.RESOURCE_TILE_INFO_SERVICE, new InfoService<Model.Info.ResourceTileInfo>(this, "GET_RESOURCE_TILE_INFO", "GET_RESOURCE_TILE_INFO_RESPONSE", new GetResourceTileInfoCommand(baseNetContext)));
			this.Services.RegisterModelService(ServiceType.INFO_AGGREGATOR_SERVICE, new InfoAggregratorService(this));

			this.Services.RegisterModelService(ServiceType.SCOUTING_SERVICE, new ScoutingService(this));
			this.Services.RegisterModelService(ServiceType.RESOURCE_TILE_SERVICE, new ResourceTilesService(this));
			this.Services.RegisterModelService(ServiceType.SHRINE_TILE_SERVICE, new ConquerableTileService(this));
			Services.RegisterModelService(ServiceType.BUFF_SERVICE, new BuffService(this));
		}

		private void InitModels()
		{
			// Removing before adding keeps each parser attached once, even if InitModels runs more
			// than once.
			this.PreParsers -= ModelParse.ParseBattleCompleteNotifications;
			this.PreParsers += ModelParse.ParseBattleCompleteNotifications;
			
			this.ModelParsers -= ModelParse.ParseKingdomModel;
			this.ModelParsers += ModelParse.ParseKingdomModel;
			
			this.ModelParsers -= ModelParse.ParseDistrictsModel;
			this.ModelParsers += ModelParse.ParseDistrictsModel;
			
			this.ModelParsers -= ModelParse.ParseResourcesModel;
			this.ModelParsers += ModelParse.ParseResourcesModel;
			
			this.ModelParsers -= ModelParse.ParseMilitaryModel;
			this.ModelParsers += ModelParse.ParseMilitaryModel;
			
			this.ModelParsers -= ModelParse.ParseTargetsModel;
			this.ModelParsers += ModelParse.ParseTargetsModel;
			
			this.ModelParsers -= ModelParse.ParseTaskQueueModel;
			this.ModelParsers += ModelParse.ParseTaskQueueModel;
			
			this.ModelParsers -= ModelParse.ParsePendingBattlesModel;
			this.ModelParsers += ModelParse.ParsePendingBattlesModel;
			
			this.ModelParsers -= ModelParse.ParseBattleResultsModel;
			this.ModelParsers += ModelParse.ParseBattleResultsModel;

			PostParsers -= ModelParse.ParseNotificationModel;
			PostParsers += ModelParse.ParseNotificationModel;
		}

		public override void Update ()
		{
			// ServerSync exists only after SetupGame, so earlier calls skip it.
			if (_serverSync != null)
			{
				_serverSync.Update();
			}
			// Chat is pumped on every call. If SetupChat has not run, the null ChatService throws,
			// and the catch logs it as an error instead of stopping Update.
			try {
				ChatService.Pump ();
			} catch (Exception e) {
				Logger.LogCommand(LogLevel.ERROR, string.Format("Error pumping the chat server {0}", e));
			}
		}

		private IDateTimeFactory dateTimeFactory = null;
		private IWWWFactory wwwFactory = null;
		private ICoroutineStarter _coroutineStarter = null;
		/// <summary>
		/// Null until SetupChat assigns it. Every chat method here dereferences it.
		/// </summary>
		private IChatService ChatService;
		private string _accountsServerAddress;
		private string _platformServicesServerAddress;
		private string _gameServerAddress;
		private string _chatServerAddress;
		private string _paymentsServerAddress;
		private ServerSync _serverSync;
		private Dictionary<LogContextType, Dictionary<LogLevel, List<string>>> _logs = new Dictionary<LogContextType, Dictionary<LogLevel, List<string>>>();
		private string _lastSceneName;
	}
}
