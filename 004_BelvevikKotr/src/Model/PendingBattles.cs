/*
 * Keeps the player's pending battles sorted by local engagement time, earliest first, with
 * BattleIds holding their ids in the same order. FromJson builds the list from the
 * "pending_battles" array, and GetBattleForCommander finds the battle a commander is attacking in.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Belvevik.Kotr.Context;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Model
{
    public class PendingBattles
    {
        public List<Battle> Battles { get; protected set; }

        public List<string> BattleIds{ get; protected set; }

        /// <summary>
        /// The default pending battle.
        /// </summary>
        public PendingBattles()
        {
            this.Battles = new List<Battle>();
            this.BattleIds = new List<string>();
        }


        private PendingBattles(List<Battle> battles)
        {
            this.Battles = battles;
            // The list passed in is sorted in place before the ids are collected, so BattleIds[i]
            // is the id of Battles[i].
            this.Battles.Sort(new PendingBattles.BattleComparer());

            this.BattleIds = new List<string>();
            foreach(Battle battle in battles)
            {
                this.BattleIds.Add(battle.Id);
            }
        }

        public Battle GetBattleForCommander(int commanderId)
        {
            foreach(Battle b in this.Battles)
            {
                // Battles where the player defends are skipped; the first attacking battle whose
                // core army matches wins, and null means none matched.
                if (b.IsAttacker)
                {
                    if(b.AttackerArmies.Core == commanderId)
                    {
                        return b;
                    }
                }
            }
            return null;
        }

        public static PendingBattles FromJson(JsonNode json)
        {
            //set default list in case nothing is available
            ArrayList battlesJson = json.HasField("pending_battles") ? json.GetField("pending_battles").list : new ArrayList();
            List<Battle> battles = new List<Battle>();

            // A missing field, an empty array or a NULL root node all yield an empty
            // PendingBattles; null entries inside the array are dropped.
            if(json.type != JsonNode.Type.NULL && battlesJson.Count > 0)
            {
                foreach(JsonNode node in battlesJson)
                {
                    if(node.type != JsonNode.Type.NULL)
                    {
                        battles.Add(Battle.FromJson(node));
                    }
                }
            }

            return new PendingBattles(battles);
        }

        public class BattleComparer : IComparer<Battle>
        {
            public BattleComparer()
            {

            }

            public int Compare(Battle x, Battle y)
            {
                //this way we'll sort in ascending order
                return x.LocalEngagementTime.CompareTo(y.LocalEngagementTime);
            }
        }
    }
}
