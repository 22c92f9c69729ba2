/*
 * Requests deactivation of commanders, sent as a list of ids.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.RoboPuppy;
	using System.Collections.Generic;

	public class DeactivateCommanderEvent : Event
	{
		public List<int> CommanderIds
		{
			get;
			private set;
		}

		public bool Defensive
		{
			get;
			private set;
		}

		/// <summary>
		/// Takes one id and wraps it in a one-item list; Defensive stays false unless the caller
		/// passes true.
		/// </summary>
		public DeactivateCommanderEvent(int commanderId, bool defensive = false) : base("deactivate_cmd")
		{
			List<int> nulls = new List<int>();
			nulls.Add(commanderId);
			this.CommanderIds = nulls;
			this.Defensive = defensive;
		}
	}
}
