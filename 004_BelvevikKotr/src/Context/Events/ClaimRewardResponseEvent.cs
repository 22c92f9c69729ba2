/*
 * Reply to a reward claim. On success it stores the reward id and choice through protected
 * setters; on error it carries only the flag.
 */
namespace Belvevik.Kotr.Context.Events
{
	public class ClaimRewardResponseEvent : ResponseEvent
	{
		private string _rewardId;

		private string _rewardChoice;

		protected string RewardChoice
		{
			set
			{
				this._rewardChoice = value;
			}
		}

		protected string RewardId
		{
			set
			{
				this._rewardId = value;
			}
		}

		public ClaimRewardResponseEvent(string rewardId, string rewardChoice) : base("CLAIM_REWARD_RESPONSE")
		{
			this.RewardId = rewardId;
			this.RewardChoice = rewardChoice;
		}

		/// <summary>
		/// Error path: both stored strings stay null.
		/// </summary>
		public ClaimRewardResponseEvent(bool hasErrors) : base("CLAIM_REWARD_RESPONSE", hasErrors)
		{
		}
	}
}
