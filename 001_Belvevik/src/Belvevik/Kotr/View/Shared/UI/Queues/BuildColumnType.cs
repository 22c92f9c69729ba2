namespace Belvevik.Kotr.View.Shared.UI.Queues
{
	/// <summary>
	/// The three queues: builders, recruiters and researchers. The lower-case name picks icons and
	/// locale keys.
	/// </summary>
	public enum BuildColumnType
	{
		BUILD,
		RECRUIT,
		RESEARCH
	}
}
