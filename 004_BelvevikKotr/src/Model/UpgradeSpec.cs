/*
 * Describes one upgrade: its build points, resource costs, ability names and named float
 * modifiers. Worker and food costs are fixed at zero. BuildTime is recomputed on every read from
 * the configured milliseconds per build point, so it follows config changes.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;

namespace Belvevik.Kotr.Model
{
    public class UpgradeSpec : ICostQuery
    {
        public UpgradeSpec(int id, int buildPoints, int timberCost, int oreCost, int stoneCost, int silverCost, string description,
            Dictionary<string, float> mods, List<string> abilities)
        {
            Id = id;
            BuildPoints = buildPoints;
            TimberCost = timberCost;
            OreCost = oreCost;
            StoneCost = stoneCost;
            WorkerCost = 0;
            FoodCost = 0;
            SilverCost = silverCost;
            Description = description;
            Mods = mods;
            Abilities = abilities;
        }

        public int Id { get; private set; }
        public long BuildTime
        {
            get
            {
                // For example, 120 build points at 500 ms per point gives 60,000 ms.
                int mspb = KotrContext.Instance.Model.StaticModel.Config.MsPerBuildPoint;
                return (BuildPoints * mspb);
            }
        }

        public int OreCost {get; protected set;}
        public int TimberCost {get; protected set;}
        public int StoneCost {get; protected set;}
        protected int WorkerCost { set; get; }
        public int SilverCost {get; protected set;}
        public int FoodCost {get; protected set;}
        protected string Description { set; get; }
        public Dictionary<string, float> Mods {get; protected set;}
        public List<string> Abilities {get; protected set;}
        public int BuildPoints { get; protected set; }

        /// <summary>
        /// Missing ids read as 0: with Mods holding only "attack" at 0.1, GetMod("armour") returns
        /// 0 while GetMod("attack") returns 0.1.
        /// </summary>
        public float GetMod(string id)
        {
            if(Mods.ContainsKey(id))
            {
                return Mods[id];
            }
            return 0;
        }
    }
}
