using Belvevik.Kotr.Model;
using UnityEngine;
using Xunit;

namespace Belvevik.Tests
{
	/// <summary>Area C (military): rules the jobs rest on.</summary>
	[Collection("Engine")]
	public class MilitaryTests
	{
		static Equipment Item(int id, EquipmentType type)
		{
			return Equipment.FromJson(new JsonNode(string.Format("{{\"id\":{0},\"type\":{1},\"attack_mod\":0,\"hit_points_mod\":0,\"speed_mod\":0,\"carry_mod\":0,\"equipment_points\":1,\"silver_cost\":10,\"research_time\":60,\"unit_id\":1,\"prereq_id\":0}}", id, (int)type)));
		}

		static EquipmentButtonData Cell(Equipment equipment)
		{
			return new EquipmentButtonData { visible = equipment != null, equipment = equipment };
		}

		/// <summary>Equipping picks one item by id across the row and marks only the chosen type as equipped.</summary>
		[Fact]
		public void EquipmentRow_RadioSelectAndEquip_TouchOnlyTheChosenCell()
		{
			Equipment sword = Item(11, EquipmentType.WEAPON);
			Equipment mail = Item(21, EquipmentType.ARMOUR);
			EquipmentButtonRowData row = new EquipmentButtonRowData { level = 1, weaponData = Cell(sword), armourData = Cell(mail), shieldData = Cell(null), bagData = Cell(null) };

			Assert.True(row.Contains(21));
			Assert.False(row.Contains(99));

			row.RadioSelectButtons(21);
			row.SetEquipButtons(EquipmentType.ARMOUR, true);

			Assert.False(row.weaponData.selected);
			Assert.True(row.armourData.selected);
			Assert.True(row.armourData.equipped);
			Assert.False(row.weaponData.equipped);
		}

		/// <summary>The defenses screen's wall hit points count from the shown value to the new one.</summary>
		[Fact]
		public void WallsStats_CountsTheLabelToTheNewHitPoints()
		{
			EngineLoop.Reset();
			WallsStatsHolder walls = new GameObject("walls").AddComponent<WallsStatsHolder>();
			UILabel label = walls.GetComponentInChildren<UILabel>();
			Assert.Equal("0", label.text);

			walls.SetData(250);
			EngineLoop.RunFrames(2);
			Assert.Equal("250", label.text);

			walls.SetData(100);
			EngineLoop.RunFrames(2);
			Assert.Equal("100", label.text);
		}
	}
}
