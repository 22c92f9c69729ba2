namespace Belvevik.Shared.UI.Widget.API
{
	/// <summary>
	/// Called with the widget once its show or hide transition has completed.
	/// </summary>
	public delegate void ShowableWidgetCallback(ShowableWidget widget);

	/// <summary>
	/// Something that can be shown and hidden with a transition.
	/// </summary>
	public interface IShowable
	{
		bool Shown { get; }

		void Show();

		void Hide();

		void RegisterHideCompleteCallback(ShowableWidgetCallback callback, bool removeAfterCall);
	}
}
