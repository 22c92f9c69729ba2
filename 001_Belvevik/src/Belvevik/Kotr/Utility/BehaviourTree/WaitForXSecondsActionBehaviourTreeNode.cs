/*
 * Waits for a set time: the timer starts on the first Update, and the node reports RUNNING until
 * that much time has passed.
 */
namespace Belvevik.Kotr.Utility.BehaviourTree
{
	public class WaitForXSecondsActionBehaviourTreeNode : IBehaviourTreeNode
	{
		private float _timeToWait;
		private bool _isRunning;
		private float _timeStarted;
		
		public WaitForXSecondsActionBehaviourTreeNode(float timeToWait)
		{
			_timeToWait = timeToWait;
		}
	
		#region IBehaviourTreeNode implementation
		public BehaviourState Update ()
		{
			if( !_isRunning ) {
				_timeStarted = UnityEngine.Time.time;
				_isRunning = true;
			}

			// Example: with a wait of 2 and a start time of 10.0, the node reports RUNNING at 11.5
			// and SUCCESS from 12.0 on, until ResetState clears the start.
			return (UnityEngine.Time.time - _timeStarted >= _timeToWait) ? BehaviourState.BTN_SUCCESS : BehaviourState.BTN_RUNNING;

		}
		public void ResetState ()
		{
			_isRunning = false;
		}
		#endregion
	}
}
