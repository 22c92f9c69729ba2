/*
 * Lazily created MonoBehaviour that lives across scene loads and owns the client's managers, which
 * are built together in Awake and exposed through getters. Instance creates the object, which runs
 * Awake, then adds helper components and hands it to the context; from the first OnApplicationQuit
 * on it returns null. Each frame Update drives the screen manager, the context sync, the Android
 * back key and the tutorial. Unity and logger messages are collected into capped stacks that the
 * debug console drawn in OnGUI shows. The static timing helpers and the map navigation helpers
 * need no instance, apart from the scene loads they request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belvevik.Kotr;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Services;
using UnityEngine;
using Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Kotr.Utility.CrossPlatform;
using Belvevik.Kotr.View.Chat.Mediators;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.CrossPlatform;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.Client;
using Belvevik.StateManager.Client.Events;
using Chartboost;
using Belvevik.Kotr.Services.Tutorial;
using Belvevik.StateManager;
using Belvevik.StateManager.Manager;
using Belvevik.StateManager.API;

namespace Belvevik.Kotr.Services {
	public class ClientSingleton : MonoBehaviour
	{
		#region Timing and Profiling. 

		/// <summary>
		/// One captured Unity log message with its stack trace, log type and the
		/// realtimeSinceStartup value at the moment it was built.
		/// </summary>
		public class ConsoleData 
		{
			public string name;
			public string stack;
			public LogType type;
			public float time;

			public ConsoleData (string name, string stack, LogType type) 
			{
				this.name = name;
				this.stack = stack;
				this.type = type;
				this.time = Time.realtimeSinceStartup;
			}
		}

		/// <summary>
		/// Plain timing marks keyed by the time they were added, kept in ascending key order so
		/// OnGUI lists them oldest first.
		/// </summary>
		static SortedDictionary<float, string> s_timings = new SortedDictionary<float, string>();

		/// <summary>
		/// Names starting with "Profile" drive the profiler; any other name is stored as a plain
		/// timing mark. For example "Profile Load" opens or reopens the "Load" entry and counts a
		/// call, and a later "Profile end" closes it and adds the elapsed seconds to its total.
		/// </summary>
		public static void AddTiming(string name)
		{ 
			if(name.StartsWith("Profile"))
			{
				string funcName = name.Replace("Profile ", string.Empty);
				// Any text after "end" is ignored: the open entry with the latest start time is
				// closed, so nested profiles close innermost first. Closed entries have startTime
				// 0, so they are never chosen while another entry is open.
				if(funcName.StartsWith("end"))
				{
					ProfileTiming timing = null;
					float longestStartTime = 0.0f;
					foreach(ProfileTiming t in s_ProfileTimings.Values)
					{
						if(t.startTime > longestStartTime)
						{
							longestStartTime = t.startTime;
							timing = t;
						}
					}
					if(timing != null)
					{
						timing.totalTime += Time.realtimeSinceStartup - timing.startTime;
						timing.startTime = 0.0f;
					}
				}
				else 
				{
					if(s_ProfileTimings.ContainsKey(funcName))
					{
						s_ProfileTimings[funcName].startTime = Time.realtimeSinceStartup;
						s_ProfileTimings[funcName].calls++;
					}
					else 
					{
						// The first start of a name creates its entry with one call already
						// counted.
						s_ProfileTimings.Add(funcName, new ProfileTiming() { calls = 1, startTime = Time.realtimeSinceStartup});
					}

				}
			}
			else 
			{
				float t = Time.realtimeSinceStartup;

				// Two marks taken at the same realtimeSinceStartup value share one key, and their
				// names are joined with " + ".
				if(!s_timings.ContainsKey(t))
				{
					s_timings.Add(t, name);
				}
				else 
				{
					s_timings[t] = s_timings[t] + " + " + name;
				}
			}
		}

        Vector2 _scrollPos = new Vector2(0,0);
        Rect _windowRect = new Rect(-12, -12, 850, 540);
        /// <summary>
        /// Draws the debug overlays: sigil manager output when its debug flag is on, plain timings,
        /// profile totals, and the memory and log console while its log is enabled.
        /// </summary>
        void OnGUI()
        {
		    if (_sigilManager != null)
            {
			if (_sigilManager.DebugEnabled)
			{
				List<string> sigilManagerStrings = _sigilManager.GetDebugOutput();
				string sigilManagerOutput = string.Empty;
				foreach (string s in sigilManagerStrings)
				{
					sigilManagerOutput += s + "\n";
				}
				GUI.Box(new Rect(100, 100, 900, 650), sigilManagerOutput);
			}
            }

            if (s_timings.Count > 0)
            {
                string timingString = string.Empty;
                bool first = false;
                float lastTime = 0.0f;
                foreach (float t in s_timings.Keys)
                {
                    string timeString = s_timings[t];
                    // The first line shows only the absolute time; every later line also shows the
                    // gap to the one before it, so keys 1.0 and 1.25 give "1.2500 = [+0.2500]
                    // name".
                    if (!first)
                    {
                        timingString += "" + t.ToString("F4") + " = " + timeString + "\n";
                    }
                    else
                    {
                        float f = t - lastTime;
                        timingString += "" + t.ToString("F4") + " = [+" + f.ToString("F4") + "] " + timeString + "\n";
                    }
                    first = true;
                    lastTime = t;
                }

                GUI.skin.box.alignment = TextAnchor.UpperLeft;
                GUI.Box(new Rect(200, 100, 400, 650), timingString);
                if (GUI.Button(new Rect(10, 10, 100, 20), "Clear"))
                {
                    ClearTimings();
                }
            }

            if (s_ProfileTimings.Count > 0)
            {
                string profileString = string.Empty;

                foreach (string s in s_ProfileTimings.Keys)
                {
                    ProfileTiming timing = s_ProfileTimings[s];
                    profileString += s + " : [" + timing.calls + "] time: " + timing.totalTime.ToString("F4") + "\n";
                }
                GUI.skin.box.alignment = TextAnchor.UpperLeft;
                GUI.Box(new Rect(650, 100, 300, 650), profileString);
            }

            // The console reads and writes the MemoryUsageTool flags directly, so each toggle
            // takes effect on the next GUI pass.
            if (_memoryUsage != null && _memoryUsage.LogEnabled)
            {
                UnityScreenCoordsUtils.ScaleUpUIMatrix();
                GUI.skin.verticalScrollbar.fixedWidth = 40;
                GUI.skin.verticalScrollbarThumb.fixedWidth = 40;
                GUI.Box(_windowRect, string.Empty);
                GUI.Box(_windowRect, string.Empty);

                GUILayout.BeginHorizontal();
                _memoryUsage.ShowInfo = GUILayout.Toggle(_memoryUsage.ShowInfo, "Show Info", "Button");
                _memoryUsage.ShowWarning = GUILayout.Toggle(_memoryUsage.ShowWarning, "Show Warning", "Button");
                _memoryUsage.ShowError = GUILayout.Toggle(_memoryUsage.ShowError, "Show Errors", "Button");
                // Warnings are stored in UnityLogInfo together with plain logs, so showing either
                // clears that stack, while errors have their own stack.
                if (GUILayout.Button("Clear Log"))
                {
                    if (_memoryUsage.ShowError)
                    {
                        UnityLogErrors.Clear();
                    }
                    if (_memoryUsage.ShowInfo || _memoryUsage.ShowWarning)
                    {
                        UnityLogInfo.Clear();
                    }
                }
                _memoryUsage.LogEnabled = GUILayout.Toggle(_memoryUsage.LogEnabled, "Close Console", "Button");
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                _memoryUsage.ShowTexturesBreakdown = GUILayout.Toggle(_memoryUsage.ShowTexturesBreakdown, "Show Textures", "Button");
                _memoryUsage.ShowAudioClipsBreakdown = GUILayout.Toggle(_memoryUsage.ShowAudioClipsBreakdown, "Show Audio", "Button");
                _memoryUsage.ShowObjectsBreakdown = GUILayout.Toggle(_memoryUsage.ShowObjectsBreakdown, "Show Objects", "Button");
                _memoryUsage.ShowMediatorsBreakdown = GUILayout.Toggle(_memoryUsage.ShowMediatorsBreakdown, "Show Mediators", "Button");
                _memoryUsage.ShowNotCurrentlyActiveMediators = GUILayout.Toggle(_memoryUsage.ShowNotCurrentlyActiveMediators, "Show inactive mediators", "Button");
                GUILayout.EndHorizontal();

                _scrollPos = GUILayout.BeginScrollView(_scrollPos, GUILayout.Width(825), GUILayout.Height(450));
                GUILayout.Label(_memoryUsage.LogUsage());
                GUILayout.EndScrollView();

                // UICamera stays disabled while the console is open; when "Close Console" clears
                // LogEnabled in this pass, this line turns it back on, because the block is
                // skipped on later passes.
                Camera.main.GetComponent<UICamera>().enabled = !_memoryUsage.LogEnabled;
            }
		}

		/// <summary>
		/// Profile entry: calls counts starts, totalTime sums closed intervals in seconds, and
		/// startTime is 0 while the entry is not open.
		/// </summary>
		class ProfileTiming
		{
			public int calls;
			public float totalTime;
			public float startTime;
		}

		static Dictionary<string, ProfileTiming> s_ProfileTimings = new Dictionary<string, ProfileTiming>();

		public static void ClearTimings() 
		{
			s_timings.Clear();
			s_ProfileTimings.Clear();
		}

		#endregion
		TransitionManager _transitionManager;
		PopupPanelsManager _popupPanelsManager;
		VolumeOverridesManager _volumeOverridesManager;
		AssetBundleManager _assetBundleManager;
		AppVersionManager _appVersionManager;
		AudioManager _audioManager;
		UiModel _uiModel;
		UIStateManager _uiStateManager;
		TutorialManager _tutorialManager;

		/// <summary>
		/// Set in Awake and cleared in OnApplicationQuit; Instance rebuilds it when it is null
		/// while the application is playing.
		/// </summary>
		private static ClientSingleton instance;

		#region ManagersAfterSplashScreen
		UIStateManagerPlugin _stateManagerPlugin;
		SigilManager _sigilManager;
		SettlementBuildingsManager _settlementBuildingManager;
		MetricsManager _metricsManager;
		ScreenManager _screenManager;

		AdvertManager _advertManager;
		SwearFilter _swearFilter;
		#endregion

		MemoryUsageTool _memoryUsage;

		//KOTRCHAT
		public Stack<ConsoleData> UnityLogInfo;
		public Stack<ConsoleData> UnityLogErrors;
		public FixedSizeQueue<ChatAction> ChatLog;
		public FixedSizeQueue<ChatAction> PrivateMessageLog;
		public FixedSizeQueue<ChatAction> AllianceChatLog;
		public FixedSizeQueue<ChatAction> GlobalChatLog;
		public List<string> ChatMuteList;
		/// <summary>
		/// Capacity of each of the four chat queues; it is read only in Awake, so a change made
		/// later does not resize them.
		/// </summary>
		public int MaxChatMessagesKept = 40;  //Maximum number of messages to keep in log

		float _pingInitTime;
		GameConfig _gameConfig;
		bool _settlementHasBeenLoaded;

		static bool _isAwoken = false;
		/// <summary>
		/// Kept static so the shutdown state still holds once the object itself is gone, which
		/// stops Instance from building a new object during quit.
		/// </summary>
		private static bool _isShuttingDown = false;
		private static bool _chatDisconnectStarted = false;

		public static ClientSingleton Instance
		{
			get
			{
				// HACK why more than one OnApplicationQuit is running when hitting "Back" button and exit
				// in Android 4.3+?
				// Sometimes ClientSingleton.OnDestroy is not invoked, so we must use a static flag instead. 
				if (_isShuttingDown) return null;

				// Outside play mode Instance returns the existing value, possibly null, and never
				// creates an object.
				if (Application.isPlaying && instance == null) {
					instance = new GameObject("ClientSingleton").AddComponent<ClientSingleton>();
					KotrContext.Instance.CoroutineStarter = instance.gameObject.AddComponent<CrossPlatformCoroutineStarter> ();
					instance.gameObject.AddComponent<SceneSwitchSpinner>();
					instance.AdvertManager.SetChartBoostManager(instance.gameObject.AddComponent<Chartboost.CBManager>());
					instance.AudioManager.CreateRequiredComponents(instance.gameObject);
					instance.gameObject.AddComponent<LocalNotificationManager>();

					// Keeps the object, its managers and the helper components added above alive
					// across scene loads.
					DontDestroyOnLoad(instance);
				}
				return instance;
			}
		}

		/// <summary>
		/// Runs inside Instance's AddComponent, before Instance has returned: the instance is set
		/// first so that the managers created here can already reach it.
		/// </summary>
		void Awake()
		{
			instance = this;
			_isAwoken = true;

			// The log stacks and chat queues are built before the log callback is registered, so
			// HangleUnityLog never sees them null.
			UnityLogInfo = new Stack<ConsoleData>();
			UnityLogErrors = new Stack<ConsoleData>();
			ChatLog = new FixedSizeQueue<ChatAction>(MaxChatMessagesKept);
			PrivateMessageLog = new FixedSizeQueue<ChatAction>(MaxChatMessagesKept);
			AllianceChatLog = new FixedSizeQueue<ChatAction>(MaxChatMessagesKept);
			GlobalChatLog = new FixedSizeQueue<ChatAction>(MaxChatMessagesKept);
			ChatMuteList = new List<string>();
			Application.RegisterLogCallback(HangleUnityLog);
			// Covers every logger context from UI up to, but not including, END, so logger output
			// reaches the Unity console and, through the callback above, the log stacks.
			for (LogContextType context = LogContextType.UI; context < LogContextType.END; context++)
			{
				LogContext.Instance.LoggerFactory.GetLogger(context).Register(UnityConsoleLogHandler);
			}

			_transitionManager = new TransitionManager();
			_popupPanelsManager = new PopupPanelsManager();
			_assetBundleManager = new AssetBundleManager(this);
			_appVersionManager = new AppVersionManager();
			_audioManager = new AudioManager();
			_uiModel = new UiModel();
			LanguageManager = new LanguageManager();
			MaintenanceManager = new MaintenanceManager();
			_memoryUsage = new MemoryUsageTool();

			// The plugin gets the asset bundle manager before its hooks start, which is why that
			// manager is built first; the UI state manager is fetched after the hooks and is null
			// if the context returns another implementation.
			_stateManagerPlugin = new UIStateManagerPlugin();
			_stateManagerPlugin.AssetManager = _assetBundleManager;
			_stateManagerPlugin.InitStateManagerAppHooks();
			_uiStateManager = UIStateManagerContext.Instance.UIStateManager() as UIStateManager;
			// Reading GameConfig here loads the configuration if nothing has loaded it yet.
			_tutorialManager = new TutorialManager(GameConfig);
			_tutorialManager.SetUIStateManager(_uiStateManager);

			_sigilManager = new SigilManager();
			_settlementBuildingManager = new SettlementBuildingsManager();
			_screenManager = new ScreenManager();
			_advertManager = new AdvertManager();
			_swearFilter = new SwearFilter();

			// Removed again in OnDestroy.
			ClientSingletonEvents.ReloadEventTriggered += HandleReloadTriggered;
		}

		/// <summary>
		/// Runs its body at most once: it starts the chat disconnect once, destroys the object
		/// after a 3 second delay and clears instance, after which Instance returns null.
		/// </summary>
		void OnApplicationQuit()
		{
			if (!_isShuttingDown)
			{
				_isShuttingDown = true;
				if (!_chatDisconnectStarted && KotrContext.Instance != null)
				{
					KotrContext.Instance.DisconnectChat();
					_chatDisconnectStarted = true;
				}
				Destroy(instance.gameObject, 3f);
				instance = null;
			}
		}

		/// <summary>
		/// Asserts, errors and exceptions go to UnityLogErrors, every other type to UnityLogInfo;
		/// each stack is kept to at most 100 entries.
		/// </summary>
		void HangleUnityLog(string name, string stack, LogType type)
		{
			if (type == LogType.Assert || type == LogType.Error || type == LogType.Exception)
			{
				if (UnityLogErrors.Count >= 100)
				{
					UnityLogErrors.Pop();
				}
				UnityLogErrors.Push(new ConsoleData(name, stack, type));
			}
			else
			{
				if (UnityLogInfo.Count >= 100)
				{
					UnityLogInfo.Pop();
				}
				UnityLogInfo.Push(new ConsoleData(name, stack, type));
			}
		}

		/// <summary>
		/// Undoes the reload subscription made in Awake and the close-app subscription made in
		/// LevelWasLoaded.
		/// </summary>
		void OnDestroy()
		{
			ClientSingletonEvents.ReloadEventTriggered -= HandleReloadTriggered;
			UIStateManagerEvents.OnScreenHistoryCloseAppDelegate -= OnCloseAppEvent;
		}

		public void ShowLeaderboards()
		{
			Social.ShowLeaderboardUI();
		}

		public void ShowAchievements()
		{
			Social.ShowAchievementsUI();
		}

		/// <summary>
		/// Builds the metrics manager only once, using the accounts server address from
		/// KotrContext, and passes it to the tutorial manager; later calls do nothing.
		/// </summary>
		public void SetupMetricsManager()
		{
			if (_metricsManager == null)
			{
				_metricsManager = new MetricsManager(this, KotrContext.Instance.AccountsServerAddress);
				_tutorialManager.SetMetricsManager(_metricsManager);
			}
		}

		/// <summary>
		/// Handles the close-app request from the screen history: nothing happens on server select
		/// or, outside dynamic loading, before the tutorial is complete; the world map returns to
		/// the settlement, and anything else asks the user to confirm quitting.
		/// </summary>
		void OnCloseAppEvent()
		{
            string loadedLevelName = Application.loadedLevelName;
            if (loadedLevelName.Equals("serverselect"))
            {
                return;
            }
            if (!loadedLevelName.Equals("dynamicloading") && !TutorialManager.TutorialComplete)
            {
                return;
            }

			//if we are on the worldmap, go to the settlement
			GameObject UIRoot = GameObject.FindGameObjectWithTag("UIRoot");
			if (UIRoot != null)
			{
				SceneGOManager sceneGOManager = UIRoot.GetComponent<SceneGOManager>();
				// Only a UIRoot object with a SceneGOManager whose current name is "worldmap"
				// takes the settlement route.
				if (sceneGOManager != null && sceneGOManager.CurrentName.Equals("worldmap"))
				{
					TransitionManager.LoadScene("settlement", false);
					return;
				}
			}
			
			Utilities.ShowAlert(Alert.AlertType.confirmOrCancel, L10NUtils.Localize("close_app_title"), L10NUtils.Localize("close_app_text"), OnCloseAppDialogResult);
		}
		
		void OnCloseAppDialogResult(Alert.Action action)
		{
			if (action == Alert.Action.confirmed)
			{
				Application.Quit();
			}
		}



		/// <summary>
		/// Clears the account details when the accounts service is registered, then loads the
		/// dynamic loading scene.
		/// </summary>
		void HandleReloadTriggered()
		{
			IAccountsService accountsService = (IAccountsService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.ACCOUNTS_SERVICE);
			if (accountsService != null)
			{
				accountsService.ResetAccountDetails();
			}

			Instance.TransitionManager.LoadScene("dynamicloading", false);
		}

		void Update()
		{
			// The screen manager and the tutorial are ticked every frame, while the context update
			// waits until ServerSync exists.
			_screenManager.Update();

			// Once the game is set up, the context sends the server sync's due and periodic syncs
			// and pumps the chat.
			if (KotrContext.Instance.ServerSync != null)
			{
				KotrContext.Instance.Update();
			}

			// back button
			if (Application.platform == RuntimePlatform.Android)
			{
				// On Android the Escape key stands for the back button, and releasing it is passed
				// to the advert manager.
				if (Input.GetKeyUp(KeyCode.Escape))
				{
					_advertManager.BackPressed();
				}
			}

			_tutorialManager.TickTutorial();
		}
	
		public void PushNotifcationReceived(string jsonUserInfoString)
		{
			Logger.LogUi(LogLevel.INFO, "ClientSingleton::PushNotifcationReceived " + jsonUserInfoString);
		}

		/// <summary>
		/// Maps logger levels to Unity output: WARN is shown only for the UI context, FATAL and
		/// ERROR always as errors, DEBUG only when GameConfig.IsDebug is set, and every other level
		/// as a plain log.
		/// </summary>
		public void UnityConsoleLogHandler(string logMessage, LogLevel logLevel, LogContextType logContext)
		{
			switch (logLevel)
			{
				case LogLevel.WARN:
					if (logContext == LogContextType.UI)
					{
						Debug.LogWarning(logMessage);
					}
					break;
				case LogLevel.FATAL:
				case LogLevel.ERROR:
					Debug.LogError(logMessage);
					break;
				case LogLevel.DEBUG:
					if (GameConfig.IsDebug)
					{
						Debug.Log(logMessage);
					}
					break;
				default:
					Debug.Log(logMessage);
					break;
			}
		}

		/// <summary>
		/// Loads the client config and the volume overrides from the asset bundle manager; a
		/// missing asset is logged as fatal and leaves that part unchanged, so
		/// VolumeOverridesManager stays null without the volumes file.
		/// </summary>
		public void LoadAssets()
		{
			TextAsset clientConfigStaticResource = Instance.AssetBundleManager.ResourcesLoad("client-config") as TextAsset;
			if (null != clientConfigStaticResource)
			{
				// OnDoWork parses the text passed to DoWorkAsync and hands the config back through
				// dt, and OnCompleteByCallerContext receives that object and passes it to UiModel.
				DigitThread thread = new DigitThread();
				thread.OnDoWork += (object arg, ref object dt) => {
					var config = Services.ClientConfig.ClientConfig.FromJson(new JsonNode((string)arg));
					dt = config;
				};
				thread.OnCompleteByCallerContext += (obj) => {
					var config = (Services.ClientConfig.ClientConfig)obj;
					_uiModel.UpdateConfig(config);
				};
				thread.DoWorkAsync(clientConfigStaticResource.text);
			}
			else
			{
				Logger.LogUi(LogLevel.FATAL, "ClientSingleton::LoadAssets() client-config NULL");
			}

			// Unlike the client config, the volumes file is parsed right here within this call.
			TextAsset volumesJsonFile = Instance.AssetBundleManager.LoadAsset("text/volumes", typeof(TextAsset)) as TextAsset;
			if (null != volumesJsonFile)
			{
				_volumeOverridesManager = VolumeOverridesManager.FromJson(new JsonNode(volumesJsonFile.text));
			}
			else
			{
				Logger.LogUi(LogLevel.FATAL, "ClientSingleton::LoadAssets() volumesJsonFile NULL");
			}
		}

		/// <summary>
		/// With no map loaded, the world map scene is loaded with the track command; when the
		/// position lies in the current grid the map tracks the path at once; otherwise the
		/// arguments are set on the transition manager and the map pans to the position.
		/// </summary>
		public static void TrackOnPath(string pathId, MapPoint currentPosition = null) 
		{
			GameObject mapManagerObj = GameObject.FindGameObjectWithTag("MapManager");
			
			Dictionary<string, object> args = new Dictionary<string, object>();
			args["command"] = WorldMapManager.TRACK_ON_PATH_CMD;
			args["trackpath"] = pathId;
			
			
			if(mapManagerObj == null)
			{
                if (currentPosition != null)
				{
					args["goto"] = currentPosition;			
				}
				Instance.TransitionManager.LoadSceneWithArgs("worldmap", false, args, true);
			}
			else if (currentPosition != null && WorldMapManager.IsPointInCurrentGrid(currentPosition))
			{
				mapManagerObj.GetComponent<WorldMapManager>().TrackPath(pathId);
			}
			else
			{
				//we're on the map but the path is in a different area of the map: force the args and pan there
				if (currentPosition != null)
				{
					args["goto"] = currentPosition;
				}

				// Sets the arguments without loading a scene, so the map already on screen still
				// finds the track command after panning.
				Instance.TransitionManager.ForceSetSceneArgs(args);
				mapManagerObj.GetComponent<WorldMapManager>().PanToAnyRealmTile(currentPosition);
			}
		}

		public static void ShowMapPoint(MapPoint location)
		{
			GameObject mapManagerObj = GameObject.FindGameObjectWithTag("MapManager");
			
			if (mapManagerObj == null)  //Map not loaded, load it and send request
			{
				Dictionary<string, object> args = new Dictionary<string, object>();
				args["command"] = WorldMapManager.SHOW_MAP_POINT_CMD;
				args["goto"] = location;
				Instance.TransitionManager.LoadSceneWithArgs("worldmap", false, args, true);
			}
			else  //Map already loaded, just pan to the correct spot
			{
				WorldMapManager mapManager = mapManagerObj.GetComponent<WorldMapManager>();
				mapManager.PanToAnyRealmTile(location);
			}
		} 
	
		/// <summary>
		/// Follows the same load-or-act pattern as ShowMapPoint, also passing the target id.
		/// </summary>
		public static void OpenAttackScreen(string targetId, MapPoint location)
		{
			GameObject mapManagerObj = GameObject.FindGameObjectWithTag("MapManager");
			
			if (mapManagerObj == null)  //Map not loaded, load it and send request
			{
				Dictionary<string, object> args = new Dictionary<string, object>();
				args["command"] = WorldMapManager.OPEN_ATTACK_SCREEN_CMD;
				args["goto"] = location;
				args["target"] = targetId;
				Instance.TransitionManager.LoadSceneWithArgs("worldmap", false, args, true);
			}
			else  //Map already loaded, open the attack screen directly
			{
				WorldMapManager mapManager = mapManagerObj.GetComponent<WorldMapManager>();
				mapManager.OpenAttackScreen(targetId, location);
			}
		}
	
		#region Getters and Setters
		public TransitionManager TransitionManager
		{
			get { return _transitionManager; }
		}

		public string KotrVersion { get; set; }

		public string KotrBundleVersion { get; set; }

		/// <summary>
		/// Loaded on first read and cached; Awake reads it when building the tutorial manager.
		/// </summary>
		public GameConfig GameConfig
		{
			get
			{
				if (_gameConfig == null)
				{
					_gameConfig = GameConfig.LoadConfig();
				}

				return _gameConfig;
			}
		}

		public PopupPanelsManager PopupPanelsManager
		{
			get
			{
				return _popupPanelsManager;
			}
		}

		public UiModel UiModel
		{
			get { return _uiModel; }
		}

		public VolumeOverridesManager VolumeOverridesManager
		{
			get { return _volumeOverridesManager; }
		}

		public AssetBundleManager AssetBundleManager
		{
			get { return _assetBundleManager; }
		}

		public AppVersionManager AppVersionManager
		{
			get { return _appVersionManager; }

			protected set { _appVersionManager = value; }
		}

		public LanguageManager LanguageManager { get; protected set; }
		public MaintenanceManager MaintenanceManager { get; protected set; }

		public AudioManager AudioManager
		{
			get { return _audioManager; }
		}

		public IUIStateManager UIStateManager
		{
			get { return _uiStateManager; }
		}

		public TutorialManager TutorialManager
		{
			get { return _tutorialManager; }
		}

		public SigilManager SigilManager
		{
			get { return _sigilManager; }
		}

		public SettlementBuildingsManager SettlementBuildingsManager
		{
			get { return _settlementBuildingManager; }
		}
		
		public AdvertManager AdvertManager
		{
			get { return _advertManager; }
		}
		
		public MetricsManager MetricsManager
		{
			get { return _metricsManager; }
		}
		
		public ScreenManager ScreenManager
		{
			get { return _screenManager; }
		}
		
		public SwearFilter SwearFilter
		{
			get { return _swearFilter; }
		}

        public MemoryUsageTool MemoryUsage {
            get { return _memoryUsage; }
        }

		public bool GooglePlayActivated { get; set; }

		public bool SettlementHasBeenLoaded
		{
			get { return _settlementHasBeenLoaded; }

			// The value assigned is ignored: the first assignment, even of false, marks the
			// settlement as loaded, and later ones do nothing. The funnel event needs the metrics
			// manager, so SetupMetricsManager must have run before the first assignment.
			set
			{
				if (!_settlementHasBeenLoaded)
				{
					_settlementHasBeenLoaded = true;
					if (_metricsManager.IsFTE())
					{
						_metricsManager.SendFunnelEvent("fte_p02", "settlement_loaded");
					}
					Logger.LogUi(LogLevel.INFO, "First Load of Settlement this session");
				}
			}
		}
		#endregion

		/// <summary>
		/// Passes the new level to the language, transition and audio managers and rebuilds the UI
		/// state scene cache under this object's transform.
		/// </summary>
		public void LevelWasLoaded(int level)
		{
			LanguageManager.LevelWasLoaded(level);
			_transitionManager.LevelWasLoaded(level);
			_audioManager.LevelWasLoaded(level);
			_uiStateManager.SetupSceneCache(gameObject.transform);
			_stateManagerPlugin.SetupBackgroundClickListener();
			UIStateManagerEvents.OnScreenHistoryCloseAppDelegate -= OnCloseAppEvent;
			// Removing the handler before adding it keeps exactly one subscription however many
			// levels load.
			UIStateManagerEvents.OnScreenHistoryCloseAppDelegate += OnCloseAppEvent;
		}
	}
}
