/*
 * Represents one PvE map target parsed from JSON, with its Id, position, level and resource type.
 * Equality is decided by map position alone, so two targets with different Ids at the same point
 * are equal.
 */
using System;
using Belvevik.Kotr.Model.WorldMap;

namespace Belvevik.Kotr.Model.Pve
{
    public class Target
    {
        public Target(string id, MapPoint position, int level, string resourceType)
        {
            Id = id;
            Position = position;
            Level = level;
            // The server name WOOD is renamed to TIMBER before the enum is parsed.
            if("WOOD".Equals(resourceType))
            {
                resourceType = "TIMBER";
            }
            // Enum.Parse is case-sensitive here and throws ArgumentException for a name that
            // ResourceTypes does not define.
            ResourceType = (ResourceTypes)Enum.Parse(typeof(ResourceTypes), resourceType);
            // A new Random is created for each target, and the amount is Level times a random
            // non-negative int.
            ResourceAmount = Level * new System.Random().Next();
        }

        public string Id { get; protected set; }
        public MapPoint Position { get; protected set; }
        public int Level { get; protected set; }
        public ResourceTypes ResourceType { get; protected set; }
        protected int ResourceAmount { set { _resourceAmount = value; } }

        private int _resourceAmount;

        public override bool Equals(object rhs)
        {
            if (rhs == null)
            {
                return false;
            }
            if (rhs is Target)
            {
                return Equals((Target) rhs);
            }
            return false;
        }

        /// <summary>
        /// Only Position is compared; Id, Level and ResourceType are ignored.
        /// </summary>
        public bool Equals(Target target)
        {
            if (target == null)
            {
                return false;
            }
            return (Position.Equals(target.Position));
        }

        public static Target FromJson(JsonNode json)
        {
            string id = json["id"].str;
            int positionX = json["position"]["x"].i;
            int positionY = json["position"]["y"].i;
            MapPoint position = new MapPoint(positionX, positionY);

            return new Target(id, position, json["level"].i, json["resource_type"].str);
        }
    }
}
