/*
 * Reply to a pending battles request, carrying either the pending battles or only an error flag.
 */
namespace Belvevik.Kotr.Context.Events.Battle
{
	using Belvevik.Kotr.Context;
	using Belvevik.Kotr.Context.Events;
	using Belvevik.Kotr.Model;

	public class GetPendingBattlesResponseEvent : ResponseEvent
	{
		public PendingBattles PendingBattles
		{
			get;
			protected set;
		}

		/// <summary>
		/// Success path, using the base constructor that takes no error flag.
		/// </summary>
		public GetPendingBattlesResponseEvent(PendingBattles pendingBattles) : base("GET_PENDING_BATTLES_RESPONSE")
		{
			this.PendingBattles = pendingBattles;
		}

		/// <summary>
		/// Error path: PendingBattles stays null.
		/// </summary>
		public GetPendingBattlesResponseEvent(bool hasErrors) : base("GET_PENDING_BATTLES_RESPONSE", hasErrors)
		{
		}
	}
}
