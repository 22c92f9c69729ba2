using System;
using System.Collections.Generic;
using UnityEngine;
using Belvevik.StateManager.Utils;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Manager;

namespace Belvevik.StateManager.Client
{
    // This is the core class a UI uses when utilzing the state manager
    public class UIController : MonoBehaviour
    {
        #region Members

		[SerializeField]
		private SceneAnchor _anchorType = SceneAnchor.CENTER;

		// Stages and their properties
		[SerializeField]
		private List<UIStage> _stageList = new List<UIStage>();

		[SerializeField]
		private bool _autoCacheAfterHide = true;

		[SerializeField]
		private UIPriority _priority = UIPriority.MEDIUM;

		[SerializeField]
		private UITypes _type = UITypes.PANEL;

		[SerializeField]
		private bool _hasBgCollider = true;
		
		[SerializeField]
		private bool _closeOnBgClick = true;
		
		[SerializeField]
		private bool _lockHudActiveState = true;

		[SerializeField]
		private bool _animated = true;

		private UIStateManagerContext _context;

		bool _showing;
		bool _hiding;

		private IUIManaged _ui;
		#endregion

        #region Properties
        // Parent (can be null if not used)
        public GameObject Parent { get; set; }


        //Status
        public bool Showing { get { return _showing; } protected set { _showing = value; } }
        public bool Hiding { get { return _hiding; } protected set { _hiding = value; } }

        public bool ShowingOrHiding { get { return (Showing || Hiding); } }
		#endregion

		// Notifications
		public List<string> NotificationUIDList { get; set; }
        public bool AutoAckNotifications { get; set; }

		// Support filtering template copies
		public bool TemporaryCopy { get; set; }

        // History
        public Stack<HistoryState> ScreenHistoryStates { get; set; }

		// Mono Events
		private void Awake()
		{
            NotificationUIDList = new List<string>();
			AutoAckNotifications = true;

			_showing = false;
			_hiding = false;
			
			_context = UIStateManagerContext.Instance;
			_context.Log(SMLogLevel.DEBUG, string.Format("UIController::Awake(): {0} InstanceID: {1} Time: {2}", gameObject.name, gameObject.GetInstanceID(), Time.time));	

			// Attempt to get the IUIManaged component of our game object
			_ui = (gameObject.GetComponent(typeof(IUIManaged)) as IUIManaged);

			// If the cast failed, we have a problem
			if(_ui == null)
			{
				// _ui stays null here, so later InitUI, ShowUI and HideUI calls end in logged
				// errors instead of working.
				_context.Log(SMLogLevel.ERROR, string.Format("UIController::Awake(): Failed to cast UI to IUIManaged interface.  Please ensure the {0} UI implements IUIManaged!", gameObject)); 
			}

			// Actions are built in Awake, so the manager's Camera component must already be
			// registered by then. If it is not, the camera flags get no action.
			SetupActions();

			// The GameObject name becomes the ID used in every event and in stack lookup. Renaming
			// the object after Awake does not change it.
			ResourceId = gameObject.name;

            // Init History
            ScreenHistoryStates = new Stack<HistoryState>();
		}

		private void Start()
		{
			// Registered in Start instead of Awake so the manager is set up before HudObjects is
			// changed.
			if (_type == UITypes.HUD)
			{
				// Register with the manager
				UIStateManager uiStateManager = (UIStateManager)_context.UIStateManager();
				uiStateManager.HudObjects.Add(this);
			}
		}

		private void OnEnable()
		{
			_context.Log(SMLogLevel.DEBUG, string.Format("UIController::OnEnable(): {0} InstanceID: {1} Time: {2}", gameObject.name, gameObject.GetInstanceID(), Time.time));	

			// We have to do this here, because ordering of the Awake callback is not guaranteed
			// and we might be checking the hud order before its HUD siblings have been registered
			if(_type == UITypes.HUD)
			{
				UIStateManager uiStateManager = (UIStateManager)_context.UIStateManager();
				// Runs each time the HUD is enabled, so every reactivation places it again among
				// its siblings.
				uiStateManager.SetHUDPosition(this);
			}
		}	
		
		private void OnDisable()
		{	
			_context.Log(SMLogLevel.DEBUG, string.Format("UIController::OnDisable(): {0} InstanceID: {1} Time: {2}", gameObject.name, gameObject.GetInstanceID(), Time.time));	
		}
		
		private void OnDestroy()
        {
			_context.Log(SMLogLevel.DEBUG, string.Format("UIController::OnDestroy(): {0} InstanceID: {1} Time: {2}", gameObject.name, gameObject.GetInstanceID(), Time.time));	
        }

