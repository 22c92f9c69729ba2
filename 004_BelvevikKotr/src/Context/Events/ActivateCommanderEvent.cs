/*
 * Asks to place a commander into a slot. Defensive stays false unless the caller passes true, and
 * the values are fixed after construction.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.RoboPuppy;

	public class ActivateCommanderEvent : Event
	{
		public int CommanderId
		{
			get;
			private set;
		}

		public bool Defensive
		{
			get;
			private set;
		}

		public int SlotIndex
		{
			get;
			private set;
		}

		public ActivateCommanderEvent(int commanderId, int slotIndex, bool defensive = false) : base("activate_cmd")
		{
			this.CommanderId = commanderId;
			this.SlotIndex = slotIndex;
			this.Defensive = defensive;
		}
	}
}
