namespace Belvevik.Kotr.View.Settlement.UI.API
{
	/// <summary>
	/// The keep's district menu: its recruit button and the total troop count shown when zoomed in.
	/// </summary>
	public interface IKeepRadialMenu
	{
		void SetRecruitButtonHandler(OnPressCollectButton handler);
		void SetTotalNumberToops(int total);
	}
}
