/*
 * Tracks a unit type's count, injured amount and equipment ids within one slot. Injured is a
 * float, so ratios can be fractional, and SetHealed clears it. FromJson fills the equipment from
 * the JSON list, skipping null entries, and uses the constructor that takes no troop type.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Api;

namespace Belvevik.Kotr.Model
{
	public class UnitSlot : IUnitSlot
	{
		private UnitSlotState _state;
		
		public UnitSlot (int unitId, int count, float injuredCount, string type)
		{
			UnitId = unitId;
			Count = count;
			Injured = injuredCount;
			Equipment = new List<int>();
            TroopType = type;
		}

		/// <summary>
		/// TroopType stays null with this constructor.
		/// </summary>
		public UnitSlot (int unitId, int count, float injuredCount)
		{
			UnitId = unitId;
			Count = count;
			Injured = injuredCount;
			Equipment = new List<int>();
		}
		
		public int UnitId {get; protected set;}
		public int Count { get; internal set; }
		public List<int> Equipment { get; protected set; }
		public float Injured { get; internal set; }

		public void SetHealed()
		{
			Injured = 0;
		}

		public float InjuredPercentage { 
			get
			{
				// A zero count returns 0 instead of dividing; otherwise 25 injured out of 100
				// gives 0.25.
				if (Count==0)
				{
					return 0;
				}
				return Injured / Count; 
			}
		}

		public bool IsOutOfAction {
			get {
				// An empty slot is never out of action; otherwise the whole count must be injured,
				// compared by exact float equality.
				if(Count == 0)
				{
					return false;
				}
				return Injured == Count; 
			}
		}

		public UnitSlotState State {
			get 
			{
				return _state;
			}
		}

		public bool Modified {
			get 
			{
				return false;
			}
		}

		public int UnlockedAtCommanderLevel {
			get 
			{
				return -1;
			}
		}

        public string TroopType { get; internal set; }

		public static UnitSlot FromJson(JsonNode json)
		{
			var unitSlot = new UnitSlot((int)json.GetField ("unit_id").i, (int)json.GetField ("count").i, json.GetField ("injured_count").f);
			var equipment = json.GetField ("equipment").list;
			foreach(JsonNode item in equipment)
			{
				if(item.type!=JsonNode.Type.NULL)
				{
					unitSlot.Equipment.Add(item.i); 
				}
				
			}
			
			return unitSlot;
		}

		public override bool Equals (object obj)
		{
			IUnitSlot rhs = (IUnitSlot)obj;
			if (rhs == null) {
				return false;
			}
			// Equipment and TroopType play no part in equality.
			return UnitId.Equals (rhs.UnitId) &&
				Count == rhs.Count &&
					State == rhs.State &&
					Injured == rhs.Injured; 
		}

		public override int GetHashCode ()
		{
			return base.GetHashCode ();
		}
	}


}
