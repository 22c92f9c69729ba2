namespace Belvevik.Kotr.Services
{
	/// <summary>
	/// Is handed the Chartboost ads manager of the ClientSingleton object and keeps nothing of it. The Android back button is
	/// offered to the ads first; the client opens no ad of its own, so there is none to close.
	/// </summary>
	public class AdvertManager
	{
		public void SetChartBoostManager(Chartboost.CBManager manager)
		{
		}

		public void BackPressed()
		{
		}
	}
}
