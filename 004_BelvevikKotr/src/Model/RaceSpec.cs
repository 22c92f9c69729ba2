/*
 * Builds a race's static definition from JSON and answers lookups over it: units, commanders,
 * commander levels and military equipment. FromJson parses each list, then the private constructor
 * indexes the units by Id into UnitSpecDict. Equipment items form prerequisite chains through
 * PreReqId, which the level and base-equipment queries walk over the same MilitaryEquipment list.
 */
using System;
using System.Collections.Generic;

using Belvevik.Kotr.Utility;


namespace Belvevik.Kotr.Model {
	public class RaceSpec
	{
		/// <summary>
		/// Marks equipment with no prerequisite; such an item is level 1 and counts as base
		/// equipment for its unit.
		/// </summary>
		private const int NO_REQ = -1;
		/// <summary>
		/// Equipment id meaning "nothing equipped"; GetEquipmentLevelFromId returns level 0 for it
		/// without any lookup.
		/// </summary>
		private const int NO_EQUIPMENT = 0;

		private string _id;
		private string _name;
		private string _description;
		private List<UnitSpec> _unitSpecs;
		
		private RaceSpec(string id, string name, string description, List<UnitSpec> unitSpecs,
			List<CommanderSpec> commanders, CommanderLevels levels, List<Equipment> militaryEquipment)
		{
			this._id = id;
			this._name = name;
			this._description = description;
			this._unitSpecs = unitSpecs;
			this.CommanderSpecs = commanders;
			this.CommanderLevels = levels;
			this.UnitSpecDict = new Dictionary<int, UnitSpec>();
			
			// With duplicate Ids the later spec wins in the dictionary, whereas GetUnitSpec scans
			// the list and returns the first match.
			foreach(var unitSpec in this._unitSpecs)
				this.UnitSpecDict[unitSpec.Id] = unitSpec;
			
			MilitaryEquipment = militaryEquipment;
		}

		public string Id
		{
			get { return _id; }
		}

		public List<UnitSpec> UnitSpecs
		{
			get { return _unitSpecs; }
		}

		public Dictionary<int, UnitSpec> UnitSpecDict { get; protected set; }

		public List<CommanderSpec> CommanderSpecs { get; protected set; }

		public CommanderLevels CommanderLevels { get; protected set; }

		public List<Equipment> MilitaryEquipment { get; private set; }

		public UnitSpec GetUnitSpec(int id)
		{
			foreach(UnitSpec spec in _unitSpecs)
				if(spec.Id == id)
					return spec;

			return null;
		}
		
		/// <summary>
		/// Returns a new list, which is empty when no item matches both the unit and the type.
		/// </summary>
		public List<Equipment> GetEquipmentForTroop(int unitId, EquipmentType equipmentType)
		{
			List<Equipment> equipments = new List<Equipment>();
			
			foreach(Equipment equipment in MilitaryEquipment)
				if(equipment.UnitId == unitId && equipment.Type == equipmentType)
					equipments.Add(equipment);
			
			return equipments;
		}
		
		public Equipment GetEquipmentFromId(int equipmentId)
		{
			foreach(Equipment equipment in MilitaryEquipment)
				if(equipment.Id == equipmentId)
					return equipment;
			
			return null;
		}
		
		public List<int> GetBaseEquipmentForUnit(int unitId)
		{
			List<int> equipment = new List<int>();
			
			foreach(Equipment equipmentItem in MilitaryEquipment)
				if(equipmentItem.UnitId == unitId && equipmentItem.PreReqId == NO_REQ)
					equipment.Add(equipmentItem.Id);
			
			return equipment;
		}
		
		/// <summary>
		/// The level is the length of the prerequisite chain. If A has no prerequisite, B requires
		/// A and C requires B, then C gives (1 + 1) + 1 = 3. An id absent from MilitaryEquipment
		/// makes the lookup return null, so reading PreReqId throws, and every chain must end in an
		/// item with no prerequisite.
		/// </summary>
		public int GetEquipmentLevelFromId(int equipmentId)
		{
			if(equipmentId != NO_EQUIPMENT)
			{
				Equipment equipment = GetEquipmentFromId(equipmentId);
				
				// if there is no requirement for this equipment then we are at level 1
				if(equipment.PreReqId == NO_REQ)
					return 1;
				else
				{
					// otherwise we recursively call the method with the required equipment as the param and add 1
					return GetEquipmentLevelFromId(equipment.PreReqId) + 1;
				}
			}
			else
				return 0;
		}

		public static RaceSpec FromJson(JsonNode json)
		{
			var unitSpecs = new List<UnitSpec>();
			var id = json["id"].str;
			var name = json["name"].str;
			var description = json["description"].str;

			// Unit specs and equipment sit under "military", while commanders and commander levels
			// are read from the top level of the same object.
			var military = json.GetField("military");
			var unitSpecsJson = military.GetField("unit_specs").list;

			foreach (JsonNode unitSpec in unitSpecsJson)
			{
				unitSpecs.Add(UnitSpec.FromJson(unitSpec));
			}

			var militaryEquipment = new List<Equipment>();

			var gearNode = military.GetField("equipment");
			
			foreach (JsonNode gearSpec in gearNode.list)
			{
				militaryEquipment.Add(Equipment.FromJson(gearSpec));
			}

			var commanderSpecs = new List<CommanderSpec>();

			var commandersJson = json.GetField("commanders");
			foreach (JsonNode commanderJson in commandersJson.list)
				commanderSpecs.Add(CommanderSpec.FromJson(commanderJson));

			var commanderLevels = CommanderLevels.FromJson(json.GetField("commander_levels"));
			return new RaceSpec(id, name, description, unitSpecs, commanderSpecs, commanderLevels, militaryEquipment);
		}
	}
}
