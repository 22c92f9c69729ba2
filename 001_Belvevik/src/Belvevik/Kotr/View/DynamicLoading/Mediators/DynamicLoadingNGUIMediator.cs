/*
 * Drives the loading and login screen by ticking a behaviour tree, built once in the constructor,
 * against a string-keyed blackboard of flags and values. Nothing is ticked until
 * HandleAssetInitRequest has received the endpoint config, set up the platform, chat and the other
 * managers, and switched _evaluateTree on. After that, each PeriodicUpdate ticks the root and then
 * pushes the UI state and progress that nodes stored during the tick. Every task node is handed
 * this mediator and reaches shared state through its blackboard and UI setter methods. NotifyError
 * records the first error in blackboard keys, and those keys gate the error branch that is listed
 * first in the tree.
 */
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Service;
using static Belvevik.Kotr.Events.Startup;
using Belvevik.Kotr.View.DynamicLoading.BehaviourTree;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Lumberjack;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model.Platform;
using System.Collections.Generic;
using System;

namespace Belvevik.Kotr.View.DynamicLoading.Mediators
{
    /// <summary>
    /// Implements IBehaviourTreeManager so that the nodes built in CreateTree can take this
    /// instance as their manager.
    /// </summary>
    public class DynamicLoadingNGUIMediator : BaseMediator, IBehaviourTreeManager
    {
        /// <summary>
        /// Which stage a load or login error came from. LLEA_NONE (0) is also the default of
        /// _errorArea, meaning no error has been recorded yet.
        /// </summary>
        public enum LoadLoginErrorArea
        {
            LLEA_NONE = 0,
            LLEA_VERSION = 1,
            LLEA_BUNDLES = 2,
            LLEA_ACCOUNT_DETECTION = 3,
            LLEA_LOGIN = 4
        }

        /// <summary>
        /// Blackboard keys. Most are preloaded in the constructor. ERROR_AREA_KEY, ERROR_TYPE_KEY
        /// and CLOUD_AVAILABLE_KEY are not, so a lookup of any of them yields null until something
        /// sets it.
        /// </summary>
        public const string ERROR_OCCURED_KEY = "load_error_occured";
        public const string ERROR_AREA_KEY = "load_error_area";
        public const string ERROR_TYPE_KEY = "load_error_type";

        public const string LANGUAGE_SELECTED_KEY = "load_language_selected";

        public const string SOCIAL_LOGIN_STARTED_KEY = "load_social_started";
        public const string SOCIAL_START_TIME_KEY = "load_social_start_time";
        public const string SOCIAL_LOGIN_COMPLETE_KEY = "load_social_completed";
        public const string SOCIAL_LOGIN_SUCCESSFUL_KEY = "load_social_successful";

        public const string ASSET_MANAGER_DONE_KEY = "load_asset_manager_done";

        public const string ACCOUNT_SELECTED_KEY = "load_account_selected";
        public const string CLOUD_HAS_ACCOUNT_DATA_KEY = "load_cloud_has_account_data";
        public const string CLOUD_AVAILABLE_KEY = "load_cloud_available";
        public const string CLOUD_FINISHED_KEY = "load_cloud_finished";
        public const string IS_EXISTING_ACCOUNT_KEY = "load_is_existing_account";

        public const string WEB_SESSION_ID_COMPLETED_KEY = "web_session_id_complete";
        public const string WEB_SESSION_ID_VALUE_KEY = "web_session_id_value";
        /// <summary>
        /// Holds an int, preloaded as 0. The first account-detection branch compares it with
        /// ClientError.ErrorType.SESSION_TOKEN_CHECK_FAILED cast to int.
        /// </summary>
        public const string ERROR_SUBTYPE_KEY = "load_error_subtype";
        public const string ERROR_MESSAGE_KEY = "load_error_message";

        public const string INTERACTIVE_STAGE_DONE_KEY = "load_interactive_done";
        /// <summary>
        /// When true, the pre-interactive branch marks itself done without the continue,
        /// new-account or manual screens, because each of those screens requires this key to be not
        /// true.
        /// </summary>
        public const string SKIP_INTERACTIVE_STAGE_KEY = "skip_interactive_stage";

        public const string HAS_MASTER_SESSION_KEY = "load_has_master_session";
        public const string SHOW_NEW_IF_NO_MASTER_SESSION_KEY = "load_show_new_if_no_master_session";

        public const string PRE_INTERACTIVE_DONE_KEY = "load_pre_interactive_done";
        public const string READY_FOR_GAME_SERVER_LOGIN_KEY = "load_ready_for_game_server_login";


        /// <summary>
        /// Manual login fields, preloaded as empty strings rather than null.
        /// </summary>
        public const string MANUAL_EMAIL_KEY = "load_manual_email_key";
        public const string MANUAL_PASSWORD_KEY = "load_manual_password_key";
        public const string MANUAL_USERNAME_KEY = "load_manual_username_key";

        /// <summary>
        /// Passed to the retry nodes around GetMasterId, GetInstanceAccountName and the first
        /// CreateMasterSessionEx call. All three keys are preloaded as false.
        /// </summary>
        public const string FORCE_RESET_MASTER_SESSION_CHECK = "load_force_reset_master_session_check";
        public const string FORCE_RESET_MASTER_ID_CHECK = "load_force_reset_master_id_check";
        public const string FORCE_RESET_INSTANCE_ACCOUNT_CHECK = "load_force_reset_instance_account_check";

        public const string CONTINUE_BUTTON_CLICKED_KEY = "load_continue_clicked";
        public const string NEW_BUTTON_CLICKED_KEY = "load_new_clicked";
        public const string ACCOUNTS_BUTTON_CLICKED_KEY = "load_accounts_clicked_key";

        public const string MANUAL_LOGIN_BUTTON_CLICKED_KEY = "load_login_clicked_key";
        public const string MANUAL_OPEN_REGISTER_CLICKED_KEY = "load_open_register_clicked";
        public const string MANUAL_REGISTER_ACCOUNT_CLICKED_KEY = "load_create_account_clicked";

