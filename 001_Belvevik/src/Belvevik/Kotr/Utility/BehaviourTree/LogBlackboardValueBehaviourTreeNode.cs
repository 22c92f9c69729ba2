using Belvevik.Lumberjack;
using System;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
	/// <summary>
	/// Will log the current value of a blackboard key in the given log level. *ALWAYS* returns success
	/// </summary>
	public class LogBlackboardValueBehaviourTreeNode : IBehaviourTreeNode
	{
		private LogLevel _level;
		private string _key;
		private IComparable _additionalInfo;
		private IBehaviourTreeManager _manager;

		public LogBlackboardValueBehaviourTreeNode (IBehaviourTreeManager manager, LogLevel level, string key, IComparable additionalInfo) {
			_manager = manager;
			_level = level;
			_key = key;
			_additionalInfo = additionalInfo;
		}

		#region IBehaviourTreeNode implementation

		public BehaviourState Update ()
		{
			// A key with no value is logged as an empty string, so this node still returns
			// success in that case.
			Logger.LogUi(_level, string.Format("Value of Key({0},{1}) is:: '{2}'", _key, _additionalInfo, _manager.GetValueFromBlackboard(_key, _additionalInfo)));
			return BehaviourState.BTN_SUCCESS;
		}

		public void ResetState ()
		{

		}
		#endregion
	}
}
