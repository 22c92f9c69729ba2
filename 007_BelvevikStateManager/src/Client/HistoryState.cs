/*
 * Holds one screen history entry, made of an id and optional arguments; any id at or below -1
 * counts as invalid.
 */
namespace Belvevik.StateManager.Client
{
	public struct HistoryState
	{
		public static readonly int INVALID_ID = -1;

		// States
		public int id;
		public object[] args;

		// Constructor
		public HistoryState(int id)
		{
			this.id = id;
			this.args = null;
		}

		public bool IsValid()
		{
			return id > INVALID_ID;
		}
	}
}
