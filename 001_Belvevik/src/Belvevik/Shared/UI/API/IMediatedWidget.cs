namespace Belvevik.Shared.UI.API
{
	/// <summary>
	/// A widget that holds its own mediator inside a screen: the screen asks it to create and to
	/// destroy that mediator.
	/// </summary>
	public interface IMediatedWidget
	{
		void InitWidgetMediator();

		void DestroyWidgetMediator();
	}
}
