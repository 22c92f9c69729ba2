/*
 * Closes a named window: each Update finds the window on the state manager's stack by name, hides
 * it, and reports success in that same tick.
 */
using Belvevik.Kotr.Services;
using Belvevik.StateManager.API;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
	public class CloseWindowBehaviourTreeNode : IBehaviourTreeNode
	{
		private string _windowToClose;
		private IUIStateManager _uiManager;

		public CloseWindowBehaviourTreeNode (string windowToClose)
		{
			_windowToClose = windowToClose;
		}

		#region IBehaviourTreeNode implementation
		public BehaviourState Update ()
		{
			// The manager is fetched from ClientSingleton on every call; no stored reference is
			// used.
			IUIStateManager uiManager = ClientSingleton.Instance.UIStateManager;

			uiManager.HideUI(uiManager.GetFromStack(_windowToClose));
			return BehaviourState.BTN_SUCCESS;
		}

		public void ResetState ()
		{

		}
		#endregion

	}
}
