using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// Configuration for a commander at a given level
    /// </summary>
    public class CommanderLevel
    {
        protected CommanderLevel(int id, int slots, int armyPoints, int requiredXp, List<int> troopRestrictions)
        {
            Id = id;
            Slots = slots;
            ArmyPoints = armyPoints;
            RequiredExp = requiredXp;
            TroopRestrictions = troopRestrictions;
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public int Id
        {
            get;
            protected set;
        }

        /// <summary>
        /// The numbers of ArmyPoints allowed
        /// </summary>
        /// <value>The army points.</value>
        public int ArmyPoints
        {
            get;
            protected set;
        }

        /// <summary>
        /// Number of troop slots this level comes with
        /// </summary>
        /// <value>The slots.</value>
        public int Slots
        {
            get;
            protected set;
        }

        /// <summary>
        /// Required XP to reach this level
        /// </summary>
        /// <value>The required exp.</value>
        public int RequiredExp
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets the troop restrictions.
        /// </summary>
        /// <value>The troop restrictions.</value>
        public List<int> TroopRestrictions
        {
            get;
            protected set;
        }

        public static CommanderLevel FromJson(JsonNode json)
        {
            List<int> restrictions = new List<int>();
            foreach(JsonNode rest in json.GetField("troop_restrictions").list)
            {
                restrictions.Add(rest.i);
            }

            // Numeric fields are read as floats and truncated to int, so 2.9 becomes 2.
            return new CommanderLevel((int)json.GetField("id").n, (int)json.GetField("slots").n, (int)json.GetField("army_points").n, (int)json.GetField("required_xp").n, restrictions);
        }
    }
}
