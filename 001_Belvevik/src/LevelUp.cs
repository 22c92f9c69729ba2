/*
 * Level-up dialog that lets the player claim one of two rewards, premium currency or silver,
 * through LevelUpMediator. InitUI reads a reward id, the new level and a UUID, fills in reward
 * amounts and current balances, and resets both claim buttons. A click hides that button, sends
 * the claim and starts a two-second timer; if RewardConfirmationReceived does not run before it
 * fires, CloseAfterTimeout logs an error and closes the dialog. On confirmation the timer is
 * cancelled, the dialog is hidden and, at levels 7 and 15, a rating dialog opens unless
 * PlayerPrefs records the current bundle version as rated.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Services;

public class LevelUp : MediatedUi, IUIManaged {
	
	public UILabel _levelDisplay;
	public UILabel _congratulations;
	public UINetworkImageButton _collectPremium;
	public UINetworkImageButton _collectIGC;
	public UILabel _premiumAmmount;
	public UILabel _igcAmmount;
	public UILabel _currentPremium;
	public UILabel _currentIGC;
	
	[SerializeField] private TweenGroup _showHideTween;
	
	private string _rewardId;
	private IUIStateManager _stateManager;
	/// <summary>
	/// Name used by Invoke, IsInvoking and CancelInvoke; Unity looks the method up by this string,
	/// so it must match CloseAfterTimeout exactly.
	/// </summary>
	private static readonly string TIMEOUT_METHOD = "CloseAfterTimeout";
	private int _newLevel = 1;
	/// <summary>
	/// Levels at which the rating prompt is considered; the constructor fills it with 7 and 15.
	/// </summary>
	private List<int> _promptTriggers;
	/// <summary>
	/// Passed unchanged to ClaimReward; set from args[2] in InitUI.
	/// </summary>
	public string UUID { get; protected set; }

	public LevelUp()
	{
		List<int> levels = new List<int>();
		levels.Add(7);
		levels.Add(15);
		_promptTriggers = levels;
	}

	protected override void Awoken () 
	{
		// The mediator receives this instance; reward data and claims go through it.
		_mediator = new LevelUpMediator(this);
		UIEventListener.Get (_collectPremium.gameObject).onClick += PremiumClicked;
		UIEventListener.Get (_collectIGC.gameObject).onClick += IGCClicked;
		_stateManager = ClientSingleton.Instance.UIStateManager;
	}
	
	void PremiumClicked(GameObject go)
	{
		// Only the clicked button is hidden, which blocks a second claim from it; the other button
		// stays active.
		_collectPremium.gameObject.SetActive (false);
		((LevelUpMediator)_mediator).ClaimReward (_rewardId, LevelUpMediator.PREMIUM_REWARD, UUID);
		// Starts the two-second fallback that RewardConfirmationReceived cancels when confirmation
		// comes in time.
		Invoke(TIMEOUT_METHOD, 2.0f);
	}
	
	void IGCClicked(GameObject go)
	{
		_collectIGC.gameObject.SetActive (false);
		((LevelUpMediator)_mediator).ClaimReward (_rewardId, LevelUpMediator.SILVER_REWARD, UUID);
		Invoke(TIMEOUT_METHOD, 2.0f);
	}

	void SetData (string rewardId, int level)
	{
		_rewardId = rewardId;
		// The amounts shown come from the mediator for this reward id, not from InitUI's args.
		LevelUpMediator.LevelUpRewardData data = ((LevelUpMediator)_mediator).GetRewardData (_rewardId);
		_premiumAmmount.text = L10NUtils.LocalizeNumber(data.premiumReward);
		_igcAmmount.text = L10NUtils.LocalizeNumber(data.silverReward);
		string localizedLevel = L10NUtils.LocalizeNumber(level);
		_newLevel = level;
		_levelDisplay.text = localizedLevel;
		_congratulations.text = string.Format(L10NUtils.Localize("level_up_congratulations"), localizedLevel);

		// Setup the Reward section
		_currentPremium.text = string.Format(L10NUtils.Localize("level_up_current_gold"), L10NUtils.LocalizeNumber(SettlementService.GetCurrentResources().PremiumCurrency));
		// The silver line formats two values, the current silver and the silver cap from the
		// model.
		_currentIGC.text = string.Format(L10NUtils.Localize("level_up_current_silver"), L10NUtils.LocalizeNumber(SettlementService.GetCurrentResources().Silver), L10NUtils.LocalizeNumber(KotrContext.Instance.Model.Resources.ResourceCaps.Silver));
	}

	public void RewardConfirmationReceived()
	{		
		// no harm in calling this if the timer hasn't been set yet
		try
		{
			if (IsInvoking(TIMEOUT_METHOD))
			{
				CancelInvoke(TIMEOUT_METHOD);
			}
		}
		catch (Exception e)
		{
			Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.ERROR, string.Format("Exception occurred from CancelInvoke (msg: {0})", e.Message));
		}

		bool showRating = false;
		// Example: at level 15 with no stored ratedVersion, or one different from
		// GameConfig.BundleVersion, showRating becomes true; at level 14 it stays false.
		if (_promptTriggers.Contains(_newLevel))
		{
			bool alreadyRated = false;
			Belvevik.Kotr.Services.ClientConfig.GameConfig gameConfig = ClientSingleton.Instance.GameConfig;
			string ratedVersion = PlayerPrefs.GetString("ratedVersion", string.Empty);
			if (!string.IsNullOrEmpty(ratedVersion) && ratedVersion.Equals(gameConfig.BundleVersion))
			{
				alreadyRated = true;
			}

			// alreadyRated does not mean we rated. only going to prompt user if we never prompted
			// for this app version
			showRating = !alreadyRated;
		}

		// The dialog is hidden before the rating dialog is requested.
		_stateManager.HideUI(gameObject);

		//show rating prompt
		if (showRating)
		{
			GameObject ratePopUp = _stateManager.InstantiateUI("RateDialog");
			_stateManager.ShowUI(ratePopUp);
		}
	}

	/// <summary>
	/// Reached via Invoke two seconds after a claim click when nothing cancelled it; it closes the
	/// dialog without the rating check.
	/// </summary>
	private void CloseAfterTimeout()
	{
		Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.ERROR, string.Format("LevelUp Dialog failed to get confirmation of reward from server so closing now."));
		_stateManager.HideUI (gameObject);
	}

	#region IUIManaged Implementation
	
	public void InitUI(params object[] args)
	{
		// Expected args: 0 reward id string, 1 level as boxed int, 2 UUID string; with fewer than
		// three the dialog is left as it was.
		if (args.Length < 3)
		{
			Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.ERROR, string.Format("LevelUp::InitUI() Not enough args recevied"));
			return;
		}
		
		string reward = (string) args[0];
		int level = (int) args[1];
		
		UUID = (string) args[2];
		
		SetData(reward, level);
		_collectPremium.gameObject.SetActive (true);
		_collectIGC.gameObject.SetActive (true);
		// Both buttons go back to their normal state because an earlier showing may have left one
		// hidden or waiting on a request.
		_collectPremium.ForceState (UINetworkImageButton.State.kNormal);
		_collectIGC.ForceState (UINetworkImageButton.State.kNormal);
		_collectPremium.OnNetworkActivityComplete ();
		_collectIGC.OnNetworkActivityComplete ();
		
		// no harm in calling this if the timer hasn't been set yet
		try
		{
			if (IsInvoking(TIMEOUT_METHOD))
			{
				CancelInvoke(TIMEOUT_METHOD);
			}
		}
		catch (Exception e)
		{
			Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.ERROR, string.Format("Exception occurred from CancelInvoke (msg: {0})", e.Message));
		}
	}
	
	public void ShowUI(OnAnimationCompleted callback)
	{
		_showHideTween.onFinished = (TweenGroup.AllTweensCompleted) Delegate.CreateDelegate(
			typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
		_showHideTween.Play();
	}
	
	public void HideUI(OnAnimationCompleted callback)
	{		
		// Ends network state on both buttons and drops the fallback timer before the hide tween,
		// so the timeout cannot fire after hiding.
		_collectPremium.OnNetworkActivityComplete ();
		_collectIGC.OnNetworkActivityComplete ();
		
		// no harm in calling this if the timer hasn't been set yet
		try
		{
			if (IsInvoking(TIMEOUT_METHOD))
			{
				CancelInvoke(TIMEOUT_METHOD);
			}
		}
		catch (Exception e)
		{
			Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.ERROR, string.Format("Exception occurred from CancelInvoke (msg: {0})", e.Message));
		}
		
		_showHideTween.onFinished = (TweenGroup.AllTweensCompleted) Delegate.CreateDelegate(
			typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
		_showHideTween.Play(false);
	}
	
	#endregion
}
