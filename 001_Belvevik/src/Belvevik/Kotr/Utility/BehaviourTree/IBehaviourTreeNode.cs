namespace Belvevik.Kotr.Utility.BehaviourTree
{
	/// <summary>
	/// One node of a behaviour tree: Update runs it one tick and reports its state; ResetState puts
	/// it back to where it starts.
	/// </summary>
	public interface IBehaviourTreeNode
	{
		BehaviourState Update();

		void ResetState();
	}
}
