/*
 * Wraps a child node and retries it after a real-time delay when it fails. The final success or
 * failure is latched until reset. A blackboard key, when given, can force a full restart from any
 * state.
 */
using System;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using UnityEngine;


namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
	public class RetryNTimesBehaviourTreeNode : IBehaviourTreeNode
	{
		private DynamicLoadingNGUIMediator			_manager;
		private int									_numTimesToRetry;
		private float								_delayBetweenAttempts;
		private	IBehaviourTreeNode					_childNode;
		private string								_keyToForceReset;
		private IComparable							_additonalInfo;

		private int									_numTimesAttempted;
		private float								_waitTimeStart;	
		private bool								_hasSucceeded;
		private bool								_hasFailed;
		private bool								_waiting;

		public RetryNTimesBehaviourTreeNode(DynamicLoadingNGUIMediator manager, int timesToRetry, float delayBetweenAttempts, IBehaviourTreeNode childNode, string keyToForceReset = "", IComparable extraInfo = null)
		{
			_manager = manager;
			_numTimesToRetry = timesToRetry;
			_delayBetweenAttempts = delayBetweenAttempts;
			_childNode = childNode;
			_keyToForceReset = keyToForceReset;
			_additonalInfo = extraInfo;
		}

		public BehaviourState Update()
		{
			// if there is a key, and it's been set to true, we want to force reset back to the part where the retry nodes start.
			if (!String.IsNullOrEmpty(_keyToForceReset))
			{
				// The key is read and then cleared, so a single true value restarts the retries
				// only once.
				if((bool)_manager.GetValueFromBlackboard(_keyToForceReset, _additonalInfo))
				{
					ResetState();
					_manager.SetBlackboardValue(_keyToForceReset, _additonalInfo, false);
				}
			}
			if(_hasSucceeded)
			{
				return BehaviourState.BTN_SUCCESS;
			}
			
			if(_hasFailed)
			{
				return BehaviourState.BTN_FAILURE;
			}

			if(_waiting)
			{
				// realtimeSinceStartup ignores Time.timeScale, so the delay still elapses when
				// timeScale is zero.
				if ((Time.realtimeSinceStartup - _waitTimeStart) >= _delayBetweenAttempts)
				{
					_waiting = false;
					_waitTimeStart = 0.0f;
					// The child is reset only when the wait ends, so its next Update starts a
					// fresh attempt.
					_childNode.ResetState();
				}
				return BehaviourState.BTN_RUNNING;
			}

			BehaviourState childNodeState = _childNode.Update();

			switch(childNodeState)
			{
			case BehaviourState.BTN_SUCCESS:
				_hasSucceeded = true;
				return BehaviourState.BTN_SUCCESS; 
				
			case BehaviourState.BTN_RUNNING:
				return BehaviourState.BTN_RUNNING;

			case BehaviourState.BTN_FAILURE:
				
				_numTimesAttempted ++;

				// With timesToRetry 2, the first and second failures give counts 1 and 2 and wait.
				// The third gives 3 and fails, so the child runs at most three times; with 0 it
				// runs just once.
				if (_numTimesAttempted <= _numTimesToRetry)
				{
					_waiting = true;
					_waitTimeStart = Time.realtimeSinceStartup;
					return BehaviourState.BTN_RUNNING;
				}
				else
				{
					_hasFailed = true;
					return BehaviourState.BTN_FAILURE;
				}
				
			case BehaviourState.BTN_FAILURE_DONT_RETRY:
				// Skips the retry count entirely and passes up a plain BTN_FAILURE.
				_hasFailed = true;
				return BehaviourState.BTN_FAILURE;
			}

			return BehaviourState.BTN_RUNNING;
		}

		public void ResetState()
		{
			_numTimesAttempted = 0;
			_waitTimeStart = 0.0f;
			_hasSucceeded = false;
			_hasFailed = false;
			_waiting = false;
			_childNode.ResetState();
		}
	}
}
