using System;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// A single entry in the commander roster.
    /// </summary>
	public class CommanderRosterSlot
	{
	    /// <summary>
	    /// Initializes a new instance of the <see cref="CommanderRosterSlot"/> class.
	    /// </summary>
	    /// <param name="id">Commander identifier.</param>
	    /// <param name="index">Index.</param>
	    public CommanderRosterSlot(int id, int index)
		{
		    // An id of -1 marks a locked slot, and 0 on an unlocked slot means empty.
		    if (id == -1)
		    {
		        IsLocked = true;
		    }

		    CommanderId = id;
			Index = index;
		}

	    /// <summary>
	    /// Gets the commander identifier.
	    /// </summary>
	    /// <value>The commander identifier.</value>
	    public int CommanderId
        {
            get;
		    protected set;
		}
		
		/// <summary>
		/// Position in the roster
		/// </summary>
		/// <value>The index.</value>
		public int Index{ get; protected set; }

	    /// <summary>
	    /// Gets a value indicating whether this instance is locked.
	    /// </summary>
	    /// <value><c>true</c> if this instance is locked; otherwise, <c>false</c>.</value>
	    public bool IsLocked
        {
	        get;
	        
            protected set;
	    }

	    /// <summary>
	    /// Gets a value indicating whether this instance is empty.
	    /// </summary>
	    /// <value><c>true</c> if this instance is empty; otherwise, <c>false</c>.</value>
	    public bool IsEmpty
        {
	        get
	        {
	            return !IsLocked && CommanderId == 0;
	        }
	    }

        public override bool Equals(object rhs)
        {
            // Make sure they're of the right type.
            if (rhs == null || this.GetType() != rhs.GetType())
            {
                return false;
            }

            CommanderRosterSlot b = (CommanderRosterSlot)rhs;
            // Equality ignores Index, so identical slots at different positions compare equal.
            // GetHashCode uses the same fields, so equal slots hash alike in
            // dictionaries.
            return CommanderId == b.CommanderId &&
                IsLocked == b.IsLocked &&
                IsEmpty == b.IsEmpty;
        }
 
        public override int GetHashCode()
        {
            return unchecked((CommanderId * 397) ^ IsLocked.GetHashCode());
        }
    }
}