        /// <summary>
        /// Used only by the account-selected branch.
        /// </summary>
        private const float SOCIAL_LOGIN_TIMEOUT = 20f; //20 seconds

        private DynamicLoadingNGUI _ui;
        private AssetBundleManager _assetManager;
        private MetricsManager _metricsManager;
        private EndpointManager _endpointsManager;

        /// <summary>
        /// Starts at 1 while _newPercentageComplete starts at 0. On the first tick after evaluation
        /// begins the two differ, so a progress value is pushed to the UI.
        /// </summary>
        private float _currentPercentageComplete = 1f;
        private float _newPercentageComplete;

        /// <summary>
        /// _progressStart and _progressAmmountToFill map the fraction from SetPercentageComplete
        /// onto a slice of the bar. SetProgressBarTargetValues sets them, and by default they are 0
        /// and 1.
        /// </summary>
        private float _progressStart;
        private float _progressAmmountToFill = 1f;

        /// <summary>
        /// Written by SetTargetUIState and applied to the UI once per tick, so only the last value
        /// set during a tick reaches the screen. It holds the enum's default value until something
        /// sets it.
        /// </summary>
        private DynamicLoadingNGUI.DynamicLoadingUIState _stateToGoTo;

        /// <summary>
        /// Root of the tree built by CreateTree. It is built once and ticked by PeriodicUpdate.
        /// </summary>
        private IBehaviourTreeNode _rootNode;
        /// <summary>
        /// Stays false until the endpoint callback in HandleAssetInitRequest finishes, so
        /// PeriodicUpdate does nothing before the services are set up.
        /// </summary>
        private bool _evaluateTree;
        /// <summary>
        /// Maps each key to the head of a singly linked list of entries. A lookup with null
        /// additional info returns the head; the other entries are told apart by their
        /// AdditionalInfo.
        /// </summary>
        private Dictionary<string, LoginBlackboardInfo> _blackboard = new Dictionary<string, LoginBlackboardInfo>();
        private UserAccount _accountInfo = new UserAccount();
        /// <summary>
        /// Only the first error is kept; see NotifyError.
        /// </summary>
        private LoadLoginErrorArea _errorArea;
        private DownloadIssueType _errorType;
        public DynamicLoadingNGUIMediator(DynamicLoadingNGUI ui)
        {
            _ui = ui;

            // The asset and metrics managers are read once here. _metricsManager is read again
            // after SetupMetricsManager in the endpoint callback.
            _assetManager = ClientSingleton.Instance.AssetBundleManager;
            _metricsManager = ClientSingleton.Instance.MetricsManager;
            Belvevik.Kotr.Services.ClientConfig.GameConfig gameConfig = ClientSingleton.Instance.GameConfig;
            // Built from the game config's endpoint URL and version. Its LoadConfig result fills
            // in the other server URLs later.
            _endpointsManager = new EndpointManager(gameConfig.EndpointUrl, gameConfig.Version);

            // The tree is built before the blackboard is filled. This works because no node is
            // ticked until _evaluateTree is set.
            _rootNode = CreateTree();

            // Dictionary.Add throws on a duplicate key, so each key can appear only once here.
            // Flags start as false and values as 0f, null, 0 or an empty string. Every entry has
            // null additional info, so each is the head of its key's list.
            _blackboard.Add(ERROR_OCCURED_KEY, new LoginBlackboardInfo(null, false));
            _blackboard.Add(LANGUAGE_SELECTED_KEY, new LoginBlackboardInfo(null, false));
            _blackboard.Add(SOCIAL_LOGIN_STARTED_KEY, new LoginBlackboardInfo(null, false));
            _blackboard.Add(SOCIAL_START_TIME_KEY, new LoginBlackboardInfo(null, 0f));
            _blackboard.Add(SOCIAL_LOGIN_COMPLETE_KEY, new LoginBlackboardInfo(null, false));
            _blackboard.Add(SOCIAL_LOGIN_SUCCESSFUL_KEY, new LoginBlackboardInfo(null, false));
            _blackboard.Add(WEB_SESSION_ID_COMPLETED_KEY, new LoginBlackboardInfo(null, false));
            // Preloaded with a null value, so GetValueFromBlackboard returns null for this key
            // exactly as it does for a missing key.
            _blackboard.Add(WEB_SESSION_ID_VALUE_KEY, new LoginBlackboardInfo(null, null));
            _blackboard.Add(ASSET_MANAGER_DONE_KEY, new LoginBlackboardInfo(null, false));
            _blackboard.Add(ACCOUNT_SELECTED_KEY, new LoginBlackboardInfo(null, false));
            _blackboard.Add(CLOUD_FINISHED_KEY, new LoginBlackboardInfo(null, false));
            _blackboard.Add(CLOUD_HAS_ACCOUNT_DATA_KEY, new LoginBlackboardInfo(null, false));
            _blackboard.Add(IS_EXISTING_ACCOUNT_KEY, new LoginBlackboardInfo(null, false));
            _blackboard.Add(SKIP_INTERACTIVE_STAGE_KEY, new LoginBlackboardInfo(null, false));
            _blackboard.Add(CONTINUE_BUTTON_CLICKED_KEY, new LoginBlackboardInfo(null, false));
            _blackboard.Add(NEW_BUTTON_CLICKED_KEY, new LoginBlackboardInfo(null, false));
            _blackboard.Add(ACCOUNTS_BUTTON_CLICKED_KEY, new LoginBlackboardInfo(null, false));

            _blackboard.Add(MANUAL_LOGIN_BUTTON_CLICKED_KEY, new LoginBlackboardInfo(null, false));
            _blackboard.Add(MANUAL_REGISTER_ACCOUNT_CLICKED_KEY, new LoginBlackboardInfo(null, false));
            _blackboard.Add(MANUAL_OPEN_REGISTER_CLICKED_KEY, new LoginBlackboardInfo(null, false));

            _blackboard.Add(ERROR_SUBTYPE_KEY, new LoginBlackboardInfo(null, 0));
            _blackboard.Add(ERROR_MESSAGE_KEY, new LoginBlackboardInfo(null, string.Empty));
            _blackboard.Add(INTERACTIVE_STAGE_DONE_KEY, new LoginBlackboardInfo(null, false));
            _blackboard.Add(HAS_MASTER_SESSION_KEY, new LoginBlackboardInfo(null, false));
            _blackboard.Add(SHOW_NEW_IF_NO_MASTER_SESSION_KEY, new LoginBlackboardInfo(null, false));
            _blackboard.Add(PRE_INTERACTIVE_DONE_KEY, new LoginBlackboardInfo(null, false));
            _blackboard.Add(READY_FOR_GAME_SERVER_LOGIN_KEY, new LoginBlackboardInfo(null, false));
            _blackboard.Add(MANUAL_EMAIL_KEY, new LoginBlackboardInfo(null, string.Empty));
            _blackboard.Add(MANUAL_PASSWORD_KEY, new LoginBlackboardInfo(null, string.Empty));
            _blackboard.Add(MANUAL_USERNAME_KEY, new LoginBlackboardInfo(null, string.Empty));

            _blackboard.Add(FORCE_RESET_MASTER_SESSION_CHECK, new LoginBlackboardInfo(null, false));
            _blackboard.Add(FORCE_RESET_MASTER_ID_CHECK, new LoginBlackboardInfo(null, false));
            _blackboard.Add(FORCE_RESET_INSTANCE_ACCOUNT_CHECK, new LoginBlackboardInfo(null, false));
        }

