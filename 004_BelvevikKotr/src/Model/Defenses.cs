/*
 * Holds a commander roster parsed from a JSON array of commander ids, where each id's position
 * becomes its slot index. Equality compares the rosters slot by slot in order, and the hash uses
 * only the roster size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Belvevik.Kotr.Model
{
	public class Defenses
	{
		public Defenses(List<CommanderRosterSlot> roster)
		{
			CommanderRoster = roster;
		}
		
		public List<CommanderRosterSlot> CommanderRoster{ get; protected set; }

        public override bool Equals(object rhs)
        {
            // Make sure they're of the right type.
            if (rhs == null || this.GetType() != rhs.GetType()) {
                return false;
            }

            Defenses b = (Defenses) rhs;
            if (this.CommanderRoster == null || b.CommanderRoster == null)
            {
                // When either roster is null, they are equal only if both are null.
                return this.CommanderRoster == b.CommanderRoster;
            }

            if (this.CommanderRoster.Count != b.CommanderRoster.Count)
            {
                return false;
            }

            for (int i = 0; i < this.CommanderRoster.Count; i++)
            {
                // The static object.Equals treats two null slots as equal and otherwise calls
                // CommanderRosterSlot.Equals, so rosters with the same ids in the same order
                // match.
                if (!Equals(this.CommanderRoster[i], b.CommanderRoster[i]))
                {
                    return false;
                }
            }

            return true;
        }
 
        public override int GetHashCode()
        {
            // Hashing uses the roster size, which rosters that compare equal always share.
            return CommanderRoster == null ? 0 : CommanderRoster.Count;
        }

        public static Defenses FromJson(JsonNode json)
        {
            var roster = new List<CommanderRosterSlot>();
            var jsonRoster = json.GetField("commander_roster").list;
            int rosterIndex = 0;

            foreach (JsonNode id in jsonRoster)
            {
                // An id of -1 makes a locked slot and an id of 0 an empty one, per the
                // CommanderRosterSlot constructor and IsEmpty.
                roster.Add(new CommanderRosterSlot(id.i, rosterIndex));
                ++rosterIndex;
            }

            return new Defenses(roster);
        }
    }
}
