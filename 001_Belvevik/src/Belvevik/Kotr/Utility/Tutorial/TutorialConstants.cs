namespace Belvevik.Kotr.Utility.Tutorial
{
	/// <summary>
	/// Blackboard field names under which the queue's buttons are put for the tutorial.
	/// </summary>
	public static class TutorialConstants
	{
		public const string QUEUE_COLLECT_BUTTON = "tut_queue_collect_button";
		public const string QUEUE_SPEEDUP_BUTTON = "tut_queue_speedup_button";
	}
}
