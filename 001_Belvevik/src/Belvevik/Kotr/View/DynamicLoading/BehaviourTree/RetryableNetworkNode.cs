/*
 * Base for nodes that make one network request and turn its outcome into a behaviour state. On the
 * first update after a reset, it subscribes the shared web-comm handlers and the subclass's own,
 * marks itself waiting and calls MakeRequest. Subclass callbacks and the shared handlers then move
 * _state, which Update maps to a result on later ticks. An exception event reaches
 * HandleChildCallback as a failure with code -3. A web-comm error writes offline error details to
 * the blackboard and ends in a no-retry failure.
 */
using Belvevik.Lumberjack;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Events;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
	public abstract class RetryableNetworkNode : IBehaviourTreeNode
	{
		protected DynamicLoadingNGUIMediator		_manager;
		protected enum InnerState { todo, waiting, completed_ok, completed_failed, completed_failed_dont_retry }
		protected InnerState						_state;

		protected abstract void RegisterChildEvents();
		protected abstract void UnregisterChildEvents();
		protected abstract void MakeRequest();
		protected abstract void HandleChildCallback(bool successful, int code, string msg);
		public int Code {protected set; get;}
		public string Message {protected set; get;}

		public RetryableNetworkNode(DynamicLoadingNGUIMediator manager)
		{
			_manager = manager;
			_state = InnerState.todo;
		}

		~RetryableNetworkNode()
		{
			UnregisterEvents();
		}

		protected void HandleOnWebCommExceptionEventOccured(string text)
		{
			HandleChildCallback(false, -3, text);
		}

		private void HandleOnWebCommErrorEventOccured(string text)
		{
			// Unsubscribing first keeps further events from reaching this node after it has given
			// up.
			UnregisterEvents();

            _manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION);
            _manager.SetBlackboardValue("load_error_type", null, Belvevik.Kotr.Events.Startup.DownloadIssueType.offline);
			_manager.SetBlackboardValue("load_error_subtype", null , 0);
            _manager.SetBlackboardValue("load_error_message", null, text);
            // Reported as BTN_FAILURE_DONT_RETRY, which a retry wrapper treats as final.
            _state = InnerState.completed_failed_dont_retry;
		}

		public BehaviourState Update()
		{
			switch(_state)
			{
			case InnerState.todo:
				RegisterEvents();
				// Events are registered and the state set to waiting before the request, so a
				// callback that fires at once is neither missed nor overwritten.
				_state = InnerState.waiting;
				MakeRequest();
				return BehaviourState.BTN_RUNNING;

			case InnerState.waiting:
				return BehaviourState.BTN_RUNNING;

			case InnerState.completed_ok:
				return BehaviourState.BTN_SUCCESS;

			case InnerState.completed_failed:
				return BehaviourState.BTN_FAILURE;

			case InnerState.completed_failed_dont_retry:
				return BehaviourState.BTN_FAILURE_DONT_RETRY;

			default:
				return BehaviourState.BTN_FAILURE;
			}
		}

		public void ResetState()
		{
			// Events stay subscribed here; the next Update registers them again, and
			// RegisterEvents keeps them from doubling.
			_state = InnerState.todo;
		}

		protected void UnregisterEvents()
		{
			UnregisterChildEvents();
			Belvevik.Kotr.Events.Accounts.OnWebCommExceptionEventOccured -= HandleOnWebCommExceptionEventOccured;
			Belvevik.Kotr.Events.Accounts.OnWebCommErrorEventOccured -= HandleOnWebCommErrorEventOccured;
		}

		protected void RegisterEvents()
		{
			// Removing each handler before adding it means repeated registration leaves exactly
			// one subscription.
			Belvevik.Kotr.Events.Accounts.OnWebCommExceptionEventOccured -= HandleOnWebCommExceptionEventOccured;
			Belvevik.Kotr.Events.Accounts.OnWebCommExceptionEventOccured += HandleOnWebCommExceptionEventOccured;
			
			Belvevik.Kotr.Events.Accounts.OnWebCommErrorEventOccured -= HandleOnWebCommErrorEventOccured;
			Belvevik.Kotr.Events.Accounts.OnWebCommErrorEventOccured += HandleOnWebCommErrorEventOccured;

			RegisterChildEvents();
		}
	}

}
