using System.Collections.Generic;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Mediators;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.View.Settlement.Mediators
{
	/// <summary>
	/// Mediator of the quests screen: shows the current objective and claims its reward when the
	/// screen's collect button is pressed.
	/// </summary>
	public class QuestsScreenMediator : BaseMediator
	{
		private QuestsScreen _ui;

		public QuestsScreenMediator(QuestsScreen ui)
		{
			_ui = ui;
			_ui.RegisterOnCollectPressed(OnAttemptRewardCollect);
			RegisterEvents();
			RefreshCurrentQuest();
		}

		public override void RegisterEvents()
		{
			base.RegisterEvents();
			AddContextHandler("CLAIM_REWARD_RESPONSE", HandleClaimRewardResponse);
		}

		protected override void ModelUpdated()
		{
			RefreshCurrentQuest();
		}

		public void RefreshCurrentQuest()
		{
			_ui.UpdateCurrentQuest(SettlementService.GetCurrentObjective());
		}

		/// <summary>
		/// The reward is claimed with the first choice the unclaimed reward offers; a reward not
		/// among the unclaimed ones is claimed with an empty choice.
		/// </summary>
		private void OnAttemptRewardCollect(string rewardId)
		{
			string choice = string.Empty;
			UnclaimedReward reward;
			if (SettlementService.GetUnclaimedRewards().TryGetValue(rewardId, out reward))
			{
				foreach (string key in reward.Choices.Keys)
				{
					choice = key;
					break;
				}
			}
			Dispatch(new ClaimRewardEvent(rewardId, choice));
		}

		private void HandleClaimRewardResponse(Event evt)
		{
			_ui.OnCollectCompleted();
			RefreshCurrentQuest();
		}
	}
}
