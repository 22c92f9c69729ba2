/*
 * Describes a prize for a range of ranking positions. FromJson reads the start and end position
 * from the two-element "position" array, then the amount, and a type string that picks the reward
 * kind. Troop rewards also record a troop id in RewardMetaData.
 */
using System;
using Belvevik.Kotr.Api;

namespace Belvevik.Kotr.Model.Platform
{
    public class Reward
    {
        public Reward(int startPosition, int endPosition, int amount, RewardType type, RewardMetaData metaData)
        {
            this.StartPosition = startPosition;
            this.EndPosition = endPosition;
            this.Amount = amount;
            this.RewardType = type;
            this.MetaData = metaData;
        }

        private static readonly string SILVER_REWARD = "silver";
        private static readonly string TROOP_REWARD = "troops_";

        public int StartPosition { get; protected set; }
        public int EndPosition { get; protected set; }
        public int Amount { get; protected set; }
        public RewardType RewardType { get; protected set; }
        public RewardMetaData MetaData { get; protected set; }        

        public static Reward FromJson(JsonNode json)
        {
            int startPosition = ((JsonNode)json["position"].list[0]).i;
            int endPosition = ((JsonNode)json["position"].list[1]).i;
            int amount = json["amount"].i;
            string type = json["type"].str;
            // GOLD is the fallback for any type that is neither "silver" nor begins with
            // "troops_".
            RewardType rewardType = RewardType.GOLD;
            RewardMetaData rewardMetaData = new RewardMetaData();

            if(SILVER_REWARD.Equals(type))
            {
                rewardType = RewardType.SILVER;
            }
            else if(type.StartsWith(TROOP_REWARD))
            {
                rewardType = RewardType.TROOPS;
                // The troop id is the text after the first underscore, so "troops_12" gives 12;
                // int.Parse throws if that part is not numeric.
                rewardMetaData.troopId = int.Parse(type.Split('_')[1]);
            }

            return new Reward(startPosition, endPosition, amount, rewardType, rewardMetaData);
        }

        public struct RewardMetaData
        {
            public int troopId;
        }
    }
}
