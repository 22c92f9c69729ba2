namespace Belvevik.Kotr.View.Settlement.UI.API
{
	/// <summary>
	/// The civic district's menu: its workers button and the production efficiency shown when zoomed
	/// in.
	/// </summary>
	public interface ICivicDistrictMenu
	{
		void SetWorkerButtonHandler(OnPressCollectButton handler);
		void SetProductionEfficiency(int efficiency);
	}
}
