/*
 * Lets the level-up screen claim a reward and read its amounts. ClaimReward dispatches a claim
 * event, and the view is told when the claim response arrives.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Mediators;
using Belvevik.RoboPuppy;

/// <summary>
/// Mediator for the player level up screen.
/// </summary>
public class LevelUpMediator : BaseMediator
{
	public static readonly string PREMIUM_REWARD = "premium";
	public static readonly string SILVER_REWARD = "silver";

	private LevelUp _ui;

	public LevelUpMediator( LevelUp ui )
	{
		_ui = ui;
		RegisterEvents();
	}

	public override void RegisterEvents()
	{
		base.RegisterEvents();
		
		AddContextHandler( "CLAIM_REWARD_RESPONSE", HandleRewardResponse );
	}

	private void HandleRewardResponse(Event evt)
	{
		_ui.RewardConfirmationReceived();
	}

	public void ClaimReward(string rewardId, string rewardChoice, string uuid)
	{
		Dispatch(new ClaimRewardEvent(rewardId, rewardChoice, uuid));
	}

	public LevelUpRewardData GetRewardData(string rewardId)
	{
		Dictionary<String, UnclaimedReward> rewards = SettlementService.GetUnclaimedRewards();
		
		LevelUpRewardData retVal;
		
		// Premium comes from the premium choice and silver from the silver choice of the same
		// unclaimed reward; a reward id missing from the dictionary throws KeyNotFoundException.
		retVal.premiumReward = rewards[rewardId].Choices[PREMIUM_REWARD].PremiumAmount;
		retVal.silverReward = rewards[rewardId].Choices[SILVER_REWARD].SilverAmount;
		return retVal;
	}
	
	public struct LevelUpRewardData
	{
		public int premiumReward;
		public int silverReward;
	}
}
