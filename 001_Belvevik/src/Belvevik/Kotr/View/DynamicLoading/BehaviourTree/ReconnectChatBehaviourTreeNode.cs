/*
 * Forces a context reconnect once per reset, on the first update. It reports success on every
 * update without waiting for the reconnect.
 */
using System;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Context;


namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
	public class ReconnectChatBehaviourTreeNode : IBehaviourTreeNode
	{
		private Boolean	_triggered;
		public ReconnectChatBehaviourTreeNode ()
		{
		}

		public BehaviourState Update()
		{
			if(!_triggered)
			{
				KotrContext.Instance.ForceReconnect();
				_triggered = true;
			}

			return BehaviourState.BTN_SUCCESS;
		}

		public void ResetState()
		{
			_triggered = false;
		}
	}
}
