/*
 * Shows a rate-the-game prompt through the UI state manager. The OK button stores the current
 * bundle version in PlayerPrefs under "ratedVersion", opens the app rating and hides the dialog,
 * while the later button only hides it. Showing and hiding play the same tween group forwards or
 * backwards, then run the caller's completion callback.
 */
using System;
using UnityEngine;

using Belvevik.StateManager.API;
using Belvevik.Kotr.Services;

public class RateDialog : MonoBehaviour, IUIManaged
{
    [SerializeField]
    private UIEventListener _okButton;
    [SerializeField]
    private UIEventListener _laterButton;
    [SerializeField]
    private TweenGroup _showHideTween;

	private IUIStateManager _stateManager;
	
	#region Mono
	/// <summary>
	/// Both click handlers hide through _stateManager, so it is set here before any click can
	/// arrive.
	/// </summary>
	private void Awake()
    {
        _okButton.onClick += RateGame;
        _laterButton.onClick += Close;

		_stateManager = ClientSingleton.Instance.UIStateManager;
    }
	#endregion
	
	#region Public
    public void InitUI(params object[] args) {}
    #endregion
    
    #region Private
    private void RateGame(GameObject go)
    {
        var gc = ClientSingleton.Instance.GameConfig;
        var ratedVersion = PlayerPrefs.GetString("ratedVersion", string.Empty);
        // Save writes the preference out at once rather than waiting for the application to quit.
        PlayerPrefs.SetString("ratedVersion", gc.BundleVersion);
        PlayerPrefs.Save();
        CrossComs.RateApp();
        _stateManager.HideUI(gameObject);
    }
    
    private void Close(GameObject go)
    {
		_stateManager.HideUI(gameObject);
	}
	#endregion
	
	#region UIManaged
	public void ShowUI(OnAnimationCompleted callback)
	{
		// CreateDelegate rebuilds the callback as the tween group's delegate type over the same
		// target and method, and it throws if the two signatures do not match.
		_showHideTween.onFinished = Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method) as TweenGroup.AllTweensCompleted;
		_showHideTween.Play(true);
	}
	
	public void HideUI(OnAnimationCompleted callback)
	{
		_showHideTween.onFinished = Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method) as TweenGroup.AllTweensCompleted;
		// Playing the tweens backwards reverses the show animation, so hiding needs no separate
		// tweens.
		_showHideTween.Play(false);
    }
    #endregion
}
