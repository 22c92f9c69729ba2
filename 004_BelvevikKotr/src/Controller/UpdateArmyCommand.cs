/*
 * Sends a commander's troop layout to "update_squad". The commander id is sent as squad_id, and
 * each unit slot of the layout becomes one entry of the troops array, in layout order. The
 * response event only reports hasErrors.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context.Events;
using System;

namespace Belvevik.Kotr.Controller
{
	public class UpdateArmyCommand : BaseNetCommand
	{
		public UpdateArmyCommand(BaseNetCommand.BaseNetContext context) : base(context)
		{
		}
		
		public override string GetPath()
		{
			return "update_squad";
		}
		
		public override string GetRequestBody(global::Belvevik.RoboPuppy.Event evt)
		{
			UpdateArmyEvent armyEvent = (UpdateArmyEvent)evt;

            JsonNode requestBody = JsonNode.obj;

            requestBody.AddField("squad_id", armyEvent.CommanderId);
            JsonNode troops = JsonNode.arr;
            requestBody.AddField("troops", troops);
            // A slot with unit 3, count 10 and equipment ids 5 and 7 becomes
            // {"unit_id":3,"count":10,"equipment":[5,7]}. An empty layout adds no entries to
            // troops.
            foreach (IUnitSlot slot in armyEvent.TroopLayout)
            {
                JsonNode unit = JsonNode.obj;
                unit.AddField("unit_id", slot.UnitId);
                unit.AddField("count", slot.Count);
                JsonNode equipment = JsonNode.arr;
                unit.AddField("equipment", equipment);
                foreach (int id in slot.Equipment)
                {
                    var item = new JsonNode(id);
                    equipment.Add(item);
                }
                troops.Add(unit);
            }
            return requestBody.print();
		}

		protected override ResponseEvent GetResponseEvent(JsonNode responseData,bool hasErrors, global::Belvevik.RoboPuppy.Event trigger)
		{
            return new UpdateArmyResponse(hasErrors);
		}
	}
}
