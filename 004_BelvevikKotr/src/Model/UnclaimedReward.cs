/*
 * Holds a reward's uuid and its named choices. FromJson turns each key of the choices object into
 * a RewardChoice stored under the same key. Only the class and its subclasses can read the uuid.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
    public class UnclaimedReward
    {
        public UnclaimedReward(string uuid, Dictionary<string, RewardChoice> choices)
        {
            Uuid = uuid;
            Choices = choices;
        }

        protected string Uuid { set; get; }
        public Dictionary<string, RewardChoice> Choices { get; protected set; }

        public static UnclaimedReward FromJson(JsonNode json)
        {
            var choices = new Dictionary<string, RewardChoice>();
            foreach (string key in json["choices"].keys)
            {
                choices[key] = RewardChoice.FromJson(json["choices"][key]);
            }

            return new UnclaimedReward(json["uuid"].str, choices);
        }
    }
}
