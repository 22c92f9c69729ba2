namespace Belvevik.Kotr.View.Settlement.UI.API
{
	/// <summary>
	/// The keep's side panel, refreshed by its mediator with the troop counts and recruitment.
	/// </summary>
	public interface IKeepPanel
	{
		void SetAll(int idleTroopCount, float recruitProgress, long troopsRecruiting, long recruitingTime);
	}
}
