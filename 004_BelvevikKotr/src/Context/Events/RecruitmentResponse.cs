/*
 * Abstract base for recruitment replies. Subclasses supply the event type string, while the task
 * id, unit id and amount are stored through private setters that only this class can call.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.Kotr.Context.Events;

	public abstract class RecruitmentResponse : ResponseEvent
	{
		private int _taskId;

		private int _unitId;

		private int _amount;

		private int TaskId
		{
			set
			{
				this._taskId = value;
			}
		}

		private int UnitId
		{
			set
			{
				this._unitId = value;
			}
		}

		private int Amount
		{
			set
			{
				this._amount = value;
			}
		}

		public RecruitmentResponse(string eventId, int taskId, int unitId, int amount) : base(eventId)
		{
			this.UnitId = unitId;
			this.Amount = amount;
			this.TaskId = taskId;
		}
	}
}
