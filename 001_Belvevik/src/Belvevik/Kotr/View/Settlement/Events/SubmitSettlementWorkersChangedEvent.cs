using System.Collections.Generic;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.View.Settlement.Events
{
	/// <summary>
	/// Sent by the workers overlay to its mediator with the worker count wanted in each district.
	/// </summary>
	public class SubmitSettlementWorkersChangedEvent : Event
	{
		public static readonly string TYPE = "SUBMIT_SETTLEMENT_WORKERS_CHANGED";

		public List<KeyValuePair<string, int>> Allocations { get; private set; }

		public SubmitSettlementWorkersChangedEvent(List<KeyValuePair<string, int>> allocations) : base(TYPE)
		{
			Allocations = allocations;
		}
	}
}
