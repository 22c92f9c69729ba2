namespace Belvevik.Kotr.View.Settlement.UI.API
{
	/// <summary>
	/// The civic district's side panel, refreshed by its mediator with the workers and their
	/// recruitment.
	/// </summary>
	public interface ICivicPanel
	{
		void SetAll(float recruitProgress, long recruitingTime, long totalWorkers, long populationCap);
	}
}
