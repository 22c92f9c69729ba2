/*
 * Defines the currencies a speedup can use and read-only accessors on account events for army,
 * race, gender and kingdom-name choices.
 */
#region

using Belvevik.Kotr.Api;
using Belvevik.RoboPuppy;

#endregion

namespace Belvevik.Kotr.Context.Events {
    /// <summary>
    /// Speedups accept only gold or silver, a smaller set than RewardType, which also has TROOPS.
    /// </summary>
    public enum SPEEDUP_CURRENCY {
        GOLD,
        SILVER
    }

    public partial class SetArmyNameEvent : Event {
        /// <summary>
        /// Has a getter only, so handlers can read the commander id but cannot change it.
        /// </summary>
        public int CommanderId {
            get { return _commanderId; }
        }

        public string Name {
            get { return _name; }
        }
    }

    public partial class RaceSelectEvent : Event {
        public string Race {
            get { return _race; }
        }
    }

    public partial class GenderSelectEvent : Event {
        public string Gender {
            get { return _gender; }
        }
    }

    public partial class CreateKingdomEvent : Event {
        public string Name {
            get { return _name; }
        }
    }
}
