/*
 * Reply to deactivation, carrying the error flag and a commander id stored without a public
 * getter.
 */
namespace Belvevik.Kotr.Context.Events
{
	public class DeactivateCommanderResponseEvent : ResponseEvent
	{
		private int _commanderId;

		public int CommanderId
		{
			set
			{
				this._commanderId = value;
			}
		}

		public DeactivateCommanderResponseEvent(int commanderId, bool hasErrors) : base("deactivate_cmd_r", hasErrors)
		{
			this.CommanderId = commanderId;
		}
	}
}
