/*
 * Takes a snapshot of an UpgradeSpec's costs under a string id. BuildTime is read from the spec
 * once, in the constructor, so it keeps the milliseconds-per-build-point value that was current
 * then; food cost is always zero. Mods is the spec's own dictionary, so a change made through
 * either object is seen by both.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Api;

namespace Belvevik.Kotr.Model
{
    public class UpgradeQuery : ICostQuery, IUpgradeQuery
    {
        public UpgradeQuery(string id, UpgradeSpec spec)
        {
            Id = id;
            BuildPoints = spec.BuildPoints;
            SilverCost = spec.SilverCost;
            TimberCost = spec.TimberCost;
            OreCost = spec.OreCost;
            StoneCost = spec.StoneCost;
            FoodCost = 0;
            Mods = spec.Mods;
            BuildTime = spec.BuildTime;
            
        }

        public string Id { get; protected set; }

        public long BuildTime { get; protected set;}
        protected int BuildPoints { set; get; }
        public int SilverCost { get; protected set; }
        public int TimberCost { get; protected set; }
        public int OreCost { get; protected set; }
        public int StoneCost { get; protected set; }
        public int FoodCost { get; protected set; }
        public Dictionary<string, float> Mods { get; protected set; }
    }
}
