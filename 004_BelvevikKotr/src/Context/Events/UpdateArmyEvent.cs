/*
 * A squad update request holding a commander id and a troop layout made of IUnitSlot entries. The
 * response carries only an error flag.
 */
using System.Collections.Generic;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Api;

namespace Belvevik.Kotr.Context.Events
{
	public class UpdateArmyEvent : Event
	{
		public UpdateArmyEvent(int commanderId, List<IUnitSlot> troopLayout) : base("UPDATE_SQUAD")
		{
			CommanderId=commanderId;
			// The caller's list is held by reference, so changes made to it after construction
			// show through TroopLayout.
			TroopLayout=troopLayout;
		}
		
		#region field: CommanderId
		public int CommanderId { get; private set; }
		#endregion
		
		#region field: TroopLayout
		public List<IUnitSlot> TroopLayout { get; private set; }
		#endregion
	}
	
	public class UpdateArmyResponse : ResponseEvent {
		public UpdateArmyResponse(bool hasErrors) : base("UPDATE_SQUAD_RESPONSE", hasErrors) {}
	}
}
