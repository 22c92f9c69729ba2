using System;
using System.Collections.Generic;
using Belvevik.StateManager.Utils;
using UnityEngine;
using Belvevik.StateManager.API;

namespace Belvevik.StateManager.Client
{
	[Serializable]
	public class UIStage
	{		
		// States
		[BitMask(typeof(UIStates))]
		public UIStates _states = 0;
		/// <summary>
		/// A new stage defaults to CREATE with no states, so it does nothing until flags are set.
		/// </summary>
		public UIStageTypes _id = UIStageTypes.CREATE;
		
		public UIStage()
		{
			_states = 0;
			Actions = new List<IUIAction>();
		}

		public List<IUIAction> Actions { get; set; }

		// Execute all actions
		public void RunActions(int stackAppliedActions)
		{
			foreach(IUIAction action in Actions)
			{
				// If we are telling the SM to execute an ID, which matches our *ACTUAL* ID, the simply pop the request as we won't change that state during this transition
				// and continue execution
				if((action.GetStateId() & stackAppliedActions) > 0)
				{
					continue;
				}

				// Else we have a mismatch between someone requesting a specific state and the actual state we are in, so run our action
				else
				{
					action.Execute();
				}
			}
		}
	}
}
