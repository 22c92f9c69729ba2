/*
 * Shows the remaining shield time for a returning player and counts it down every frame. InitUI
 * creates and registers a ReturningPlayerMediator and reads the starting time from it, and HideUI
 * removes the mediator before playing the hide tween. The close button asks the UI state manager
 * to hide the popup.
 */
using System;
using UnityEngine;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Services;

public class ReturningPlayerPopup : MediatedUi, IUIManaged
{
    [SerializeField] private UIImageButton _closeButton;
    [SerializeField] private UILabel _timeRemaining;
    [SerializeField] private TweenGroup _showHideTween;

    private IUIStateManager _stateManager;
    /// <summary>
    /// Milliseconds, lowered by frame time in Update; this class sets no lower bound, so the value
    /// keeps falling past zero.
    /// </summary>
    private long _shieldTimeLeft;

    protected override void Awake()
    {
        base.Awake();
        _stateManager = ClientSingleton.Instance.UIStateManager;
        UIEventListener.Get(_closeButton.gameObject).onClick += OnCloseClicked;
    }

    private void OnCloseClicked(GameObject go)
    {
        _stateManager.HideUI(gameObject);
    }

    private void Update()
    {
        // Each frame subtracts truncated milliseconds, e.g. 0.02 s gives 20.
        int milliseconds = (int)(Time.deltaTime * 1000);
        _shieldTimeLeft -= milliseconds;
        _timeRemaining.text = L10NUtils.LocalizeTime(_shieldTimeLeft);
    }

    #region IUIManaged Implementation

    public void InitUI(params object[] args)
    {
        // InitUI creates a new mediator each time, and HideUI's RemoveMediator call pairs with it.
        _mediator = new ReturningPlayerMediator();
        _mediator.RegisterEvents();
        _shieldTimeLeft = ((ReturningPlayerMediator)_mediator).GetTimeRemaining();
    }

    public void ShowUI(OnAnimationCompleted callback)
    {
        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(
            typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideTween.Play();
    }

    public void HideUI(OnAnimationCompleted callback)
    {
        RemoveMediator();
        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(
            typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideTween.Play(false);
    }

    #endregion
}
