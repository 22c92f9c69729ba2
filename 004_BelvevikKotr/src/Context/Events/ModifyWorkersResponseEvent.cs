/*
 * Reply listing the modified workers, or carrying only the error flag.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.Kotr.Context.Events;
	using Belvevik.Kotr.Model;
	using System.Collections.Generic;

	public class ModifyWorkersResponseEvent : ResponseEvent
	{
		public List<ModifiedWorkers> ModifiedWorkers
		{
			get;
			set;
		}

		public ModifyWorkersResponseEvent(List<ModifiedWorkers> modifiedWorkers) : base("MODIFY_WORKERS_RESPONSE")
		{
			this.ModifiedWorkers = modifiedWorkers;
		}

		/// <summary>
		/// Error path: ModifiedWorkers stays null.
		/// </summary>
		public ModifyWorkersResponseEvent(bool hasErrors) : base("MODIFY_WORKERS_RESPONSE", hasErrors)
		{
		}
	}
}
