/*
 * Contract for UI that initialises from loose arguments and shows or hides with a completion
 * callback.
 */
namespace Belvevik.StateManager.API
{
    public interface IUIManaged
    {
        void InitUI(params object[] args);
        void ShowUI(OnAnimationCompleted callback);
        void HideUI(OnAnimationCompleted callback);
    }
}