        /// <summary>
        /// Mirrors the state last pushed to the UI in PeriodicUpdate.
        /// </summary>
        public DynamicLoadingNGUI.DynamicLoadingUIState CurrentUIState { get; private set; }

        /// <summary>
        /// Asks AccountsService on every read; it does not return the _accountInfo field.
        /// </summary>
        public UserAccount AccountInfo
        {
            get { return AccountsService.GetUserAccount(); }
        }

        /// <summary>
        /// Casts the base class's AccountsService member to the concrete AccountsService type.
        /// </summary>
        public AccountsService GetAccountsService()
        {
            return (AccountsService)AccountsService;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Both maintenance mode and an outdated client leave this screen by loading another scene.
        /// The outdated case goes through a virtual method, so a subclass can replace that handler.
        /// </summary>
        public override void RegisterEvents()
        {
            base.RegisterEvents();

            AddContextHandler("MAINTENANCE_MODE", (Event evt) =>
            {
                ClientSingleton.Instance.TransitionManager.LoadScene("maintenance", false);
            });

            AddContextHandler("OUTDATED_CLIENT_ERROR", HandleOutdatedClient);
        }

        /// <summary>
        /// Each tick runs in this order: refresh the blackboard, tick the tree, then apply the UI
        /// state and progress that nodes stored during the tick. This way the screen reflects the
        /// decisions of the tick just run.
        /// </summary>
        public override void PeriodicUpdate()
        {
            base.PeriodicUpdate();

            if (_evaluateTree)
            {
                //update the blackboard
                UpdateBlackboard();

                //tick the tree to update
                _rootNode.Update();

                // The UI state is set on every tick, even when it has not changed.
                _ui.SetUIState(_stateToGoTo);
                CurrentUIState = _stateToGoTo;

                // Progress is pushed only when the fraction has changed since the last push.
                // Changing only the target slice pushes nothing until the fraction changes too.
                // Example: after SetProgressBarTargetValues(0.5, 0.25) and
                // SetPercentageComplete(0.4), the bar receives 0.5 + 0.25 * 0.4 = 0.6.
                if(_newPercentageComplete != _currentPercentageComplete)
                {
                    float newPercentageToUse = _progressStart + (_progressAmmountToFill * _newPercentageComplete);
                    _ui.ProgressUpdate(newPercentageToUse);
                    _currentPercentageComplete = _newPercentageComplete;
                }
            }
        }

        private void UpdateBlackboard()
        {
        }

        /// <summary>
        /// Entry point that starts everything. It requests the endpoint config, and only inside the
        /// callback does it set up services and turn on tree evaluation. A second call reuses the
        /// existing accounts and chat services instead of creating new ones.
        /// </summary>
        public void HandleAssetInitRequest()
        {
            string debugMsg = "Loading version endpoints from remote URL.";
            Logger.LogUi(LogLevel.INFO, debugMsg);
			_endpointsManager.LoadConfig(delegate(EndpointContainer endpoints)
            {
                Belvevik.Kotr.Services.ClientConfig.GameConfig gameConfig = ClientSingleton.Instance.GameConfig;
                // If no endpoints come back, the URLs already in the game config are kept and the
                // rest of the setup still runs.
                if (endpoints != null)
                {
					debugMsg = "Endpoints loaded, updating game config.";
					Logger.LogUi(LogLevel.INFO, debugMsg);
                    // Each endpoint field overwrites the matching URL. AssetsUrl then feeds both
                    // the bundle manager and the app version checker below.
                    gameConfig.GameServerUrl = endpoints.GameServer;
                    gameConfig.AuthServerUrl = endpoints.AccountsUrl;
                    gameConfig.PlatformServicesServerUrl = endpoints.PlatformServicesUrl;
                    gameConfig.AssetBundleUrl = endpoints.AssetsUrl;
                    gameConfig.ChatServerUrl = endpoints.ChatUrl;
                    gameConfig.PaymentsServerUrl = endpoints.PaymentsUrl;
                }

                // Every request carries the build version and the platform key, and times are read
                // from the device clock, so these are set before any service is set up or the
                // version check starts.
                Belvevik.Kotr.Context.KotrContext.Instance.ClientVersion = gameConfig.Version;
                Belvevik.Kotr.Context.KotrContext.Instance.PlatformApiKey = gameConfig.PlatformApiKey;
                Belvevik.Kotr.Context.KotrContext.Instance.DateTimeFactory = new Belvevik.Shared.Utility.CrossPlatform.CrossPlatformDateTimeFactory();

                // The first run creates the platform services. On later runs the accounts service
                // already exists, so it is only pointed at the new URLs.
                if (Belvevik.Kotr.Context.KotrContext.Instance.Services.GetService(Belvevik.Kotr.Context.KotrContext.ServiceType.ACCOUNTS_SERVICE) == null)
                {
                    Belvevik.Kotr.Context.KotrContext.Instance.SetupPlatform(gameConfig.AuthServerUrl, gameConfig.PaymentsServerUrl, gameConfig.PlatformServicesServerUrl);
                }
                else
                {
                    Belvevik.Kotr.Context.KotrContext.Instance.OverridePlatformUrls(gameConfig.AuthServerUrl, gameConfig.PaymentsServerUrl, gameConfig.PlatformServicesServerUrl);
                }

                // The chat service is set up once too; it connects when the game has logged in.
                if (Belvevik.Kotr.Context.KotrContext.Instance.Services.GetService(Belvevik.Kotr.Context.KotrContext.ServiceType.CHAT_SERVICE) == null)
                {
                    Belvevik.Kotr.Context.KotrContext.Instance.SetupChat(new Belvevik.Gripeclient.Service.WebSocketChatService());
                }

                // Asset
                ClientSingleton.Instance.AssetBundleManager.BundleUrl = gameConfig.AssetBundleUrl;

                // App version checker
                ClientSingleton.Instance.AppVersionManager.Start(gameConfig.AssetBundleUrl);

                // Maintenance
                ClientSingleton.Instance.MaintenanceManager.Start(gameConfig.PlatformServicesServerUrl);

                // Game Config related
                ClientSingleton.Instance.PopupPanelsManager.ReleaseNotesURL = gameConfig.ReleaseNotesUrl;

                // Notify those that are waiting
                Belvevik.Kotr.Events.Mediator.TriggerOnServicesNeedRefresh();
                // The metrics manager is set up after the service refresh. The field is then
                // re-read so it holds whatever SetupMetricsManager left in ClientSingleton.
                ClientSingleton.Instance.SetupMetricsManager();
                _metricsManager = ClientSingleton.Instance.MetricsManager;
                // The funnel event is sent only when IsFTE returns true.
                if (_metricsManager.IsFTE())
                {
                    _metricsManager.SendFunnelEvent("fte_p01", "client_network_started");
                }

                // Runs after platform setup and the service refresh. It records something only if
                // both AccountsService and its user account are non-null.
                RegisterThirdPartyIds();

                // Last step: the tree is ticked from the next PeriodicUpdate on.
                _evaluateTree = true;
            });
        }

        /// <summary>
        /// Records the id from CrossComs as acquisition partner details on the user account. It
        /// only logs when the id is null or empty, when the service is null, or when the account is
        /// null.
        /// </summary>
        void RegisterThirdPartyIds()
        {
            Logger.LogUi(LogLevel.INFO, "RegisterThirdPartyIds called");
            string naid = CrossComs.GetPrivetorNaid();
            if (!String.IsNullOrEmpty(naid))
            {
                Logger.LogUi(LogLevel.INFO, "Privetor NAID:" + naid);
                if (AccountsService != null)
                {
                    UserAccount account = AccountsService.GetUserAccount();
                    if (account != null)
                    {
                        Logger.LogUi(LogLevel.INFO, "RegisterThirdPartyIds:SetAquisitionPartnerDetails called");
                        account.SetAquisitionPartnerDetails(UserAccount.PartnerID.kabam, naid);
                    }
                }
            }
            else
            {
                Logger.LogUi(LogLevel.INFO, "NO Privetor NAID");
            }
        }

        protected override void ModelUpdated()
        {
        }

        /// <summary>
        /// Resets the asset bundle manager captured in the constructor.
        /// </summary>
        public void ResetSceneCalled()
        {
            _assetManager.Reset();
        }

        /// <summary>
        /// Virtual, so a subclass can send an outdated client somewhere other than the update
        /// scene.
        /// </summary>
        protected virtual void HandleOutdatedClient(Event evt)
        {
            // If version is outdated, go to the Please Update! scene.
            ClientSingleton.Instance.TransitionManager.LoadScene("pleaseupdate", false);
        }

        /// <summary>
        /// Three cases. An entry matching the key and additional info has its value replaced. A
        /// known key with no matching entry gets a new entry appended at the tail of its list. An
        /// unknown key gets a new list head. With null additional info the lookup returns the head,
        /// so a known key is replaced, never appended. Example: setting (key, 5, true) on a key
        /// preloaded with (null, false) walks past the head, finds no match, and appends (5, true)
        /// after it.
        /// </summary>
        public void SetBlackboardValue(string fieldName, IComparable additionalInfo, IComparable value)
        {
            LoginBlackboardInfo loginBlackboardInfo = GetBlackboardInfoFromValues(fieldName, additionalInfo);
            if(loginBlackboardInfo != null)
            {
                //replace
                loginBlackboardInfo.Value = value;

            }
            else if (_blackboard.ContainsKey(fieldName))
            {
                //append to the end of this field's list
                LoginBlackboardInfo last = _blackboard[fieldName];
                // Walks to the tail so that entries stay in insertion order.
                while (last.Next != null)
                {
                    last = last.Next;
                }
                last.Next = new LoginBlackboardInfo(additionalInfo, value);
            }
            else
            {
                //add
                _blackboard.Add(fieldName, new LoginBlackboardInfo(additionalInfo, value));
            }
            
        }

        /// <summary>
        /// Returns null for an unknown key and for additional info that matches no entry. Callers
        /// cannot tell either case apart from a stored null value.
        /// </summary>
        public IComparable GetValueFromBlackboard(string fieldName, IComparable additionalInfo = null)
        {
            LoginBlackboardInfo retNode = GetBlackboardInfoFromValues(fieldName, additionalInfo);
            return retNode == null ? null : retNode.Value;
        }

        /// <summary>
        /// With null additional info, the head is returned whatever its own AdditionalInfo is.
        /// Otherwise the head is checked first, then each following entry with Equals, and the
        /// first match or null is returned.
        /// </summary>
        public LoginBlackboardInfo GetBlackboardInfoFromValues(string fieldName, IComparable additionalInfo)
        {
            if(_blackboard.ContainsKey(fieldName))
            {
                LoginBlackboardInfo blackboardInfo = _blackboard[fieldName];
                if (additionalInfo == null || additionalInfo.Equals(blackboardInfo.AdditionalInfo))
                {
                    //quick if it is on the first of this field
                    return blackboardInfo;
                }
                else // may be somehwere in this linked list
                {
                    while(blackboardInfo.Next != null)
                    {
                        blackboardInfo = blackboardInfo.Next;
                        if(additionalInfo.Equals(blackboardInfo.AdditionalInfo))
                        {
                            //found one
                            return blackboardInfo;
                        }
                    }

                    //not found
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        public void SetPercentageComplete(float newPercentage)
        {
            _newPercentageComplete = newPercentage;
        }

        public void SetTargetUIState(DynamicLoadingNGUI.DynamicLoadingUIState state)
        {
            _stateToGoTo = state;
        }

        /// <summary>
        /// Records only the first error. While _errorArea is still LLEA_NONE, it stores the area
        /// and issue, writes them to the blackboard and sets ERROR_OCCURED_KEY, which the first
        /// branch of the tree checks; later calls are ignored. Passing LLEA_NONE as the area still
        /// sets the error flag but leaves _errorArea at LLEA_NONE, so a later call can overwrite
        /// the area and type.
        /// </summary>
        public void NotifyError(LoadLoginErrorArea area, DownloadIssueType issue)
        {
            if(_errorArea == LoadLoginErrorArea.LLEA_NONE)
            {
                _errorArea = area;
                _errorType = issue;

                // ERROR_AREA_KEY and ERROR_TYPE_KEY are not preloaded, so the first call takes the
                // add branch of SetBlackboardValue.
                SetBlackboardValue(ERROR_AREA_KEY, null, (IComparable)(_errorArea));
                SetBlackboardValue(ERROR_TYPE_KEY, null, (IComparable)(_errorType));
                SetBlackboardValue(ERROR_OCCURED_KEY, null, (IComparable)(true));
            }
        }

        /// <summary>
        /// Goes straight to the UI. Unlike NotifyError, it does not touch the blackboard.
        /// </summary>
        public void SetUIErrorValues(LoadLoginErrorArea area, DownloadIssueType type, int subType, string message)
        {
            _ui.SetErrorValues(area, type, subType, message);
        }

        public void SetStatusText(string newStatus)
        {
            _ui.SetStatusText(newStatus);
        }

        /// <summary>
        /// Sets the slice of the bar that later fractions map onto. It pushes nothing by itself;
        /// the next changed fraction in PeriodicUpdate uses it.
        /// </summary>
        public void SetProgressBarTargetValues(float startPoint, float ammountToFill)
        {
            _progressStart = startPoint;
            _progressAmmountToFill = ammountToFill;
        }

        /// <summary>
        /// Applied to the UI at once, unlike the UI state, which waits until the end of the tick.
        /// </summary>
        public void SetProgressBarState(DynamicLoadingNGUI.DynamicLoadingProgressBarState state)
        {
            _ui.SetProgressBarState(state);
        }

        /// <summary>
        /// Builds the whole login flow as a priority node over eight branches. Each branch is a
        /// sequence that starts with a blackboard condition. The order of rootChildren is the order
        /// in which the priority node receives them.
        /// </summary>
        private IBehaviourTreeNode CreateTree()
        {
            //Main
            List<IBehaviourTreeNode> rootChildren = new List<IBehaviourTreeNode>();

            //Sequences
            List<IBehaviourTreeNode> sequenceChildren = new List<IBehaviourTreeNode>();
            List<IBehaviourTreeNode> concurrentChildren = new List<IBehaviourTreeNode>();
            List<IBehaviourTreeNode> concurrentFailIfFailerChildren = new List<IBehaviourTreeNode>();

            sequenceChildren.Clear();
            //error sub tree - top priority
            sequenceChildren.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, DynamicLoadingNGUIMediator.ERROR_OCCURED_KEY, ConditionalTreeNodeComparisonType.EQUAL, true));
            sequenceChildren.Add(new SetUIStateBehaviourTreeNode(this, DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_ERROR));
            sequenceChildren.Add(new ErrorDisplayBehaviourTreeNode(this));
            rootChildren.Add(new SequenceBehaviourTreeNode(sequenceChildren));

            //social login init sub tree - not platform specific
            sequenceChildren.Clear();
            // Runs the social login init only while SOCIAL_LOGIN_STARTED_KEY is still false.
            sequenceChildren.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, DynamicLoadingNGUIMediator.SOCIAL_LOGIN_STARTED_KEY, ConditionalTreeNodeComparisonType.EQUAL, false));
            sequenceChildren.Add(new InitSocialLoginBehaviourTreeNode(this));
            rootChildren.Add(new SequenceBehaviourTreeNode(sequenceChildren));

            //asset manager sub tree
            sequenceChildren.Clear();
            // Runs while ASSET_MANAGER_DONE_KEY is false. The bar settings node gets 0, 1 and
            // orange, the same values the login branch later passes with blue.
            sequenceChildren.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, DynamicLoadingNGUIMediator.ASSET_MANAGER_DONE_KEY, ConditionalTreeNodeComparisonType.EQUAL, false));
            sequenceChildren.Add(new UpdateProgressBarSettingsBehaviourTreeNode(this, 0, 1, DynamicLoadingNGUI.DynamicLoadingProgressBarState.DLPBS_ORANGE));
            sequenceChildren.Add(new SetUIStateBehaviourTreeNode(this, DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_ASSET_LOADING));
            sequenceChildren.Add(new LoadAssetVersionBehaviourTreeNode(this));
            sequenceChildren.Add(new DownloadAssetBundlesBehaviourTreeNode(this));
            rootChildren.Add(new SequenceBehaviourTreeNode(sequenceChildren));

