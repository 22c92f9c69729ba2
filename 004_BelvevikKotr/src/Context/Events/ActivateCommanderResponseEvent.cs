/*
 * Reply to commander activation, carrying the error flag and the commander id, which is stored but
 * has no public getter.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.Kotr.Context.Events;

	public class ActivateCommanderResponseEvent : ResponseEvent
	{
		private int _commanderId;

		public int CommanderId
		{
			set
			{
				this._commanderId = value;
			}
		}

		public ActivateCommanderResponseEvent(int commanderId, bool hasErrors) : base("activate_cmd_r", hasErrors)
		{
			this.CommanderId = commanderId;
		}
	}
}
