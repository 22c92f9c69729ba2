/*
 * Controls the sigil editor window under the UI state manager. ShowUI loads the player's current
 * or default sigil into the editor through SigilUI2Config and plays the show tween. Accept stores
 * the editor's config in SigilManager and then closes the window the same way Cancel does, by
 * asking the state manager to hide this object. The state manager's completion callback is rebound
 * to the tween group's finish event.
 */
using UnityEngine;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Sigil;
using Belvevik.Lumberjack;

public class SigilScreen : MonoBehaviour, IUIManaged
{
    public GameObject _acceptButton;
    public GameObject _cancelButton;

    [SerializeField] private TweenGroup _showHideTween;
    private IUIStateManager _stateManager;
    private SigilManager _sigilManager;

    private SigilUI2Config _sigilUI2Config;

    private void Awake()
    {
        _stateManager = ClientSingleton.Instance.UIStateManager;
        _sigilManager = ClientSingleton.Instance.SigilManager;

        _sigilUI2Config = GetComponent<SigilUI2Config>();
        if (_sigilUI2Config == null)
        {
            Logger.LogUi(LogLevel.WARN, "SigilScreen - Awake: no SigilUI2Config component found on my GO.");
        }
    }

    void Start()
    {
        // Removing each handler before adding it leaves one click handler per button.
        _acceptButton.GetComponent<UIEventListener>().onClick -= OnAccept;
        _acceptButton.GetComponent<UIEventListener>().onClick += OnAccept;
        _cancelButton.GetComponent<UIEventListener>().onClick -= OnCloseWindow;
        _cancelButton.GetComponent<UIEventListener>().onClick += OnCloseWindow;
    }

    public void OnCloseWindow(GameObject button)
    {
        _stateManager.HideUI(gameObject);
    }

    public void OnAccept(GameObject button)
    {
        _sigilManager.SetPlayerSigilConfig(_sigilUI2Config.GetConfig(), true);
        OnCloseWindow(button);
    }

    #region UI interface implementation

    public void InitUI(params object[] args)
    {
    }

    public void ShowUI(OnAnimationCompleted callback)
    {
        _sigilUI2Config.SetConfigToScreen();
        // CreateDelegate rebuilds the callback from its target and method as the tween group's
        // delegate type, which requires matching signatures; the tween group then calls it when
        // its tweens finish.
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
