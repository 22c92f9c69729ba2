/*
 * Holds the ordered list of commander levels and maps experience or an id to a level. The
 * experience lookups walk the list in order and rely on RequiredExp rising from one entry to the
 * next; GetLevelById only matches ids. FromJson skips null entries and keeps the rest in array
 * order.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// Configurations of a commander's possible levels
    /// </summary>
	public class CommanderLevels
	{
        public CommanderLevels(List<CommanderLevel> levels)
        {
            Levels = levels;
        }

        public List<CommanderLevel> Levels
        {
            get;
            protected set;
        }

        /// <summary>
        /// Returns the last level whose RequiredExp the experience reaches. Example: with
        /// thresholds 0, 100 and 250, an exp of 150 skips the first level because it also reaches
        /// 100, and returns the second level. Experience below the first threshold gives null.
        /// </summary>
        public CommanderLevel GetLevelForExp(int exp)
        {
            for (int i = 0; i < Levels.Count; i++)
            {
                CommanderLevel level = Levels[i];
                if (exp >= level.RequiredExp)
                {
                    // Not last AND experience belongs to next level
                    if (i != Levels.Count - 1 && exp >= Levels[i + 1].RequiredExp)
                    {
                        continue;
                    }
                    else
                    {
                        return level;
                    }
                }
            }

            return null;
        }

        public CommanderLevel GetLevelById(int id)
        {
            foreach(CommanderLevel level in Levels)
            {
                if (level.Id == id)
                {
                    return level;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the level after the one GetLevelForExp finds. With thresholds 0, 100 and 250, an
        /// exp of 150 gives the third level; an exp of 300, already in the last level, gives null.
        /// </summary>
        public CommanderLevel GetNextLevelForExp(int exp)
        {
            for (int i = 0; i < Levels.Count; i++)
            {
                CommanderLevel level = Levels[i];
                if (exp >= level.RequiredExp)
                {
                    if (i == Levels.Count - 1)
                    {
                        // Already maxxed.
                        return null;
                    }

                    // Experience belongs to this level
                    if (exp < Levels[i + 1].RequiredExp)
                    {
                        if (i + 1 == Levels.Count)
                        {
                            // Already maxxed.
                            return null;
                        }

                        return Levels[i + 1];
                    }
                }
            }

            return null;
        }

		public static CommanderLevels FromJson(JsonNode json)
		{
            List<CommanderLevel> levels = new List<CommanderLevel>();
            foreach(JsonNode node in json.list)
            {
                if (node.type != JsonNode.Type.NULL)
                {
                    levels.Add(CommanderLevel.FromJson(node));
                }
            }
            return new CommanderLevels(levels);
		}
	}
}
