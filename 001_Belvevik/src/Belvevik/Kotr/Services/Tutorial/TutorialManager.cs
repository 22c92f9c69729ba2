/*
 * Runs a step-by-step tutorial as a behaviour tree that is ticked externally and reads its inputs
 * from a keyed blackboard. Each tick copies values from registered state handlers, the topmost UI
 * panel, the server tutorial stage, the current scene and the last cinematic state into the
 * blackboard. The tree then evaluates, and its nodes call back into the action methods here, which
 * only record a pending action and its parameters. After the tree update, the last recorded action
 * is carried out against the holder, UI manager or pan-zoom component. Completion, whether reached
 * in the tree, on load or by skipping, goes through NotifyComplete, which sends metrics, restores
 * zooming and fires the completion delegate.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.Model.Pve;
using Belvevik.Lumberjack;
using Belvevik.StateManager.API;
using UnityEngine;
using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.Services.Tutorial
{
    /// <summary>
    /// Acts both as the mediator that owns the tutorial tree and as the IBehaviourTreeManager that
    /// tree nodes use to read blackboard values and request actions. The holder, UI manager,
    /// metrics manager, pan-zoom and transform root are supplied through the Register and Set
    /// methods after construction. Most action paths dereference those references without checks,
    /// so each one must be set before ticking reaches code that uses it.
    /// </summary>
    public class TutorialManager : BaseMediator, IBehaviourTreeManager
    {
        /// <summary>
        /// Signature of the callback raised once by NotifyComplete after the completion metric has
        /// been sent and the completion flag set.
        /// </summary>
        public delegate void OnTutorialComplete();  
        /// <summary>
        /// Blackboard key whose head entry holds the id of the UI panel on top, refreshed on every
        /// tick from the UI manager.
        /// </summary>
        public static string TOPMOST_WINDOW_KEY = "tut_topmost_panel";
        public static string TUTORIAL_STAGE_KEY = "tut_tutorial_state";
        public static string CURRENT_SCENE_KEY = "tut_current_scene";
        public static string INITIAL_TUTORIAL_STATE_KEY = "tut_initial_tutorial_state";
        public static string CINEMATIC_STATE_KEY = "tut_cinematic_state";

        /// <summary>
        /// Invoked from NotifyComplete when non-null, and cleared in OnDestroy so listeners are not
        /// kept alive by this object.
        /// </summary>
        public OnTutorialComplete tutorialCompleteDelegate;

        private IBehaviourTreeNode _rootNode;
        private IUIStateManager _UIManager;
        private MetricsManager _metricsManager;
        private GameConfig _config;
        private Transform _transformRoot;
        private PanZoom _panZoom;
        private TutorialHolder _holder;        
        /// <summary>
        /// Holds -1 until the first blackboard update has read the server stage. UpdateBlackboard
        /// uses that sentinel to decide whether to record the initial stage or to treat an
        /// already-finished tutorial as complete.
        /// </summary>
        private int _tutorialState = -1;
        private bool _isComplete;
        /// <summary>
        /// Set when the tutorial ended without being played through, either because it was already
        /// finished on load or because it was skipped, so NotifyComplete does not send the
        /// completed funnel event.
        /// </summary>
        private bool _skippedForEvents = false;
        
        /// <summary>
        /// The action that the behaviour tree most recently requested during the current tick. It
        /// is reset to TAT_NONE before each tree update, so only the last request made within one
        /// tick is executed.
        /// </summary>
        private TutorialActionType _lastActionRecieived;
        /// <summary>
        /// Parameters captured by the action methods for ExecuteLastActionReceieved to use. Several
        /// actions share fields, such as _savedPosition for both click markers and pans, so values
        /// may carry over from an earlier action.
        /// </summary>
        private string _savedStringValue;
        private object _savedObjectParameter;
        private Vector2 _savedPosition;
        private Vector2 _savedOffset;
        private TutorialArrowPosition _savedArrowPosition;
        private bool _savedBlockAllInput;
        private bool _savedAdvisorOnLeft;
        private bool _savedForceWindowPosition;
        private float _savedWindowOffset;
        private bool _savedShowCircle;
        private TutorialWindow.TutorialWindowState _savedWindowState;
        private float _savedZoomLevel;
        private bool _panComplete;
        private bool _firstTutorialTickDone = false;

        /// <summary>
        /// Maps each key to the head of a singly linked chain of entries. Entries with the same key
        /// are told apart by their AdditionalInfo, which lets several handlers publish under one
        /// key.
        /// </summary>
        private Dictionary<string, TutorialBlackboardInfo> _blackboard;
        /// <summary>
        /// Handlers whose Value is copied into their matching blackboard entry at the start of
        /// every tick.
        /// </summary>
        private List<ITutorialStateHandler> _handlers;
        /// <summary>
        /// Cleared only when the tutorial is found already complete on the very first tick, which
        /// stops EnableNotifications from turning notifications on in that case.
        /// </summary>
        private bool _shouldEnableNotifications = true;
        
        /// <summary>
        /// Seeds the four built-in keys before building the tree so that the tree's conditionals
        /// and UpdateBlackboard always find a head entry for them. The stage starts at the -1
        /// sentinel and the cinematic state at TWS_NONE.
        /// </summary>
        public TutorialManager(GameConfig config) : base()
        {
            _blackboard = new Dictionary<string, TutorialBlackboardInfo>();
            _handlers = new List<ITutorialStateHandler>();
            _blackboard.Add(TUTORIAL_STAGE_KEY, new TutorialBlackboardInfo(null, _tutorialState, null, Vector2.zero));
            _blackboard.Add(TOPMOST_WINDOW_KEY, new TutorialBlackboardInfo(null, string.Empty, null, Vector2.zero));
            _blackboard.Add(CURRENT_SCENE_KEY, new TutorialBlackboardInfo(null, TransitionManager.CurrentScene, null, Vector2.zero));
            _blackboard.Add(CINEMATIC_STATE_KEY, new TutorialBlackboardInfo(null, TutorialWindow.TutorialWindowState.TWS_NONE, null, Vector2.zero));
            // The tree is built once here. _config is assigned after it, so CreateTree must not
            // rely on _config.
            _rootNode = CreateTree();
            _config = config;
        }

        /// <summary>
        /// Drops references to collaborators and the delegate before the base teardown. _UIManager,
        /// _transformRoot, the handler list and the blackboard are not cleared here.
        /// </summary>
        public override void OnDestroy()
        {
            tutorialCompleteDelegate = null;
            _rootNode = null;
            _metricsManager = null;
            _config = null;
            _panZoom = null;
            _holder = null;
            base.OnDestroy();
        }

        /// <summary>
        /// Direct access to the stage index. Setting it back to -1 makes the next UpdateBlackboard
        /// run its first-read logic again.
        /// </summary>
        public int TutorialState
        {
            get { return _tutorialState; }
            set { _tutorialState = value; }
        }

        public bool TutorialComplete
        {
            get { return _isComplete; }
        }

        /// <summary>
        /// Reads straight from the registered holder, so RegisterTutorialHolder must have been
        /// called first.
        /// </summary>
        public bool IsCinematicOpen
        {
            get { return _holder.IsCinematicOpen; }
        }

        /// <summary>
        /// Updates the matching entry in place when one exists. Otherwise it adds a new key with a
        /// single entry. With a null additionalInfo the lookup returns the head entry, so the
        /// head's value is overwritten.
        /// </summary>
        public void SetBlackboardValue(string fieldName, IComparable additionalInfo, IComparable value)
        {
            TutorialBlackboardInfo blackboardInfo = GetBlackboardInfoFromValues(fieldName, additionalInfo);
           
            if (blackboardInfo != null)
            {
                blackboardInfo.Value = value;
            }
            else
            {
                _blackboard.Add(fieldName, new TutorialBlackboardInfo(additionalInfo, value, null, Vector2.zero));
            }
        }

        /// <summary>
        /// Returns null both when the key is absent and when no entry in the chain matches
        /// additionalInfo.
        /// </summary>
        public IComparable GetValueFromBlackboard(string fieldName, IComparable additionalInfo)
        {
            TutorialBlackboardInfo blackboardInfo = GetBlackboardInfoFromValues(fieldName, additionalInfo);
            return blackboardInfo == null ? null : blackboardInfo.Value;
        }

        /// <summary>
        /// Walks the chain for fieldName and returns the first entry whose AdditionalInfo equals
        /// the argument. A null argument always returns the head. For example, with a chain
        /// "tut_building_plot" whose entries are tagged "GARDEN" and then "MONASTIC_GARDENS",
        /// asking for "MONASTIC_GARDENS" fails the head test and then matches the second node.
        /// </summary>
        public TutorialBlackboardInfo GetBlackboardInfoFromValues(string fieldName, IComparable additionalInfo)
        {
            if(_blackboard.ContainsKey(fieldName))
            {
                TutorialBlackboardInfo acquiredInfo = _blackboard[fieldName];

                // The head is tested separately because the loop below only looks at entries after
                // it.
                if(additionalInfo == null || additionalInfo.Equals(acquiredInfo.AdditionalInfo))
                {
                    return acquiredInfo;
                }

                // Equals is called on the argument, which is known to be non-null here, so entries
                // whose AdditionalInfo is null are skipped without error.
                while(acquiredInfo.Next != null)
                {
                    acquiredInfo = acquiredInfo.Next;

                    if(additionalInfo.Equals(acquiredInfo.AdditionalInfo))
                    {
                        return acquiredInfo;
                    }
                }
            }

            return null;
        }

        public void SetMetricsManager(MetricsManager metricsManager)
        {
            _metricsManager = metricsManager;
        }

        public void SetUIStateManager(IUIStateManager manager)
        {
            _UIManager = manager;
        }

        /// <summary>
        /// Returns false only when the key already exists and ignoreDuplicate is set. In that case
        /// no blackboard entry is added, yet the handler stays in _handlers.
        /// </summary>
        public bool RegisterTutorialStateHandler(ITutorialStateHandler handler, bool ignoreDuplicate)
        {
            // Added before the duplicate check, so even a handler rejected for duplication has its
            // value pushed each tick into whichever entry matches its AdditionalInfo.
            _handlers.Add(handler);
            
            if(_blackboard.ContainsKey(handler.FieldName))
            {
                if(ignoreDuplicate)
                {
                    return false;
                }
                
                TutorialBlackboardInfo acquiredInfo = _blackboard[handler.FieldName];
                
                // Appends to the end of the chain without checking whether an entry with the same
                // AdditionalInfo already exists. Lookups return the first match, so a later
                // duplicate is shadowed.
                while(acquiredInfo.Next != null)
                {
                    acquiredInfo = acquiredInfo.Next;
                }
                
                // The entry starts with the handler's current value. UpdateBlackboard then keeps
                // that value current on every tick.
                acquiredInfo.Next = new TutorialBlackboardInfo(handler.AdditionalInfo, handler.Value, handler.AttachedObject, handler.PositionOffset);
            }
            else
            {
                _blackboard.Add(handler.FieldName, new TutorialBlackboardInfo(handler.AdditionalInfo, handler.Value, handler.AttachedObject, handler.PositionOffset));
            }

            return true;
        }
        
        /// <summary>
        /// Removes the handler and the first chain entry it matches, using the same matching rule
        /// as GetBlackboardInfoFromValues.
        /// </summary>
        public void UnregisterTutorialStateHandler(ITutorialStateHandler handler)
        {
            _handlers.Remove(handler);
            
            if(_blackboard.ContainsKey(handler.FieldName))
            {
                TutorialBlackboardInfo acquiredInfo = _blackboard[handler.FieldName];
                
                // Equals is called on the handler's AdditionalInfo, which is non-null past the
                // first test, so a head entry with null AdditionalInfo simply does not match.
                if(handler.AdditionalInfo == null || handler.AdditionalInfo.Equals(acquiredInfo.AdditionalInfo))
                {
                    // Removing the only entry drops the whole key. Otherwise the second entry
                    // becomes the new head.
                    if(acquiredInfo.Next == null)
                    {
                        _blackboard.Remove(handler.FieldName);
                    }
                    else
                    {
                        _blackboard[handler.FieldName] = acquiredInfo.Next;
                    }

                    return;
                }
                
                // A single-entry chain whose head did not match has nothing more to search.
                if(acquiredInfo.Next == null)
                {
                    return;
                }

                // Keeps a trailing pointer so a matched middle or tail entry can be unlinked by
                // bridging previous.Next over it.
                TutorialBlackboardInfo previous = acquiredInfo;
                acquiredInfo = acquiredInfo.Next;

                while(acquiredInfo != null)
                {
                    if(handler.AdditionalInfo.Equals(acquiredInfo.AdditionalInfo))
                    {
                        previous.Next = acquiredInfo.Next;
                        return;
                    }

                    previous = acquiredInfo;
                    acquiredInfo = acquiredInfo.Next;
                }
            }
        }

        public void RegisterTutorialHolder(TutorialHolder holder)
        {
            _holder = holder;
        }
        
        public void UnregisterTutorialHolder()
        {
            _holder = null;
        }

        public void RegisterPanZoom(PanZoom panZoom)
        {
            _panZoom = panZoom;
        }
        
        public void UnregisterPanZoom()
        {
            _panZoom = null;
        }

        public void RegisterTransformRoot(Transform root)
        {
            _transformRoot = root;
        }
        
        public void UnregisterTransformRoot()
        {
            _transformRoot = null;
        }
        
        /// <summary>
        /// Shows the skip button only when the game config is in debug mode. In other builds the
        /// call hides it.
        /// </summary>
        public void SetSkipButtonActive()
        {
            _holder.SetSkipButtonVisible(_config.IsDebug);
        }

        /// <summary>
        /// Does nothing until the settlement has been loaded, and stops for good once the tutorial
        /// is complete.
        /// </summary>
        public void TickTutorial()
        {
            if(ClientSingleton.Instance.SettlementHasBeenLoaded && !_isComplete)
            {
                // Cleared before the tree runs so that an action recorded on an earlier tick is
                // not replayed.
                _lastActionRecieived = TutorialActionType.TAT_NONE;

                // A true result means the server stage showed the tutorial already finished on
                // first read, so the tree is bypassed and completion is announced instead.
                if(!UpdateBlackboard())
                {
                    _rootNode.Update();

                    // A tree node may have called NotifyComplete during this update, and in that
                    // case no pending action is carried out afterwards.
                    if(!_isComplete)
                    {
                        ExecuteLastActionReceieved();
                    }
                }
                else
                {
                    NotifyComplete();
                }
                
                // Recorded after the first run past the load check, so a completed state found on
                // a later first read does not suppress notifications.
                _firstTutorialTickDone = true;
            }
        }

        /// <summary>
        /// Performs the single action recorded during this tick using the saved parameters.
        /// TAT_NONE and any type without a case do nothing.
        /// </summary>
        private void ExecuteLastActionReceieved()
        {
            switch(_lastActionRecieived)
            {
            case TutorialActionType.TAT_SHOW_CLICK_MARKER:
                // Position, offset, circle flag and arrow direction all come from the last
                // DisplayClickMarker call.
                _holder.SetClickPosition(_savedPosition, _savedOffset, _savedShowCircle, _savedArrowPosition);
                break;
            case TutorialActionType.TAT_CANCEL_BLOCKER:
                _holder.SetBlockersActive(false);
                break;
            case TutorialActionType.TAT_OPEN_WINDOW:
                // Creates the panel by id with the saved argument and shows it, then hides the
                // skip button.
                _UIManager.ShowUI(_UIManager.InstantiateUI(_savedStringValue, _savedObjectParameter));
                _holder.SetSkipButtonVisible(false);
                break;
            case TutorialActionType.TAT_SHOW_CINEMATIC:
                _holder.ShowCinematic(_savedWindowState, true);
                break;
            case TutorialActionType.TAT_UPDATE_CINEMATIC:
                _holder.ShowCinematic(_savedWindowState, false);
                break;
            case TutorialActionType.TAT_CLOSE_CINEMATIC:
                _holder.HideCinematic();
                break;
            case TutorialActionType.TAT_PAN:
                // When the pan was requested with blockAllInput, the holder's BlockAllInput is
                // called with false before panning starts.
                if(_savedBlockAllInput)
                {
                    _holder.BlockAllInput(false);
                }

                // Converts the saved world position into _transformRoot's local space and negates
                // it. For example, with the root at the origin and unscaled, a saved position of
                // (3, 2) is passed as (-3, -2).
                _panZoom.PanToWorldPosition((Vector2)(_transformRoot.InverseTransformPoint((Vector3)_savedPosition) * -1), 1);
                // Subscribes once per pan. HandlePanComplete unsubscribes itself, so each pan
                // produces at most one completion flag.
                _panZoom.OnTargetReached += HandlePanComplete;
                break;
            case TutorialActionType.TAT_ZOOM:
                _panZoom.SetTargetZoom(_savedZoomLevel);
                break;
            case TutorialActionType.TAT_PAN_ZOOM:
                if(_savedBlockAllInput)
                {
                    _holder.BlockAllInput(false);
                }

                // The zoom target is set as a fraction of the component's min–max range before the
                // pan starts, unlike TAT_ZOOM, which passes the value to SetTargetZoom.
                _panZoom.SetTargetZoomAsPercentOfMinMax(_savedZoomLevel);
                _panZoom.PanToWorldPosition((Vector2)(_transformRoot.InverseTransformPoint((Vector3)_savedPosition) * -1), 0.2f);
                _panZoom.OnTargetReached += HandlePanComplete;
                break;
            }
        }

        /// <summary>
        /// Refreshes every blackboard entry the tree reads, and returns true only when the very
        /// first read finds the tutorial already finished.
        /// </summary>
        private bool UpdateBlackboard()
        {
            // Copies each handler's current value into the entry matching its key and
            // AdditionalInfo.
            foreach(ITutorialStateHandler handler in _handlers)
            {
                TutorialBlackboardInfo acquiredInfo = GetBlackboardInfoFromValues(handler.FieldName, handler.AdditionalInfo);

                if(acquiredInfo != null)
                {
                    acquiredInfo.Value = handler.Value;
                }
                else
                {
                    // Logged rather than thrown, so a handler whose entry has been unlinked is
                    // reported on every tick while the others keep updating.
                    Belvevik.Lumberjack.Logger.LogUi((LogLevel.ERROR), string.Format("Unable to find '{0}' - '{1}' - should not happen", handler.FieldName, handler.AdditionalInfo));
                }
            }

            // Requires the UI manager to be set. The head entry of TOPMOST_WINDOW_KEY always
            // exists because the constructor seeds it.
            string topmost = _UIManager.GetPanelIdOnTop();
            GetBlackboardInfoFromValues(TOPMOST_WINDOW_KEY, null).Value = topmost;

            int stage = SettlementService.GetTutorialStage();
            // The stage index starts at 1 and grows by one for each consecutive set bit of the
            // server stage, counting from the lowest bit.
            int index = 1;

            // Stops at the first clear bit. For stage 7 (binary 111), i runs 1, 2 and 4, all set,
            // so index becomes 4. For stage 5 (binary 101), only bit 1 counts and index becomes 2.
            // For stage 0, index stays 1.
            for(int i = 1; (i & stage) == i; i <<= 1)
            {
                index++;
            }

            // Runs only on the first read after construction, or after TutorialState has been set
            // back to -1.
            if(_tutorialState == -1)
            {
                // The tutorial is already finished, so it is marked complete and treated as
                // skipped for metrics, which stops the completed event from being sent.
                if(index == Belvevik.Kotr.Model.Kingdom.MAX_TUTORIAL_CLIENT_STATE)
                {
                    _isComplete = true;
                    _skippedForEvents = true;
                    
                    // Notifications stay off only if this happens before any tick has completed.
                    if(!_firstTutorialTickDone)
                    {
                        _shouldEnableNotifications = false;
                    }

                    return true;
                }
                else
                {
                    // Sends the start event with the stage the player resumes at, and records that
                    // stage under INITIAL_TUTORIAL_STATE_KEY. The Queue and Recruit sections
                    // compare against that stored stage.
                    _metricsManager.SendMetricsEvent("funnel.fte.tutorial_started", index);
                    _blackboard.Add(INITIAL_TUTORIAL_STATE_KEY, new TutorialBlackboardInfo(null, index, null, Vector2.zero));
                }
            }

            // Later reads overwrite the stage on every tick, but INITIAL_TUTORIAL_STATE_KEY keeps
            // the first value.
            _tutorialState = index;
            GetBlackboardInfoFromValues(TUTORIAL_STAGE_KEY, null).Value = _tutorialState;
            GetBlackboardInfoFromValues(CURRENT_SCENE_KEY, null).Value = TransitionManager.CurrentScene;
            // Uses the window's last completed state. The tree waits on this value to know when a
            // cinematic has been dismissed.
            GetBlackboardInfoFromValues(CINEMATIC_STATE_KEY, null).Value = TutorialWindow.LastCompletedState;

            // Zooming is switched off on every tick while the tutorial runs. NotifyComplete
            // switches it back on.
            if(_panZoom != null)
            {
                _panZoom.AllowZooming = false;
            }

            return false;
        }

        /// <summary>
        /// Records the marker request only. The holder is updated after the tree finishes the tick,
        /// and only if no later action request replaces this one in the same tick.
        /// </summary>
        public void DisplayClickMarker(Vector2 markerPosition, Vector2 offset, TutorialArrowPosition arrowPosition, bool showCircle)
        {
            _savedPosition = markerPosition;
            _savedOffset = offset;
            _savedArrowPosition = arrowPosition;
            _savedShowCircle = showCircle;
            
            _lastActionRecieived = TutorialActionType.TAT_SHOW_CLICK_MARKER;
        }

        /// <summary>
        /// Records a request only. ExecuteLastActionReceieved has no case for this type, so within
        /// the tick its effect is to replace an earlier request.
        /// </summary>
        public void HideClickMarkerAction()
        {
            _lastActionRecieived = TutorialActionType.TAT_HIDE_CLICK_MARKER;
        }
        
        public void ShowCinematic(TutorialWindow.TutorialWindowState state)
        {
            _savedWindowState = state;
            _lastActionRecieived = TutorialActionType.TAT_SHOW_CINEMATIC;
        }
        
        public void UpdateCinematic(TutorialWindow.TutorialWindowState state)
        {
            _savedWindowState = state;
            _lastActionRecieived = TutorialActionType.TAT_UPDATE_CINEMATIC;
        }
        
        public void CloseCinematic()
        {
            _lastActionRecieived = TutorialActionType.TAT_CLOSE_CINEMATIC;
        }
        
        public void CancelBlockerAction()
        {
            _lastActionRecieived = TutorialActionType.TAT_CANCEL_BLOCKER;
        }
        
        /// <summary>
        /// Acts at once rather than through the pending action, and does nothing if no holder is
        /// registered.
        /// </summary>
        public void CancelAllAction()
        {
            if(_holder != null)
            {
                _holder.ClearAll();
            }
        }
        
        public void OpenWindowAction(string windowToOpen, object argument)
        {
            _savedStringValue = windowToOpen;
            _savedObjectParameter = argument;
            _lastActionRecieived = TutorialActionType.TAT_OPEN_WINDOW;
        }
        
        /// <summary>
        /// The target is a world position, which is converted relative to _transformRoot when the
        /// pan runs.
        /// </summary>
        public void PanAction(bool blockAllInput, Vector2 targetPosition)
        {
            _savedBlockAllInput = blockAllInput;
            _savedPosition = targetPosition;
            _lastActionRecieived = TutorialActionType.TAT_PAN;
        }
        
        public void ZoomAction(bool blockAllInput, float zoomValue)
        {
            _savedBlockAllInput = blockAllInput;
            _savedZoomLevel = zoomValue;
            _lastActionRecieived = TutorialActionType.TAT_ZOOM;
        }
        
        public void PanAndZoomAction(bool blockAllInput, Vector2 targetPosition, float zoomValue)
        {
            _savedBlockAllInput = blockAllInput;
            _savedZoomLevel = zoomValue;
            _savedPosition = targetPosition;
            _lastActionRecieived = TutorialActionType.TAT_PAN_ZOOM;
        }
        
        /// <summary>
        /// Raised by the pan-zoom component when the pan target is reached. It sets the flag that
        /// HasPanCompleted reports.
        /// </summary>
        private void HandlePanComplete()
        {
            _panComplete = true;
            _panZoom.OnTargetReached -= HandlePanComplete;
        }

        /// <summary>
        /// Consumes the flag, so only the first call after a finished pan returns true.
        /// </summary>
        public bool HasPanCompleted()
        {
            if(_panComplete)
            {
                _panComplete = false;
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Compares against the current zoom with a tolerance of 0.01. For example, a zoom of 0.995
        /// matches a target of 1, while 0.98 does not.
        /// </summary>
        public bool IsAtZoomLevel(float zoomLevel)
        {
            return Mathf.Abs(_panZoom.GetZoom() - zoomLevel) < 0.01f;
        }

        /// <summary>
        /// Tells the holder which side of the highlighted target the marker arrow is placed on.
        /// </summary>
        public enum TutorialArrowPosition
        {
            TUTAP_TOP,
            TUTAP_LEFT,
            TUTAP_BOTTOM,
            TUTAP_RIGHT
        }
        
        /// <summary>
        /// Kinds of deferred action that the tree can request and ExecuteLastActionReceieved
        /// carries out.
        /// </summary>
        private enum TutorialActionType
        {
            /// <summary>
            /// Means no action was requested this tick. TickTutorial sets it before each tree
            /// update.
            /// </summary>
            TAT_NONE,
            TAT_SHOW_CLICK_MARKER,
            TAT_HIDE_CLICK_MARKER,
            TAT_SHOW_CINEMATIC,
            TAT_UPDATE_CINEMATIC,
            TAT_CLOSE_CINEMATIC,
            TAT_CANCEL_BLOCKER,
            TAT_OPEN_WINDOW,
            TAT_PAN,
            TAT_ZOOM,
            TAT_PAN_ZOOM
        }

        /// <summary>
        /// Shared end point for finishing normally, being already complete on load and skipping. It
        /// relies on the holder being registered and, unless the tutorial was skipped, on the
        /// metrics manager being set.
        /// </summary>
        public void NotifyComplete()
        {
            // Skipped or already-finished tutorials do not count as completed in the funnel.
            if(!_skippedForEvents)
            {
                _metricsManager.SendMetricsEvent("funnel.fte.tutorial_completed");
            }

            _isComplete = true;
            // The external completion notification is sent on every path, whether or not the
            // tutorial was skipped.
            CrossComs.NotifyNanigansTutorialComplete();

            if(tutorialCompleteDelegate != null)
            {
                tutorialCompleteDelegate();
            }
            
            // Removes any markers, blockers or cinematics left by the tutorial.
            _holder.ClearAll();

            if(_panZoom != null)
            {
                _panZoom.AllowZooming = true;
                // Resets the zoom to the middle of the allowed range and re-enables zooming.
                _panZoom.SetZoomAsPercentOfMinMax(0.5f, Vector2.zero);
                
                // force all panzooms in the scene to allow zooming
                PanZoom[] foundPanZooms = _panZoom.transform.parent.parent.gameObject.GetComponentsInChildren<PanZoom>(true);
                
                // GetComponentsInChildren with true also finds inactive objects under the
                // grandparent of this pan-zoom's transform.
                foreach(PanZoom panZoomInstance in foundPanZooms)
                {
                    panZoomInstance.AllowZooming = true;
                }
            }
            
            // Only enables notifications if they were not suppressed by finding the tutorial
            // complete on the first tick.
            EnableNotifications();
        }

        /// <summary>
        /// Also called by tree nodes through the manager interface, under the same guard.
        /// </summary>
        public void EnableNotifications()
        {
            if(_shouldEnableNotifications)
            {
                SettlementService.EnableNotifications();
            }
        }

        /// <summary>
        /// Sends three metrics, tells the settlement service to skip, and then completes.
        /// </summary>
        public void SkipTutorial()
        {
            _metricsManager.SendMetricsEvent("funnel.fte.tutorial_skipped");
            // Includes the stage index reached, for example "...stepsCompleted.3", and the screen
            // resolution, for example "...resolution.1920x1080".
            _metricsManager.SendMetricsEvent(string.Format("funnel_stats.fte.tutorial_skipped.stepsCompleted.{0}", _tutorialState));
            _metricsManager.SendMetricsEvent(string.Format("funnel_stats.fte.tutorial_skipped.resolution.{0}x{1}", Screen.currentResolution.width, Screen.currentResolution.height));
            SettlementService.SkipTutorial();
            // Set before NotifyComplete so the completed event is not sent for a skip.
            _skippedForEvents = true;

            NotifyComplete();
        }

        /// <summary>
        /// Returns Vector3.zero when the transform root has no WorldMapManager or when no PvE
        /// target of the given level exists.
        /// </summary>
        public Vector3 GetWorldPositionForPVECamp(int level)
        {
            Vector3 toReturn = Vector3.zero;
            // The world map component is looked up on the registered transform root, so
            // RegisterTransformRoot must have been called first.
            WorldMapManager worldMap = _transformRoot.gameObject.GetComponent<WorldMapManager>();
            
            if(worldMap != null)
            {
                Target targetInfo = worldMap.GetFirstPVETargetOfLevel(level);

                if(targetInfo != null)
                {
                    // Tile Y is negated and the result is scaled by 128 units per tile. For
                    // example, tile (5, 8) becomes (640, -1024, 0) before panZoomGroup transforms
                    // it into world space.
                    Vector3 targetPositionOnWorldMap = new Vector3(targetInfo.Position.X, -targetInfo.Position.Y, 0);
                    targetPositionOnWorldMap *= 128;

                    toReturn = _panZoom.panZoomGroup.TransformPoint(targetPositionOnWorldMap);
                }
            }
            
            return toReturn;
        }
        
        /// <summary>
        /// Offsets from the camp back toward the player's own location by half the distance, using
        /// integer division that truncates toward zero, e.g. 7 / 2 is 3 and -7 / 2 is -3. Returns
        /// Vector3.zero when nothing is found.
        /// </summary>
        public Vector3 GetMidpointToPVECamp(int level)
        {
            Vector3 toReturn = Vector3.zero;
            WorldMapManager worldMap = _transformRoot.gameObject.GetComponent<WorldMapManager>();
            
            if(worldMap != null)
            {
                Target targetInfo = worldMap.GetFirstPVETargetOfLevel(level);
                
                if(targetInfo != null)
                {
                    // For example, with the player at (10, 4) and the camp at (17, -3), xdist is 7
                    // and ydist is -7. The tile used is (17 - 3, -3 + 3) = (14, 0), and Y is then
                    // negated.
                    int xdist = targetInfo.Position.X - worldMap.MyLocationPoint.X;
                    int ydist = targetInfo.Position.Y - worldMap.MyLocationPoint.Y;

                    // Unlike GetWorldPositionForPVECamp, the tile is converted through
                    // MapTouchCapture.TileToWorld before the same scale by 128 and the same
                    // transform.
                    Vector3 targetPositionOnWorldMap = MapTouchCapture.TileToWorld(targetInfo.Position.X - xdist / 2, -(targetInfo.Position.Y - ydist / 2), 0);
                    targetPositionOnWorldMap *= 128;
                    
                    toReturn = _panZoom.panZoomGroup.TransformPoint(targetPositionOnWorldMap);
                }
            }
            
            return toReturn;
        }

        /// <summary>
        /// Builds the root from sections added in order: a completion section first, then sections
        /// for stages 1 to 5. Each section is a sequence whose first child is a conditional on
        /// TUTORIAL_STAGE_KEY. Within a section, most steps are wrapped in
        /// SucceedOnceDecoratorBehaviourTreeNode, while click-marker steps are added unwrapped.
        /// </summary>
        private IBehaviourTreeNode CreateTree()
        {
            // These list buffers are cleared and refilled for each section, and each one is passed
            // to a node constructor before its next Clear.
            List<IBehaviourTreeNode> sequenceBuffer = new List<IBehaviourTreeNode>();
            List<IBehaviourTreeNode> sectionBuffer1 = new List<IBehaviourTreeNode>();
            List<IBehaviourTreeNode> concurrencyBuffer = new List<IBehaviourTreeNode>();
            List<IBehaviourTreeNode> subSequenceBuffer = new List<IBehaviourTreeNode>();
            #region Check Tutorial Complete Node
            // The completion section is gated on the stage reaching
            // Kingdom.MAX_TUTORIAL_CLIENT_STATE and ends with a node that finishes the tutorial.
            sectionBuffer1.Clear();

            // check if the stage is complete
            sectionBuffer1.Add(new ConditionalBehaviourTreeNode<int, IComparable>(this, TUTORIAL_STAGE_KEY, ConditionalTreeNodeComparisonType.GREATER_THAN_OR_EQUAL, Kingdom.MAX_TUTORIAL_CLIENT_STATE, null));
            // cancel all tutorial actions
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new CancelAllActionBehaviourTreeNode(this)));
            // wait until the PVE attack screen is no longer on top
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<string, string>(this, TOPMOST_WINDOW_KEY, ConditionalTreeNodeComparisonType.NOT_EQUAL, "SendPVEAttackScreen", null)));
            // wait before starting end cinematic
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new WaitForXSecondsActionBehaviourTreeNode(2f)));
            // start merek attacking cinematic
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new OpenCinematicActionBehaviourTreeNode(this, TutorialWindow.TutorialWindowState.TWS_MEREK_ATTACKING)));
            // Each cinematic is followed by a conditional that waits until CINEMATIC_STATE_KEY
            // reports that state as completed.
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<TutorialWindow.TutorialWindowState, IComparable>(this, CINEMATIC_STATE_KEY, ConditionalTreeNodeComparisonType.EQUAL, TutorialWindow.TutorialWindowState.TWS_MEREK_ATTACKING, null)));
            // return to settlement
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new OpenSceneActionBehaviourTreeNode("settlement")));
            // Waits until UpdateBlackboard reports the settlement scene as current.
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<string, string>(this, CURRENT_SCENE_KEY, ConditionalTreeNodeComparisonType.EQUAL, "settlement", null)));
            // load the ending cinematic
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new OpenCinematicActionBehaviourTreeNode(this, TutorialWindow.TutorialWindowState.TWS_END_TUTORIAL)));
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<TutorialWindow.TutorialWindowState, IComparable>(this, CINEMATIC_STATE_KEY, ConditionalTreeNodeComparisonType.EQUAL, TutorialWindow.TutorialWindowState.TWS_END_TUTORIAL, null)));
            // close the cinematic
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new CloseCinematicActionBehaviourTreeNode(this)));
            // goto the quests screen
            sectionBuffer1.Add(new ShowClickMarkerActionBehaviourTreeNode(this, "tut_quests_button", null, TutorialArrowPosition.TUTAP_TOP, true));
            // The final click marker stays until the quests screen is the topmost panel.
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<string, string>(this, TOPMOST_WINDOW_KEY, ConditionalTreeNodeComparisonType.EQUAL, "QuestsScreen", null)));
            // notify tutorial as finished
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new NotifyTutorialFinishedBehaviourTreeNode(this)));

            // Added first among the root's children, ahead of all stage sections.
            sequenceBuffer.Add(new SequenceBehaviourTreeNode(sectionBuffer1));
            #endregion

            #region Welcome
            // The stage 1 section shows two welcome cinematic states, records a dismissal metric,
            // shows the skip button and marks the timber district flag.
            sectionBuffer1.Clear();

            // Matches only when the server stage bits yield an index of exactly 1.
            sectionBuffer1.Add(new ConditionalBehaviourTreeNode<int, IComparable>(this, TUTORIAL_STAGE_KEY, ConditionalTreeNodeComparisonType.EQUAL, 1, null));
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new OpenCinematicActionBehaviourTreeNode(this, TutorialWindow.TutorialWindowState.TWS_WELCOME)));
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<TutorialWindow.TutorialWindowState, IComparable>(this, CINEMATIC_STATE_KEY, ConditionalTreeNodeComparisonType.EQUAL, TutorialWindow.TutorialWindowState.TWS_WELCOME, null)));
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new SendMetricsEventBehaviourTreeNode("funnel.fte.tutorial_welcome_dismissed")));
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new UpdateCinematicActionBehaviourTreeNode(this, TutorialWindow.TutorialWindowState.TWS_WELCOME_1)));
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<TutorialWindow.TutorialWindowState, IComparable>(this, CINEMATIC_STATE_KEY, ConditionalTreeNodeComparisonType.EQUAL, TutorialWindow.TutorialWindowState.TWS_WELCOME_1, null)));
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new CloseCinematicActionBehaviourTreeNode(this)));
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new SetSkipButtonActiveBehaviourTreeNode(this)));
            // The additional info "TIMBER_PRODUCTION" selects which handler's entry under
            // "tut_district_flag" supplies the marker position.
            sectionBuffer1.Add(new ShowClickMarkerActionBehaviourTreeNode(this, "tut_district_flag", "TIMBER_PRODUCTION", TutorialArrowPosition.TUTAP_RIGHT, true));

            sequenceBuffer.Add(new SequenceBehaviourTreeNode(sectionBuffer1));
            #endregion

            #region Buildings
            sectionBuffer1.Clear();

            // The stage 2 section pans to the gardens plot, marks it, waits for the build popup
            // and then marks its build button.
            sectionBuffer1.Add(new ConditionalBehaviourTreeNode<int, IComparable>(this, TUTORIAL_STAGE_KEY, ConditionalTreeNodeComparisonType.EQUAL, 2, null));
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new OpenCinematicActionBehaviourTreeNode(this, TutorialWindow.TutorialWindowState.TWS_BUILDINGS)));
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<TutorialWindow.TutorialWindowState, IComparable>(this, CINEMATIC_STATE_KEY, ConditionalTreeNodeComparisonType.EQUAL, TutorialWindow.TutorialWindowState.TWS_BUILDINGS, null)));
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new CloseCinematicActionBehaviourTreeNode(this)));
            // The key and additional info passed here are the same pair that the following click
            // marker uses.
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new PanAndZoomActionBehaviourTreeNode(this, "tut_building_plot", "MONASTIC_GARDENS", 1f, true)));
            sectionBuffer1.Add(new ShowClickMarkerActionBehaviourTreeNode(this, "tut_building_plot", "MONASTIC_GARDENS", TutorialArrowPosition.TUTAP_RIGHT, true));
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<string, string>(this, TOPMOST_WINDOW_KEY, ConditionalTreeNodeComparisonType.EQUAL, "PopupWindow", null)));
            sectionBuffer1.Add(new ShowClickMarkerActionBehaviourTreeNode(this, "tut_building_screen_build_button", null, TutorialArrowPosition.TUTAP_LEFT, true));

            sequenceBuffer.Add(new SequenceBehaviourTreeNode(sectionBuffer1));
            #endregion
            
            #region Queue
            sectionBuffer1.Clear();

            // The stage 3 section marks the queue and then the speed-up button once the queue
            // window is on top.
            sectionBuffer1.Add(new ConditionalBehaviourTreeNode<int, IComparable>(this, TUTORIAL_STAGE_KEY, ConditionalTreeNodeComparisonType.EQUAL, 3, null));

            // The two children run under a ConcurrentBehaviourTreeNode: a check that the player
            // started at stage 3, and the queue marker.
            concurrencyBuffer.Clear();
            concurrencyBuffer.Add(new ConditionalBehaviourTreeNode<int, IComparable>(this, INITIAL_TUTORIAL_STATE_KEY, ConditionalTreeNodeComparisonType.EQUAL, 3, null));
            concurrencyBuffer.Add(new ShowClickMarkerActionBehaviourTreeNode(this, "tut_queue", null, TutorialArrowPosition.TUTAP_LEFT, true));
            
            // The section's own buffer stays in use after this, and more steps are appended after
            // the concurrent node.
            sectionBuffer1.Add(new ConcurrentBehaviourTreeNode(concurrencyBuffer));
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<string, string>(this, TOPMOST_WINDOW_KEY, ConditionalTreeNodeComparisonType.EQUAL, "QueueWindow", null)));
            sectionBuffer1.Add(new ShowClickMarkerActionBehaviourTreeNode(this, "tut_queue_speedup_button", "build", TutorialArrowPosition.TUTAP_LEFT, true));

            sequenceBuffer.Add(new SequenceBehaviourTreeNode(sectionBuffer1));
            #endregion

            #region Recruit Node
            sectionBuffer1.Clear();

            // The stage 4 section turns notifications on, may close a leftover popup and queue
            // window, shows the recruit cinematic and guides the recruit count and button.
            sectionBuffer1.Add(new ConditionalBehaviourTreeNode<int, IComparable>(this, TUTORIAL_STAGE_KEY, ConditionalTreeNodeComparisonType.EQUAL, 4, null));
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new SetNotifcationsStateBehaviourTreeNode(this, true)));
            
            concurrencyBuffer.Clear();
            // The first child is a LogicalOrDecoratorBehaviourTreeNode that is true when the
            // player did not start at stage 4 or when a popup is on top.
            concurrencyBuffer.Add(new LogicalOrDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<int, IComparable>(this, INITIAL_TUTORIAL_STATE_KEY, ConditionalTreeNodeComparisonType.NOT_EQUAL, 4, null),
                new ConditionalBehaviourTreeNode<string, string>(this, TOPMOST_WINDOW_KEY, ConditionalTreeNodeComparisonType.EQUAL, "PopupWindow", null)));

            // The subsequence waits for a popup, marks its close button, waits for it to close,
            // then closes the queue window and waits until it is no longer on top.
            subSequenceBuffer.Clear();
            subSequenceBuffer.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<string, string>(this, TOPMOST_WINDOW_KEY, ConditionalTreeNodeComparisonType.EQUAL, "PopupWindow", null)));
            subSequenceBuffer.Add(new ShowClickMarkerActionBehaviourTreeNode(this, "tut_popup_window_close", null, TutorialArrowPosition.TUTAP_LEFT, true));
            subSequenceBuffer.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<string, string>(this, TOPMOST_WINDOW_KEY, ConditionalTreeNodeComparisonType.NOT_EQUAL, "PopupWindow", null)));
            subSequenceBuffer.Add(new SucceedOnceDecoratorBehaviourTreeNode(new CloseWindowBehaviourTreeNode("QueueWindow")));
            subSequenceBuffer.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<string, string>(this, TOPMOST_WINDOW_KEY, ConditionalTreeNodeComparisonType.NOT_EQUAL, "QueueWindow", null)));
            // subSequenceBuffer is used only for this sequence.
            concurrencyBuffer.Add(new SequenceBehaviourTreeNode(subSequenceBuffer));

            sectionBuffer1.Add(new ConcurrentBehaviourTreeNode(concurrencyBuffer));
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new OpenCinematicActionBehaviourTreeNode(this, TutorialWindow.TutorialWindowState.TWS_RECRUIT)));
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<TutorialWindow.TutorialWindowState, IComparable>(this, CINEMATIC_STATE_KEY, ConditionalTreeNodeComparisonType.EQUAL, TutorialWindow.TutorialWindowState.TWS_RECRUIT, null)));
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new CloseCinematicActionBehaviourTreeNode(this)));
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new PanAndZoomActionBehaviourTreeNode(this, "tut_keep_button", null, 1f, true)));
            sectionBuffer1.Add(new ShowClickMarkerActionBehaviourTreeNode(this, "tut_keep_button", null, TutorialArrowPosition.TUTAP_RIGHT, true));
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<string, string>(this, TOPMOST_WINDOW_KEY, ConditionalTreeNodeComparisonType.EQUAL, "MilitaryScreen", null)));
            sectionBuffer1.Add(new ShowClickMarkerActionBehaviourTreeNode(this, "tut_recruit_number", null, TutorialArrowPosition.TUTAP_TOP, true));
            // The int,int conditional reads the "tut_recruit_number" entry tagged with additional
            // info 1 and compares it with 2, and the next one compares the same entry with 5.
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<int, int>(this, "tut_recruit_number", ConditionalTreeNodeComparisonType.GREATER_THAN_OR_EQUAL, 2, 1)));
            sectionBuffer1.Add(new HideClickMarkerActionBehaviourTreeNode(this));
            // The marker is hidden between the two thresholds, and a new marker on the recruit
            // button follows once the count reaches 5.
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<int, int>(this, "tut_recruit_number", ConditionalTreeNodeComparisonType.GREATER_THAN_OR_EQUAL, 5, 1)));
            sectionBuffer1.Add(new ShowClickMarkerActionBehaviourTreeNode(this, "tut_recruit_recruit_button", 1, TutorialArrowPosition.TUTAP_TOP, true));

            sequenceBuffer.Add(new SequenceBehaviourTreeNode(sectionBuffer1));
            #endregion
            
            #region Orc Node
            sectionBuffer1.Clear();

            // The stage 5 section shows two cinematic states, sends the player to the world map,
            // pans to and marks the level 1 PvE camp, turns notifications off and marks the attack
            // button.
            sectionBuffer1.Add(new ConditionalBehaviourTreeNode<int, IComparable>(this, TUTORIAL_STAGE_KEY, ConditionalTreeNodeComparisonType.EQUAL, 5, null));
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new OpenCinematicActionBehaviourTreeNode(this, TutorialWindow.TutorialWindowState.TWS_ORCS)));
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<TutorialWindow.TutorialWindowState, IComparable>(this, CINEMATIC_STATE_KEY, ConditionalTreeNodeComparisonType.EQUAL, TutorialWindow.TutorialWindowState.TWS_ORCS, null)));
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new UpdateCinematicActionBehaviourTreeNode(this, TutorialWindow.TutorialWindowState.TWS_MEREK)));
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<TutorialWindow.TutorialWindowState, IComparable>(this, CINEMATIC_STATE_KEY, ConditionalTreeNodeComparisonType.EQUAL, TutorialWindow.TutorialWindowState.TWS_MEREK, null)));
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new CloseCinematicActionBehaviourTreeNode(this)));
            sectionBuffer1.Add(new ShowClickMarkerActionBehaviourTreeNode(this, "tut_worldmap_button", null, TutorialArrowPosition.TUTAP_TOP, true));
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<string, string>(this, CURRENT_SCENE_KEY, ConditionalTreeNodeComparisonType.EQUAL, "worldmap", null)));
            // Level 1 selects the camp through WorldMapManager.GetFirstPVETargetOfLevel.
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new PanToPVEActionBehaviourTreeNode(this, 1)));
            sectionBuffer1.Add(new ShowClickMarkerOnPVECampActionBehaviourTreeNode(this, 1, TutorialArrowPosition.TUTAP_TOP));
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new SetNotifcationsStateBehaviourTreeNode(this, false)));
            sectionBuffer1.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<string, string>(this, TOPMOST_WINDOW_KEY, ConditionalTreeNodeComparisonType.EQUAL, "SendPVEAttackScreen", null)));
            sectionBuffer1.Add(new ShowClickMarkerActionBehaviourTreeNode(this, "tut_pve_attack_button", null, TutorialArrowPosition.TUTAP_TOP, true));

            sequenceBuffer.Add(new SequenceBehaviourTreeNode(sectionBuffer1));
            #endregion

            // The root receives the sections in the order added, with the completion section
            // first.
            IBehaviourTreeNode rootNode = new PriorityBehaviourTreeNode(sequenceBuffer);
            
            return rootNode;
        }
    }
}
