/*
 * Yes/no confirmation popup for army changes: InitUI takes the handler delegate as args[0] and a
 * localization key for the message as args[1]. Either button reports its choice to that handler,
 * if one was given, and then asks the state manager to hide the popup. Showing and hiding play one
 * tween group forward or backward and call the state manager's callback when it finishes.
 */
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using UnityEngine;

public class ConfirmCancelArmyChanges : MonoBehaviour, IUIManaged
{
    [SerializeField]
    private UILabel _message;

    [SerializeField]
    private UIImageButton _yesButton;

    [SerializeField]
    private UIImageButton _noButton;

    [SerializeField]
    private TweenGroup _showHideTween;

    private IUIStateManager _stateManager;

    private HandlePopupDelegate _handleDelegate;

    public delegate void HandlePopupDelegate(bool yes);

    /// <summary>
    /// The buttons are wired in Awake, so they respond before InitUI supplies a handler; clicks
    /// then only hide the popup.
    /// </summary>
    void Awake()
    {
        _stateManager = ClientSingleton.Instance.UIStateManager;
        UIEventListener.Get(_yesButton.gameObject).onClick += new UIEventListener.VoidDelegate(YesClicked);
        UIEventListener.Get(_noButton.gameObject).onClick += new UIEventListener.VoidDelegate(NoClicked);
    }

    void NoClicked(GameObject go)
    {
        if (_handleDelegate != null) _handleDelegate(false);
        _stateManager.HideUI(this.gameObject);
    }

    void YesClicked(GameObject go)
    {
        if (_handleDelegate != null) _handleDelegate(true);
        _stateManager.HideUI(this.gameObject);
    }

    #region IUIManaged Members

    public void InitUI(params object[] args)
    {
        _handleDelegate = (HandlePopupDelegate)args[0];
        _message.text = L10NUtils.Localize((string)args[1]);
    }

    public void ShowUI(OnAnimationCompleted callback)
    {
        // The callback is rebound as a TweenGroup.AllTweensCompleted on the same target and
        // method, so the two delegate types need matching signatures.
        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideTween.Play(true);
    }

    public void HideUI(OnAnimationCompleted callback)
    {
        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideTween.Play(false);
    }

    #endregion
}
