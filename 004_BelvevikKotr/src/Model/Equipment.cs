/*
 * Holds one equipment definition's stat modifiers, costs, research time, type, unit id and
 * prerequisite id. FromJson fills them through an object initializer; because the setters are
 * private, an instance built with the bare constructor keeps every value at zero.
 */
using System;
namespace Belvevik.Kotr.Model
{
	public class Equipment
	{
		public Equipment ()
		{
		}
		public int Id{ get; private set; }
		public int AttackMod{ get; private set; }
		/// <summary>
		/// Filled from the hit_points_mod field, not from a field named after armour.
		/// </summary>
		public int ArmourMod{ get; private set; }
		public int SpeedMod{ get; private set; }
		public int CarryMod{ get; private set; }
		public int EquipmentPoints{ get; private set; }
		public int SilverCost{ get; private set; }
		public int ResearchTime{ get; private set; }
		/// <summary>
		/// Cast from the integer type field with no range check, so unknown numbers give undefined
		/// enum values.
		/// </summary>
		public EquipmentType Type{ get; private set; }
		public int UnitId{ get; private set; }
		public int PreReqId{ get; private set; }
		
		public static Equipment FromJson (JsonNode json)
		{
			return new Equipment () {
				Id = json.GetField("id").i,
				AttackMod = json.GetField("attack_mod").i,
				ArmourMod = json.GetField("hit_points_mod").i,
				SpeedMod = json.GetField("speed_mod").i,
				CarryMod = json.GetField("carry_mod").i,
				EquipmentPoints = json.GetField("equipment_points").i,
				SilverCost = json.GetField("silver_cost").i,
				ResearchTime = json.GetField("research_time").i,
				Type = (EquipmentType)json.GetField("type").i,
				UnitId= json.GetField("unit_id").i,
				PreReqId = json.GetField("prereq_id").i
			};
		}
	}
}