		#region Overrides
		public bool HasBgCollider
		{
			get
			{
				return _hasBgCollider;
			}
			set
			{
				_hasBgCollider = value;
			}
		}
		
		public bool CloseOnBgClick
		{
			get
			{
				return _closeOnBgClick;
			}
			set
			{
				_closeOnBgClick = value;
			}
		}

		public UITypes TypeOfUI
		{
			get
			{
				return _type;
			}
			set
			{
				_type = value;
			}
		}

		public SceneAnchor Anchor
		{
			get
			{
				return _anchorType;
			}
			set
			{
				_anchorType = value;
			}
		}

		public UIPriority Priority
		{
			get
			{
				return _priority;
			}
			set
			{
				_priority = value;
			}
		}

		public bool AutoCacheAfterHide
		{
			get
			{
				return _autoCacheAfterHide;
			}
			set
			{
				_autoCacheAfterHide = value;
			}
		}

		public bool LockHudActiveState
		{
			get
			{
				return _lockHudActiveState;
			}
			set
			{
				_lockHudActiveState = value;
			}
		}

		public bool Animated
		{
			get
			{
				return _animated;
			}
			set
			{
				_animated = value;
			}
		}

		public List<UIStage> StageList
		{
			get
			{
				return _stageList;
			}
		}

		public string ResourceId { get; set; }

        public UIStage CurrentStage { get; set; }

		public void OverridePrefabSettings(ControllerData data)
		{
            if (data == null)
            {
                return;
            }

			// Override any manually assigned data so that we can control it at the stack level
			_anchorType = data.Anchor;
			_autoCacheAfterHide = data.AutoCacheAfterHide;
			_hasBgCollider = data.HasBgCollider;
			_priority = data.Priority;
			_type = data.TypeOfUI;
			_animated = data.Animated;
            // Parent is not copied, and the notification list is shared with data instead of
            // copied.
            NotificationUIDList = data.NotificationUIDList;
            AutoAckNotifications = data.AutoAckNotifications;
            _closeOnBgClick = data.CloseOnBgClick;
		}

		public void InitUI(object[] args)
		{
			try
			{
				_ui.InitUI(args);
			}
			catch (Exception ex)
			{
                _context.Log(SMLogLevel.ERROR, string.Format("UIController::InitUI(): The UI {0} threw an error ({1})", gameObject.name, ex.ToString()));	
			}

            // A freshly initialised UI starts with empty screen history.
            ScreenHistoryStates.Clear();
		}
		
		public void ShowUI()
		{
			// A show request that arrives while a show or hide is in progress is dropped and not
			// queued.
			if(ShowingOrHiding == false)
			{
				_showing = true;
				
				CancelInvoke("ShowTimeout");
				CancelInvoke("HideTimeout");
				// The timeout makes sure ShowCompleted runs even if the UI never calls back. When
				// the UI is not animated, it completes after 0.01 seconds. It is armed before the
				// request, so a UI that finishes at once cancels it in ShowCompleted.
				Invoke("ShowTimeout", (_animated ? StateManagerUtils.MaxShowHideTimeout : 0.01f));

				// Request state change
				try
				{
					_ui.ShowUI(ShowCompleted);
				}
				catch (Exception ex)
				{
					_context.Log(SMLogLevel.ERROR, string.Format("UIController::ShowUI(): The UI {0} threw an error ({1})", gameObject.name, ex.ToString()));	
				}
			}
		}

		public void HideUI()
		{
			if(ShowingOrHiding == false)
			{
				_hiding = true;
				
				CancelInvoke("ShowTimeout");
				CancelInvoke("HideTimeout");
				Invoke("HideTimeout", (_animated ? StateManagerUtils.MaxShowHideTimeout : 0.01f));

				// Request state change
				try
				{
					_ui.HideUI(HideCompleted);
				}
				catch (Exception ex)
				{
					_context.Log(SMLogLevel.ERROR, string.Format("UIController::HideUI(): The UI {0} threw an error ({1})", gameObject.name, ex.ToString()));	
				}
			}

            // History is cleared even when the hide request was dropped because of the busy check.
            ScreenHistoryStates.Clear();
		}
		
		public UIStage FindStage(UIStageTypes stageId)
		{
			// Returns the first stage with the matching ID, so duplicate stage IDs after the first
			// are ignored.
			return(_stageList.Find(stage => stage._id == stageId));
		}

