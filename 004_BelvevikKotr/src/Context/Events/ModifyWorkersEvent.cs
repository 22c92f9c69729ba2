/*
 * Requests worker changes as a list of string and integer pairs; the list is kept as given and
 * exposed read-only.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.RoboPuppy;
	using System.Collections.Generic;

	public class ModifyWorkersEvent : Event
	{
		private List<KeyValuePair<string, int>> _districtWorkers;

		public List<KeyValuePair<string, int>> DistrictWorkers
		{
			get
			{
				return this._districtWorkers;
			}
		}

		public ModifyWorkersEvent(List<KeyValuePair<string, int>> districtWorkers) : base("MODIFY_WORKERS")
		{
			this._districtWorkers = districtWorkers;
		}
	}
}
