/*
 * Requests claiming a reward by id with a chosen option, optionally tied to a uuid.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.RoboPuppy;

	public class ClaimRewardEvent : Event
	{
		public string RewardChoice
		{
			get;
			protected set;
		}

		public string RewardId
		{
			get;
			protected set;
		}

		public string Uuid
		{
			get;
			protected set;
		}

		public ClaimRewardEvent(string rewardId, string rewardChoice, string uuid) : base("CLAIM_REWARD")
		{
			this.RewardId = rewardId;
			this.RewardChoice = rewardChoice;
			this.Uuid = uuid;
		}

		/// <summary>
		/// Without a uuid, Uuid is set to string.Empty instead of being left null.
		/// </summary>
		public ClaimRewardEvent(string rewardId, string rewardChoice) : base("CLAIM_REWARD")
		{
			this.RewardId = rewardId;
			this.RewardChoice = rewardChoice;
			this.Uuid = string.Empty;
		}
	}
}
