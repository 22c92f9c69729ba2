namespace Belvevik.Kotr.View.Settlement.UI.API
{
	/// <summary>
	/// Handlers a district menu calls back: its collect (or recruit) button, its workers and upgrades
	/// icons, a press on the flag, its dismissal, and the opening and closing of a full screen menu.
	/// </summary>
	public delegate void OnPressCollectButton();
	public delegate void OnDisplaySetWorkers();
	public delegate void OnDisplayUpgradeBuilding();
	public delegate void OnDistrictMenuPressed();
	public delegate void OnDistrictMenuDismissed();
	public delegate void FullScreenMenuOpen();
	public delegate void FullScreenMenuClose();
}