            //account selected sub tree
            sequenceChildren.Clear();
            sequenceChildren.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, DynamicLoadingNGUIMediator.ACCOUNT_SELECTED_KEY, ConditionalTreeNodeComparisonType.EQUAL, false));

            // The finding-account state is wrapped in the succeed-once decorator, unlike the other
            // UI-state nodes in the tree.
            sequenceChildren.Add(new SucceedOnceDecoratorBehaviourTreeNode(new SetUIStateBehaviourTreeNode(this, DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_FINDING_ACCOUNT)));
            sequenceChildren.Add(new SetProgressBarProgressBehaviourTreeNode(this, 0));
            sequenceChildren.Add(new AndroidAccountDetailsBehaviourTreeNode(this, SOCIAL_LOGIN_TIMEOUT));
            rootChildren.Add(new SequenceBehaviourTreeNode(sequenceChildren));

            sequenceChildren.Clear();
            // Pre-interactive branch. It runs while PRE_INTERACTIVE_DONE_KEY is false, and each of
            // its four outcomes below ends by setting that key to true.
            sequenceChildren.Add(new ConditionalBehaviourTreeNode<bool,IComparable>(this,PRE_INTERACTIVE_DONE_KEY,ConditionalTreeNodeComparisonType.EQUAL,false));
            //Start first concurrent sub tree
            concurrentChildren.Clear();
            // Pairs a HAS_MASTER_SESSION_KEY == false check with the chain that creates the master
            // session.
            concurrentChildren.Add(new ConditionalBehaviourTreeNode<bool,IComparable>(this,HAS_MASTER_SESSION_KEY,ConditionalTreeNodeComparisonType.EQUAL,false));
            //this declares that any sub leaf can fail and the system will continue unless it fails using the error type key to match abd the error case and retries
            concurrentFailIfFailerChildren.Clear();
            // Layers, from the inside out: CreateMasterSessionEx; a timeout node given 60f and
            // LLEA_ACCOUNT_DETECTION; a retry node given 3, 2 and
            // FORCE_RESET_MASTER_SESSION_CHECK; the ignore-fail decorator keyed on
            // ERROR_SUBTYPE_KEY; and the outer node that sets the error state on failure.
            concurrentFailIfFailerChildren.Add(new SetErrorStateOnFailBehaviourTreeNode(this,
                new IgnoreFailIfConditionalNodeSatisfiedDecoratorBehaviourTreeNode(
                    //retry node
                    new RetryNTimesBehaviourTreeNode(this, 3, 2,
                    //timeout node
                    new TimeoutAfterNSecondsBehaviourTreeNode(this, 60f, LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION, new CreateMasterSessionExBehaviourTreeNode(this)),
                    FORCE_RESET_MASTER_SESSION_CHECK, null),
                        new ConditionalBehaviourTreeNode<int,IComparable>(this,ERROR_SUBTYPE_KEY,ConditionalTreeNodeComparisonType.EQUAL,(int)ClientError.ErrorType.SESSION_TOKEN_CHECK_FAILED))));

            concurrentChildren.Add(new SequenceBehaviourTreeNode(concurrentFailIfFailerChildren));

            sequenceChildren.Add(new ConcurrentBehaviourTreeNode(concurrentChildren));



            //Do we have a master session available?
            sequenceChildren.Add(new IsMasterSessionAvailableBehaviourTreeNode(this));

            //Has sub tree
            concurrentChildren.Clear();
            // Existing-account outcome. With HAS_MASTER_SESSION_KEY true, it fetches the master id
            // and the instance account name, each with the same timeout, retry and error wrapping.
            // It then marks the account as existing and the pre-interactive stage as done.
            concurrentChildren.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, HAS_MASTER_SESSION_KEY, ConditionalTreeNodeComparisonType.EQUAL, true));

            concurrentFailIfFailerChildren.Clear();
            concurrentFailIfFailerChildren.Add(new SetErrorStateOnFailBehaviourTreeNode(this,
                new RetryNTimesBehaviourTreeNode(this, 3, 2,
                //timeout node
                new TimeoutAfterNSecondsBehaviourTreeNode(this, 60f, LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION, new GetMasterIdBehaviourTreeNode(this)), FORCE_RESET_MASTER_ID_CHECK, null)));

            concurrentFailIfFailerChildren.Add(new SetErrorStateOnFailBehaviourTreeNode(this, 
                new RetryNTimesBehaviourTreeNode(this, 3, 2, 
                //timeout node
                new TimeoutAfterNSecondsBehaviourTreeNode(this,60f, LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION, new GetInstanceAccountNameBehaviourTreeNode(this)), FORCE_RESET_INSTANCE_ACCOUNT_CHECK, null)));

            concurrentFailIfFailerChildren.Add(new SetBlackboardValueBehaviourTreeNode(this, DynamicLoadingNGUIMediator.IS_EXISTING_ACCOUNT_KEY, null, (IComparable)(true)));
            concurrentFailIfFailerChildren.Add(new SetBlackboardValueBehaviourTreeNode(this, DynamicLoadingNGUIMediator.PRE_INTERACTIVE_DONE_KEY, null, (IComparable)(true)));

            concurrentChildren.Add(new SequenceBehaviourTreeNode(concurrentFailIfFailerChildren));


            //Skip sub tree for new account
            concurrentFailIfFailerChildren.Clear();
            // Shows the continue screen only when the skip flag is not true.
            concurrentFailIfFailerChildren.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, DynamicLoadingNGUIMediator.SKIP_INTERACTIVE_STAGE_KEY, ConditionalTreeNodeComparisonType.NOT_EQUAL, true));

            concurrentFailIfFailerChildren.Add(new SetUIStateBehaviourTreeNode(this, DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_LOGIN_CONTINUE));

            concurrentChildren.Add(new ConcurrentBehaviourTreeNode(concurrentFailIfFailerChildren));


            sequenceChildren.Add(new ConcurrentBehaviourTreeNode(concurrentChildren));

            //First time user concurrent sub tree
            concurrentChildren.Clear();


            concurrentFailIfFailerChildren.Clear();
            // New-account outcome. It requires SHOW_NEW_IF_NO_MASTER_SESSION_KEY true, the skip
            // flag not true, and no master session.
            concurrentFailIfFailerChildren.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, DynamicLoadingNGUIMediator.SHOW_NEW_IF_NO_MASTER_SESSION_KEY, ConditionalTreeNodeComparisonType.EQUAL, true));
            concurrentFailIfFailerChildren.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, DynamicLoadingNGUIMediator.SKIP_INTERACTIVE_STAGE_KEY, ConditionalTreeNodeComparisonType.NOT_EQUAL, true));
            concurrentFailIfFailerChildren.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, DynamicLoadingNGUIMediator.HAS_MASTER_SESSION_KEY, ConditionalTreeNodeComparisonType.EQUAL, false));
            concurrentChildren.Add(new SequenceBehaviourTreeNode(concurrentFailIfFailerChildren));

            concurrentFailIfFailerChildren.Clear();
            concurrentFailIfFailerChildren.Add(new SetUIStateBehaviourTreeNode(this, DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_NEW_ACCOUNT));
            concurrentFailIfFailerChildren.Add(new SetBlackboardValueBehaviourTreeNode(this, PRE_INTERACTIVE_DONE_KEY, null, (IComparable)(true)));

            concurrentChildren.Add(new SequenceBehaviourTreeNode(concurrentFailIfFailerChildren));

            sequenceChildren.Add(new ConcurrentBehaviourTreeNode(concurrentChildren));

            //Manual creation flow
            concurrentChildren.Clear();
            concurrentFailIfFailerChildren.Clear();
            // Manual outcome. Its checks are the new-account ones except that
            // SHOW_NEW_IF_NO_MASTER_SESSION_KEY must be false, so the two condition lists cannot
            // both hold.
            concurrentFailIfFailerChildren.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, DynamicLoadingNGUIMediator.SHOW_NEW_IF_NO_MASTER_SESSION_KEY, ConditionalTreeNodeComparisonType.EQUAL, false));
            concurrentFailIfFailerChildren.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, DynamicLoadingNGUIMediator.SKIP_INTERACTIVE_STAGE_KEY, ConditionalTreeNodeComparisonType.NOT_EQUAL, true));
            concurrentFailIfFailerChildren.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, DynamicLoadingNGUIMediator.HAS_MASTER_SESSION_KEY, ConditionalTreeNodeComparisonType.EQUAL, false));
            concurrentChildren.Add(new SequenceBehaviourTreeNode(concurrentFailIfFailerChildren));

            concurrentFailIfFailerChildren.Clear();
            concurrentFailIfFailerChildren.Add(new SetUIStateBehaviourTreeNode(this, DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_MANUAL_ACCOUNT_HANDLING_LOGIN));
            concurrentFailIfFailerChildren.Add(new SetBlackboardValueBehaviourTreeNode(this, PRE_INTERACTIVE_DONE_KEY, null, (IComparable)(true)));

            concurrentChildren.Add(new SequenceBehaviourTreeNode(concurrentFailIfFailerChildren));

            sequenceChildren.Add(new ConcurrentBehaviourTreeNode(concurrentChildren));

            //SKIP STAGE
            concurrentChildren.Clear();
            concurrentFailIfFailerChildren.Clear();
            // Skip outcome: marks the stage done without showing any screen.
            concurrentFailIfFailerChildren.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, SKIP_INTERACTIVE_STAGE_KEY, ConditionalTreeNodeComparisonType.EQUAL, true));
            concurrentFailIfFailerChildren.Add(new SetBlackboardValueBehaviourTreeNode(this, PRE_INTERACTIVE_DONE_KEY, null, (IComparable)(true)));
            concurrentChildren.Add(new SequenceBehaviourTreeNode(concurrentFailIfFailerChildren));
            sequenceChildren.Add(new ConcurrentBehaviourTreeNode(concurrentChildren));

            rootChildren.Add(new SequenceBehaviourTreeNode(sequenceChildren));

            //Interactive
            sequenceChildren.Clear();
            // Interactive branch. It runs the interactive login node until
            // INTERACTIVE_STAGE_DONE_KEY is true.
            sequenceChildren.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, DynamicLoadingNGUIMediator.INTERACTIVE_STAGE_DONE_KEY, ConditionalTreeNodeComparisonType.NOT_EQUAL, true));
            sequenceChildren.Add(new InteractiveLoginBehaviourTreeNode(this));
            rootChildren.Add(new SequenceBehaviourTreeNode(sequenceChildren));

            //Start Platform sub tree
            sequenceChildren.Clear();
            // Platform branch. It runs until READY_FOR_GAME_SERVER_LOGIN_KEY becomes true, which
            // its own last node sets, and that hands over to the login branch, which requires the
            // key to be true.
            sequenceChildren.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, READY_FOR_GAME_SERVER_LOGIN_KEY, ConditionalTreeNodeComparisonType.NOT_EQUAL, true));


            concurrentChildren.Clear();
            concurrentChildren.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, HAS_MASTER_SESSION_KEY, ConditionalTreeNodeComparisonType.EQUAL, false));
            //this declares that any sub leaf can fail and the system will continue unless it fails using the error type key to match abd the error case and retries
            concurrentFailIfFailerChildren.Clear();
            // With no master session, a mobile account is created first and then a master session.
            // Each retry node gets an empty string where the earlier retry nodes get a force-reset
            // key.
            concurrentFailIfFailerChildren.Add(new SetErrorStateOnFailBehaviourTreeNode(this, new RetryNTimesBehaviourTreeNode(this, 3, 2f, new TimeoutAfterNSecondsBehaviourTreeNode(this, 60f, LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION, new CreateNewMobileAccountBehaviourTreeNode(this)), string.Empty, null)));

            concurrentFailIfFailerChildren.Add(new SetErrorStateOnFailBehaviourTreeNode(this, new RetryNTimesBehaviourTreeNode(this, 3, 2, new TimeoutAfterNSecondsBehaviourTreeNode(this, 60f, LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION, new CreateMasterSessionExBehaviourTreeNode(this)), string.Empty, null)));
            concurrentChildren.Add(new SequenceBehaviourTreeNode(concurrentFailIfFailerChildren));

            sequenceChildren.Add(new ConcurrentBehaviourTreeNode(concurrentChildren));

            // The instance session retry node gets 4 where every other retry node in the tree gets
            // 3.
            sequenceChildren.Add(new SetErrorStateOnFailBehaviourTreeNode(this, new RetryNTimesBehaviourTreeNode(this, 4, 2f, new TimeoutAfterNSecondsBehaviourTreeNode(this, 60f, LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION, new CreateInstanceSessionBehaviourTreeNode(this)), string.Empty, null)));


            sequenceChildren.Add(new SetBlackboardValueBehaviourTreeNode(this, READY_FOR_GAME_SERVER_LOGIN_KEY, null, (IComparable)(true)));



            rootChildren.Add(new SequenceBehaviourTreeNode(sequenceChildren));

            //Login
            sequenceChildren.Clear();
            // Login branch, gated on READY_FOR_GAME_SERVER_LOGIN_KEY being true.
            sequenceChildren.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, READY_FOR_GAME_SERVER_LOGIN_KEY, ConditionalTreeNodeComparisonType.EQUAL, true));

            concurrentChildren.Clear();
            concurrentChildren.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, SKIP_INTERACTIVE_STAGE_KEY, ConditionalTreeNodeComparisonType.EQUAL, true));
            // Saving the email and password is paired with the skip check and wrapped in the
            // succeed-once decorator.
            concurrentChildren.Add(new SucceedOnceDecoratorBehaviourTreeNode(new SaveEmailAndPasswordToPlayerPrefsBehaviourTreeNode(this)));

            sequenceChildren.Add(new ConcurrentBehaviourTreeNode(concurrentChildren));

            sequenceChildren.Add(new UpdateProgressBarSettingsBehaviourTreeNode(this, 0, 1, DynamicLoadingNGUI.DynamicLoadingProgressBarState.DLPBS_BLUE));
            sequenceChildren.Add(new SetUIStateBehaviourTreeNode(this, DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_LOGGING_IN));

            // Five server calls run in this order, each with the same 60f timeout, retry and error
            // wrapping as the account calls. All of them tag errors as LLEA_ACCOUNT_DETECTION.
            sequenceChildren.Add(new SetErrorStateOnFailBehaviourTreeNode(this, new RetryNTimesBehaviourTreeNode(this, 3, 2, new TimeoutAfterNSecondsBehaviourTreeNode(this, 60f, LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION, new StaticSyncBehaviourTreeNode(this)), string.Empty, null)));
            sequenceChildren.Add(new SetErrorStateOnFailBehaviourTreeNode(this, new RetryNTimesBehaviourTreeNode(this, 3, 2, new TimeoutAfterNSecondsBehaviourTreeNode(this, 60f, LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION, new StaticBuffBehaviourTreeNode(this)), string.Empty, null)));
            sequenceChildren.Add(new SetErrorStateOnFailBehaviourTreeNode(this, new RetryNTimesBehaviourTreeNode(this, 3, 2, new TimeoutAfterNSecondsBehaviourTreeNode(this, 60f, LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION, new SyncBehaviourTreeNode(this)), string.Empty, null)));
            sequenceChildren.Add(new SetErrorStateOnFailBehaviourTreeNode(this, new RetryNTimesBehaviourTreeNode(this, 3, 2, new TimeoutAfterNSecondsBehaviourTreeNode(this, 60f, LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION, new StaticGridBehaviourTreeNode(this)), string.Empty, null)));
            sequenceChildren.Add(new SetErrorStateOnFailBehaviourTreeNode(this, new RetryNTimesBehaviourTreeNode(this, 3, 2, new TimeoutAfterNSecondsBehaviourTreeNode(this, 60f, LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION, new GridBehaviourTreeNode(this)), string.Empty, null)));

            // After the sync calls: load assets, send hardware stats, reconnect chat, then start
            // the game.
            sequenceChildren.Add(new LoadAssetsBehaviourTreeNode(this));
            sequenceChildren.Add(new SendHWStatsTreeNode(this));

            // Reconnect to chat
            sequenceChildren.Add(new ReconnectChatBehaviourTreeNode());

            sequenceChildren.Add(new StartGameBehaviourTreeNode(this));

            rootChildren.Add(new SequenceBehaviourTreeNode(sequenceChildren));




            // Branches are handed over in the order they were added, with the error branch first.
            return new PriorityBehaviourTreeNode(rootChildren);
        }

        /// <summary>
        /// One blackboard entry plus the link to the next entry for the same key. Next is public so
        /// SetBlackboardValue can append to it. AdditionalInfo can be set only at construction or
        /// by a subclass.
        /// </summary>
        public class LoginBlackboardInfo
        {
            public LoginBlackboardInfo Next;
            public LoginBlackboardInfo(IComparable additionalInfo, IComparable value)
            {
                AdditionalInfo = additionalInfo;
                Value = value;
                Next = null;
            }

            public IComparable AdditionalInfo { get; protected set; }

            public IComparable Value { get; set; }
        }
    }
}
