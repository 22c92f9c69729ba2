using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
	/// <summary>
	/// Outputs a simple log output to the UI logger. Will *ALWAYS* return success
	/// </summary>
	public class LogOutputBehaviourTreeNode : IBehaviourTreeNode
	{
		
		// Level at which to log this message at
		private LogLevel _level;

		// Message to log
		private string _message;

		public LogOutputBehaviourTreeNode (LogLevel level, string message) {
			_level = level;
			_message = message;
		}

		#region IBehaviourTreeNode implementation

		public BehaviourState Update ()
		{
			Logger.LogUi(_level, _message);
			return BehaviourState.BTN_SUCCESS;
		}

		public void ResetState ()
		{

		}
		#endregion
	}
}
