/*
 * A commander unlock request and its response, each built from a commander id. The response also
 * carries an error flag.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Events
{
	public class UnlockCommanderEvent :Event 
	{
		#region Properties
		public int CommanderId{ get; private set;}
		#endregion
		public UnlockCommanderEvent(int commanderId) : base("unl_cmd")
		{
			CommanderId = commanderId;
		}
	}
	
	public class UnlockCommanderResponseEvent : ResponseEvent
	{
		private int _commanderId;
		
		#region Properties
		/// <summary>
		/// This property is write-only. The constructor sets _commanderId through it, and no getter
		/// in this class reads the value back.
		/// </summary>
		public int CommanderId { set { _commanderId = value; } }
		#endregion

		#region functions
		public UnlockCommanderResponseEvent(int commanderId, bool hasErrors) : base("unl_cmd_r", hasErrors)
		{
			CommanderId= commanderId;
		}
		#endregion
	}
}
