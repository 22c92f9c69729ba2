/*
 * Turns a JSON node into a Military snapshot: commanders, troop pool, roster, defences, walls and
 * equipment ids are read field by field and passed to the constructor, which sorts the troop pool
 * with UnitComparer. Commanders in the DEFENDING state land in both Commanders and
 * DefensiveCommanders as the same objects. IsRostered then answers lookups against the roster
 * built here.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
    public class Military
    {
        public List<Commander> Commanders { get; protected set; }
        public List<Commander> DefensiveCommanders { get; protected set; }
        public List<CommanderRosterSlot> CommanderRoster { get; protected set; }
        public List<UnitInfo> TroopPool { get; protected set; }
        public int[] AvailableEquipment { get; protected set; }
        public Defenses Defenses { get; protected set; }
        public Dictionary<string, WallState> Walls { get; protected set; }

        public Military(List<UnitInfo> troopPool, List<Commander> commanders, List<Commander> defensiveCommanders, List<CommanderRosterSlot> rosterSlots, Defenses def, Dictionary<string, WallState> wallState)
        {
            this.TroopPool = troopPool;
            this.Commanders = commanders;
            this.DefensiveCommanders = defensiveCommanders;
            // Sorting happens in place, so the list handed in by the caller is reordered too.
            this.TroopPool.Sort(new UnitComparer());
            this.Defenses = def;
            this.CommanderRoster = rosterSlots;
            this.Walls = wallState;
        }

        public static Military FromJson(JsonNode json)
        {
            List<Commander> commanders = new List<Commander>();
            List<Commander> defensiveCommanders = new List<Commander>();
            foreach (JsonNode JsonCommander in json.GetField("commanders").list)
            {
                Commander c = Commander.FromJson(JsonCommander);
                if(c.State == CommanderState.DEFENDING)
                {
                    defensiveCommanders.Add(c);
                }
                commanders.Add(c);
            }                        

            List<UnitInfo> troopPool = new List<UnitInfo>();
            JsonNode JsonTroopPool = json.GetField("troop_pool");
            // Each key of "troop_pool" is a unit id in text form, and int.Parse throws if a key is
            // not numeric; the entry's "count" number is truncated to int.
            foreach (string JsonTroopPoolKey in JsonTroopPool.keys)
            {
                JsonNode ptpk = JsonTroopPool.GetField(JsonTroopPoolKey);
                troopPool.Add(new UnitInfo(int.Parse(JsonTroopPoolKey), (int) ptpk.GetField("count").n, ptpk.GetField("unlocked").b));
            }                        

            List<CommanderRosterSlot> commanderRoster = new List<CommanderRosterSlot>();
            ArrayList commanderRosterKeys = json.GetField("commander_roster").list;
            // A roster slot is the position in the "commander_roster" array, so the third id
            // listed gets slot 2.
            int slot = 0;
            foreach (JsonNode commanderId in commanderRosterKeys)
            {
                commanderRoster.Add(new CommanderRosterSlot(commanderId.i, slot));
                slot++;
            }
            
            Defenses defences = Defenses.FromJson(json.GetField("defences"));
            Military m = new Military(troopPool, commanders, defensiveCommanders, commanderRoster, defences, Model.WallState.DictFromJson(json.GetField("walls")));

            // Equipment is filled after construction because the constructor takes no equipment
            // argument; the array keeps the JSON order.
            ArrayList eq = json.GetField("available_equipment").list;
            m.AvailableEquipment = new int[eq.Count];
            for (int i = 0; i < eq.Count; i++) 
            {
                m.AvailableEquipment[i] = ((JsonNode)eq[i]).i;
            }

            return m;
        }

        public bool IsRostered(int commanderId)
        {
            // Linear scan that returns true on the first slot holding the id; an empty roster
            // gives false.
            foreach (CommanderRosterSlot cr in CommanderRoster)
            {
                if (cr.CommanderId == commanderId)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
