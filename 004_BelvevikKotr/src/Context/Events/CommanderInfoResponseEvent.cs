/*
 * Reply to a commander info request. Both constructors keep the triggering request, so a handler
 * knows which user and commander the reply answers.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.Kotr.Model;

	public class CommanderInfoResponseEvent : ResponseEvent
	{
		public CommanderInfo CommanderInfo
		{
			get;
			private set;
		}

		public CommanderInfoEvent TriggerEvent
		{
			get;
			private set;
		}

		/// <summary>
		/// Failure path: hasErrors is true and CommanderInfo stays null.
		/// </summary>
		public CommanderInfoResponseEvent(CommanderInfoEvent trigger) : base("cmd_info_r", true)
		{
			this.TriggerEvent = trigger;
		}

		public CommanderInfoResponseEvent(CommanderInfo cmdInfo, CommanderInfoEvent trigger) : base("cmd_info_r", false)
		{
			this.TriggerEvent = trigger;
			this.CommanderInfo = cmdInfo;
		}
	}
}
