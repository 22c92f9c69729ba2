namespace Belvevik.Kotr.View.Settlement.UI.API
{
	/// <summary>
	/// The radial menu a district shows over its flag.
	/// </summary>
	public interface IDistrictMenu
	{
		void SetMenuPressedHandler(OnDistrictMenuPressed handler);
		void SetMenuDismissedHandler(OnDistrictMenuDismissed handler);
		void SetShown(bool status);
	}
}
