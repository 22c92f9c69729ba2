/*
 * Represents one district's state: its spec id, its completed and damaged upgrade ids, and its
 * worker counts, with the spec looked up from the static model on demand. Both constructors turn
 * raw ArrayLists of JSON nodes into string lists, keeping only string-typed entries. The shorter
 * constructor sets Type to DEFAULT.
 */
using Belvevik.Kotr.Context;
using System.Collections;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model{
    public class District{

        /// <summary>
        /// Type codes for the Type property; the six-argument constructor passes DEFAULT (0).
        /// </summary>
        public static int DEFAULT=0;
        public static int CONTINUOUS_PRODUCER=1;
        public static int SPAWNER=2;
        public string SpecId{ get; protected set; }
        public List<string> CompletedUpgrades{ get; protected set; }
        public List<string> DamagedUpgrades{ get; protected set; }
        /// <summary>
        /// Looked up on every read rather than cached, so it reflects the static model loaded at
        /// the time of the call.
        /// </summary>
        public DistrictSpec DistrictSpec{get{return KotrContext.Instance.Model.StaticModel.DistrictSpecs[SpecId];}}
        public int NumWorkers{ get; protected set; }
        public int WorkerEfficiency{ get; protected set; }
        public int WorkerCap{ get; protected set; }
        public int Type{ get; protected set; }

        public District(string specId, ArrayList completedUpgrades, ArrayList damagedUpgrades, int numWorkers, int workerCap, int workerEfficiency): this(specId, completedUpgrades, damagedUpgrades, numWorkers, workerCap, workerEfficiency, DEFAULT)
        {}

        public District(string specId, ArrayList completedUpgrades, ArrayList damagedUpgrades, int numWorkers, int workerCap, int workerEfficiency, int type)
        {
            this.SpecId=specId;
            this.CompletedUpgrades = new List<string> ();
            // Each element is cast to JsonNode, so a list holding any other object type throws
            // InvalidCastException; non-string nodes such as nulls are skipped.
            foreach(var upgrade in completedUpgrades){
                var jsonUp = (JsonNode)upgrade;
                if(jsonUp.type == JsonNode.Type.STRING)
                    this.CompletedUpgrades.Add (jsonUp.str);
            }
            this.DamagedUpgrades = new List<string> ();
            foreach(JsonNode node in damagedUpgrades){
                if(node.type==JsonNode.Type.STRING)
                   this.DamagedUpgrades.Add(node.str);
            }
            this.Type = type;
            this.Type=type;
            this.WorkerCap=workerCap;
            this.NumWorkers=numWorkers;
            this.WorkerEfficiency=workerEfficiency;
        }

        /// <summary>
        /// Uses an exact, case-sensitive match against completed upgrade ids only; DamagedUpgrades
        /// is not consulted.
        /// </summary>
        public bool HasUpgrade(string id){
            return CompletedUpgrades.Contains(id);
        }

    }

}
