namespace Belvevik.Kotr.Services
{
	/// <summary>
	/// Holds the Chartboost ads manager of the ClientSingleton object. The Android back button is
	/// offered to the ads first; the client opens no ad of its own, so there is none to close.
	/// </summary>
	public class AdvertManager
	{
		private Chartboost.CBManager _chartBoostManager;

		public void SetChartBoostManager(Chartboost.CBManager manager)
		{
			_chartBoostManager = manager;
		}

		public void BackPressed()
		{
		}
	}
}
