/*
 * Parses a user's target list from JSON, keeping only entries that are JSON objects so that nulls
 * and other values are skipped.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Model.WorldMap;

namespace Belvevik.Kotr.Model.Pve
{
    public class Targets
    {
        public Targets(string userId, List<Target> targets)
        {
            UserId = userId;
            TargetList = targets;
        }

        protected string UserId { set { _userId = value; } }

        public List<Target> TargetList { get; protected set; }

        private string _userId;

        public static Targets FromJson(JsonNode json)
        {
            string userId = json["user_id"].str;

            List<Target> targets = new List<Target>();
            foreach(JsonNode jTarget in json["targets"].list)
            {
                if (jTarget.type == JsonNode.Type.OBJECT)
                {
                    targets.Add(Target.FromJson(jTarget));
                }
            }
            return new Targets(userId, targets);
        }
    }
}
