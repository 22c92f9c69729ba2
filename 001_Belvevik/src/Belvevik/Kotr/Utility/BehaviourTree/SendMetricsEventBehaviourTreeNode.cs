/*
 * Fires a metrics event under a fixed key and reports success.
 */
using UnityEngine;
using Belvevik.Kotr.Utility;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Services;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
	public class SendMetricsEventBehaviourTreeNode : IBehaviourTreeNode
	{
		private string _metricsKey;

		public SendMetricsEventBehaviourTreeNode(string metricsKey)
		{
			_metricsKey = metricsKey;
		}
		
		#region IBehaviourTreeNode implementation
		public BehaviourState Update ()
		{
			// This sends on every Update call, so a tree that reaches this node on several ticks
			// sends the event once per tick.
			ClientSingleton.Instance.MetricsManager.SendMetricsEvent(_metricsKey);
			return BehaviourState.BTN_SUCCESS;
		}
		
		public void ResetState ()
		{

		}
		#endregion

	}
}
