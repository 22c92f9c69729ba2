/*
 * Shows a popup for a battle report while a shield is active. InitUI takes a battle id, gets the
 * report through GriefShieldMediator, shows the remaining shield time and asks KingdomInfoService
 * for the other kingdom's name and sigil. Update then counts the shown time down every frame from
 * frame time, without asking the mediator again. The view-report button opens a BattleReport UI
 * for the same battle id, and the close button asks the shared UI state manager to hide this
 * popup. Show and hide play one tween group forward or backward and pass on the state manager's
 * completion callback.
 */
using System;
using UnityEngine;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Services;

public class GriefShieldPopup : MediatedUi, IUIManaged
{
	[SerializeField] private UILabel _attackerName;
	[SerializeField] private SigilSpriteController _attackerCrest;
	[SerializeField] private UISprite _attackerCrestSprite;
	[SerializeField] private UIImageButton _viewReport;
	[SerializeField] private UIImageButton _closeButton;

    [SerializeField] private UILabel _timeRemaining;
    [SerializeField] private float _crestHeight;

    [SerializeField] private TweenGroup _showHideTween;
	
	private IUIStateManager _stateManager;

    private string _userId;
    private string _battleId;
    /// <summary>
    /// Milliseconds left on the shield; seeded from the mediator in SetData and lowered in Update.
    /// </summary>
    private long _shieldTimeLeft;

	protected override void Awoken()
	{
        base.Awoken();
        _mediator = new GriefShieldMediator();
		_stateManager = ClientSingleton.Instance.UIStateManager;

        UIEventListener.Get(_viewReport.gameObject).onClick += ViewReportClicked;
		UIEventListener.Get(_closeButton.gameObject).onClick += OnCloseClicked;
	}

    private void ViewReportClicked(GameObject go)
    {
        // The battle id stored by InitUI becomes the init argument of the new BattleReport UI.
        var battleReportObj = _stateManager.InstantiateUI("BattleReport", _battleId);
        _stateManager.ShowUI(battleReportObj);
    }

	private void OnCloseClicked(GameObject go)
	{
        _stateManager.HideUI(gameObject);
	}

    /// <summary>
    /// Callback for KingdomInfoService.Request; once the kingdom info arrives it fills the name and
    /// sigil, then scales the crest sprite to _crestHeight.
    /// </summary>
    private void GotAttackInfo(string userId, KingdomInfo kingdomInfo)
    {
        _attackerName.text = kingdomInfo.Name;
        _attackerCrest.SetupSigilOwner(userId, kingdomInfo.Name, true);
        Utilities.ScaleCrest(_attackerCrestSprite, _crestHeight);
    }

	private void SetData(BattleReport report)
	{
        // The name is cleared first so a name from an earlier report is not shown while the
        // kingdom info request is pending.
        _attackerName.text = string.Empty;
        _shieldTimeLeft = ((GriefShieldMediator) _mediator).GetTimeRemaining();
        _timeRemaining.text = L10NUtils.LocalizeTime(_shieldTimeLeft);
        
        KingdomInfoService.Request(report.AttackerId, GotAttackInfo, false);
	}

    private void Update()
    {
        // Frame time in seconds becomes whole milliseconds and the cast truncates, e.g. 0.0166 s
        // gives 16 ms.
        int milliseconds = (int) (Time.deltaTime * 1000);

        _shieldTimeLeft -= milliseconds;
        _timeRemaining.text = L10NUtils.LocalizeTime(_shieldTimeLeft);
    }

    #region IUIManaged Implementation

    public void InitUI(params object[] args)
	{
		// With no args the popup keeps its previous battle id and data; SetData runs only when a
		// battle id is given.
		if (args.Length > 0)
        {
            _battleId = (string) args[0];
		}
        else
        {
            return;
        }
        
        SetData(((GriefShieldMediator) _mediator).GetReport(_battleId));
	}

	public void ShowUI(OnAnimationCompleted callback)
	{
		// Rebuilds the state manager's OnAnimationCompleted as the tween group's delegate type
		// from its target and method, because the two delegate types are distinct and cannot be
		// cast to each other.
		_showHideTween.onFinished = (TweenGroup.AllTweensCompleted) Delegate.CreateDelegate(
			typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
		_showHideTween.Play();
	}
	
	public void HideUI(OnAnimationCompleted callback)
	{
		_showHideTween.onFinished = (TweenGroup.AllTweensCompleted) Delegate.CreateDelegate(
			typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
		// Play(false) runs the same tween group backwards to hide.
		_showHideTween.Play(false);
	}

	#endregion
}
