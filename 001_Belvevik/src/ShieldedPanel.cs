/*
 * A shield status panel that shows a compact shield badge with the remaining time, expands into a
 * detail view when the badge is clicked, and plays show and hide tweens for the UI state manager.
 * Awake wires the two buttons and creates a ShieldingPanelMediator. HideShield overrides the badge
 * visibility that ShowShieldTime would otherwise set.
 */
using System;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.WorldMap;
using UnityEngine;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.View.WorldMap.Mediators;
using Belvevik.Shared.UI;
using Belvevik.StateManager;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Context.Events;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility.Locale;

public class ShieldedPanel : MediatedUi
{
    [SerializeField] 
    private GameObject _contractedShield;
    [SerializeField]
    private GameObject _expandedShield;
    [SerializeField]
    private UIEventListener _contractedShieldButton;
    [SerializeField] 
    private UIEventListener _shieldInfoCloseButton;
    [SerializeField]
    private UILabel _shieldTimeLabel;
    [SerializeField] 
    private TweenGroup _showHideGroup;
    [SerializeField]
    private GameObject _holder;
    
    private Belvevik.Kotr.Model.Resources _cachedRes;
    private bool _inWorldmap = false;
    
	private bool _hideShield = false;
    public bool HideShield
    {
        get { return _hideShield; }
        // The setter also applies the change at once, so setting true hides the badge immediately.
        set { _hideShield = value; _contractedShield.SetActive(!value); }
    }

    protected override void Awake()
    {
        base.Awake();

        // Recorded once, at Awake, from the loaded scene name.
        _inWorldmap = Application.loadedLevelName.Equals("worldmap");
        _contractedShieldButton.onClick += ShowShieldInfo;
        _shieldInfoCloseButton.onClick += HideShieldInfo;
        if (_mediator == null)
        {
            _mediator = new ShieldingPanelMediator(this);
            // The one-second update interval is set only when this panel creates its own mediator.
            UpdateInterval = 1.0f;
        }
    }

    public void UpdateShieldTime(long timeLeftMilliseconds)
    {
        _shieldTimeLabel.text = L10NUtils.LocalizeTime(timeLeftMilliseconds);
    }

    public void ShowShieldTime(bool show)
    {
        // HideShield wins over show, so a hidden shield stays off even when show is true.
        if (HideShield)
        {
            _contractedShield.SetActive(false);
        }
        else
        {
            _contractedShield.SetActive(show);
        }
    }

    private void ShowShieldInfo(GameObject go)
    {
        _expandedShield.SetActive(true);
    }

    private void HideShieldInfo(GameObject go)
    {
        _expandedShield.SetActive(false);
    }

    public void MakeVisible(Boolean visible)
    {
        _holder.SetActive(visible);
    }

    #region StateManager helpers

      private void ResetUI()
    {
    }

    public void ShowUI(OnAnimationCompleted callback)
    {
        ResetUI();
        ((ShieldingPanelMediator) _mediator).ManualRefresh();
        // Scale is reset to the tween's start value so that the show animation begins from that
        // point.
        gameObject.transform.localScale = GetComponent<TweenScale>().from;
        // The state manager's OnAnimationCompleted callback is rebound to the same target and
        // method as a TweenGroup.AllTweensCompleted delegate. This needs the two delegate
        // signatures to be compatible; Delegate.CreateDelegate throws otherwise.
        _showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)
                                    Delegate.CreateDelegate(
                                        typeof(TweenGroup.AllTweensCompleted),
                                        callback.Target, callback.Method);
        _showHideGroup.Play(true);
    }

    public void HideUI(OnAnimationCompleted callback)
    {
        _showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)
                                    Delegate.CreateDelegate(
                                        typeof(TweenGroup.AllTweensCompleted),
                                        callback.Target, callback.Method);
        _showHideGroup.Play(false);
    }

    #endregion
}