		public void ExecuteActions(UIStageTypes stageId, int stackAppliedActions)
		{
			// A UI with no stage for this ID runs no actions, and CurrentStage keeps its previous
			// value.
			UIStage currentStage = FindStage(stageId);

			if(currentStage != null)
			{
				CurrentStage = currentStage;
				currentStage.RunActions(stackAppliedActions);
			}
		}
		
		private void ShowTimeout()
		{
			if (Animated == true)
			{
				_context.Log(SMLogLevel.WARN, string.Format("UIController:ShowTimeout(): UI {0} did not respond in {1} seconds with its show animation complete callback! ({2})", ResourceId, StateManagerUtils.MaxShowHideTimeout, Time.time));
			}

			// A timeout counts as completion, so the stage actions and events still fire.
			ShowCompleted(null);
		}

		private void ShowCompleted(MonoBehaviour component)
		{
			CancelInvoke("ShowTimeout");
			
			_showing = false;
			
			UIStateManager uiStateMgr = _context.UIStateManager() as UIStateManager;
			// The mask of states the stack has already applied, which lets RunActions skip those
			// actions.
			int stackAppliedActions = uiStateMgr.GetStackState(UIStageTypes.SHOW, this);

			// Execute our show stage
			ExecuteActions(UIStageTypes.SHOW, stackAppliedActions);

			// Internal event that our show callback has completed (framework uses this internally)
			Events.UIStateManagerInternalEvents.TriggerOnUIShownComplete(ResourceId);
			
			// Tell anyone interested that the spinner can be hidden
			Events.UIStateManagerEvents.TriggerOnSpinnerHide();
		}

		private void HideTimeout()
		{
			if (Animated == true)
			{
				_context.Log(SMLogLevel.WARN, string.Format("UIController:HideTimeout(): UI {0} did not respond in {1} seconds with its hide animation complete callback! ({2})", ResourceId, StateManagerUtils.MaxShowHideTimeout, Time.time));
			}
			
			HideCompleted(null);
		}

		private void HideCompleted(MonoBehaviour component)
		{
			CancelInvoke("HideTimeout");
			
			_hiding = false;
			
			UIStateManager uiStateMgr = _context.UIStateManager() as UIStateManager;
			int stackAppliedActions = uiStateMgr.GetStackState(UIStageTypes.HIDE, this);

			// Execute our hide stage
			ExecuteActions(UIStageTypes.HIDE, stackAppliedActions);

			// Remove this state from the stack
			if(TypeOfUI != UITypes.HUD)
			{
				uiStateMgr.Pop(this);
			}

			// Internal event that our hide callback has completed (framework uses this internally)
			Events.UIStateManagerInternalEvents.TriggerOnUIHiddenComplete(ResourceId);
		}
		#endregion
		
		// Builds the actions of every stage
		private void SetupActions()
		{
			foreach(UIStage stage in _stageList)
			{
				stage.Actions = CreateActions(stage._states);
			}
		}
		
		private List<IUIAction> CreateActions(UIStates states)
		{
			List<IUIAction> actions = new List<IUIAction>();

			// Convenience
			Component scenCameraComp = _context.UIStateManager().SceneComponents.ContainsKey("Camera") ? _context.UIStateManager().SceneComponents["Camera"] : null;

			// Actions are added in a fixed order: activate, deactivate, camera, HUD, then custom
			// actions. A stage with both ACTIVATE and DEACTIVATE ends inactive.
			if((states & UIStates.ACTIVATE) != 0)
			{
				actions.Add(new Actions.SetActiveUIAction(gameObject, true));
			}

			// Deactivatee
			if((states & UIStates.DEACTIVATE) != 0)
			{
				actions.Add(new Actions.SetActiveUIAction(gameObject, false));
			}
			
			// Camera activate
			if((states & UIStates.ACTIVATE_CAMERA) != 0 && scenCameraComp != null)
			{
				actions.Add(new Actions.CameraEnableUIAction(scenCameraComp, true));
			}

			// Camera deactivate
			if((states & UIStates.DEACTIVATE_CAMERA) != 0 && scenCameraComp != null)
			{
				actions.Add(new Actions.CameraEnableUIAction(scenCameraComp, false));
			}

			// Hud activate
			if((states & UIStates.ACTIVATE_HUD) != 0)
			{
				actions.Add(new Actions.HudActiveUIAction(true));
			}

			// Hud deactivate
			if((states & UIStates.DEACTIVATE_HUD) != 0)
			{
				actions.Add(new Actions.HudActiveUIAction(false));
			}

			// Additional actions
			_context.CustomUIActions(this, actions, states);
			
			return(actions);
		}
    }
}
