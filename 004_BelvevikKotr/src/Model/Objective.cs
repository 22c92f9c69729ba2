/*
 * Holds a quest objective parsed from JSON, whose title, description and requirements are text
 * keys built from its id rather than stored text. ObjectiveSpec wraps an optional AchievementSpec.
 * Both FromJson methods return null when the node is not a JSON object, so callers must check the
 * result.
 */
using System;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Utility;
using UnityEngine;

namespace Belvevik.Kotr.Model 
{
    public class Objective 
    {
        private const string objective_str = "objectives_{0}_{1}";

        public string Id { get; protected set; }
        /// <summary>
        /// The key is the format filled with the id and a suffix, so id "q7" gives
        /// "objectives_q7_title".
        /// </summary>
        public string Title { get { return string.Format(objective_str, Id, "title"); } }
        public string Description { get { return string.Format(objective_str, Id, "desc"); } }
        public string Requirements { get { return string.Format(objective_str, Id, "req"); } }
        public RewardChoice RewardChoice { get; protected set; }
        public string RewardId { get; protected set; }               
        public int QID { get; protected set; }
        public string Character { get; protected set; }


        public Objective(string id, RewardChoice rewardChoice, string rewardId, int qid, string character)
        {
            this.Id = id;
            this.RewardChoice = rewardChoice;
            this.RewardId = rewardId;
            this.QID = qid;
            this.Character = character;
        }
        
        public static Objective FromJson(JsonNode json)
        {
            if(json.type == JsonNode.Type.OBJECT)
            {
                // reward_id becomes null when that field is not a string, such as a JSON null; the
                // other fields are read directly.
                return new Objective(
                    json["objective_id"].str,
                    Belvevik.Kotr.Model.RewardChoice.FromJson(json["reward"]),
                    json["reward_id"].type == JsonNode.Type.STRING ? json["reward_id"].str : null, 
                    json["qid"].i,
                    json["character"].str
                );
            }
            // Any other node type, such as an array or null, produces no objective.
            return null;
        }
    }

    public class ObjectiveSpec
    {
        public ObjectiveSpec(AchievementSpec achievementSpec)
        {
            this.AchievementSpec = achievementSpec;
        }

        public AchievementSpec AchievementSpec { get; set; }
        
        public static ObjectiveSpec FromJson(JsonNode json)
        {
            if(json.type == JsonNode.Type.OBJECT)
            {
                // Stays null when the "achievements" field is absent.
                AchievementSpec achievementSpec = null;
                if(json.HasField("achievements"))
                {
                    achievementSpec = Belvevik.Kotr.Model.AchievementSpec.FromJson(json["achievements"]);
                }
                
                return new ObjectiveSpec(achievementSpec);
            }
            return null;
        }        
    }
}
