/*
 * Holds one deployment's travel time, start time, path, battle report id and target details, built
 * from server JSON by FromJson. FromJson passes the core fields to the constructor and then sets
 * the deployment type, the recall flag and the target_data map. A directly constructed object
 * therefore has a null TargetData until it is set, and TargetName and ConquerableTileId both read
 * that map. Equals and GetHashCode look only at TargetName, so deployments to the same target
 * collapse to one entry in a set or dictionary.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Model.Battles;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Model{
    public class DeploymentData{

        private Spoils _bonusSpoils;

        public BType DeploymentType{ get; protected set; }
        public long TravelTime{ get; protected set; }
        public CustomDateTime TravelStartServer{ get; protected set; }
        /// <summary>
        /// Computed from the server start time on every read rather than stored, so it uses
        /// whatever conversion ServerSync applies at that moment.
        /// </summary>
        public CustomDateTime TravelStartLocal{ get{ return ServerSync.ServerToLocal(TravelStartServer);} }
        public TravelPath Path{ get; protected set; }
        /// <summary>
        /// Returns the value stored under target_id, or null when the server sent no such key.
        /// </summary>
        public string TargetName{ get{ 
                if(TargetData.ContainsKey ("target_id"))
                {
                    return TargetData ["target_id"];
                }
                return null;
            }}
        public string BattleReportId{ get; protected set; }
        public string ConquerableTileId {
            get{
                if (TargetData.ContainsKey ("cid")) {
                    return TargetData ["cid"];
                }
                return null;
            }
        }
        protected Spoils BonusSpoils{ set{_bonusSpoils = value;}}
        public bool IsRecalled{ get; protected set; }
        public Dictionary<string, string> TargetData{ get; protected set; }

        public DeploymentData(long travelTime, CustomDateTime travelStartServer, TravelPath path, string reportId, Spoils spoils)
        {
            TravelTime = travelTime;
            TravelStartServer = travelStartServer;
            Path = path;
            BattleReportId = reportId;
            BonusSpoils = spoils;
        }
        

        public static DeploymentData FromJson(JsonNode json){
            // The cast to long truncates toward zero, so a fractional travel time loses its
            // fraction.
            long travelTime = (long)json.GetField("travel_time").n;
            CustomDateTime travelStart = KotrContext.Instance.DateTimeFactory.Parse(json.GetField("travel_start").str);
            TravelPath path = TravelPath.FromJson(json.GetField("travel_path"));
            string reportId=json.GetField("battle_report").str;
            Spoils spoils = null;
            // bonus_spoils is optional: it is parsed only when HasFieldValue reports a value,
            // otherwise the deployment carries null spoils.
            if(json.HasFieldValue("bonus_spoils"))
            {
                spoils = Spoils.FromJson(json.GetField("bonus_spoils"));
            }

            var dpData =  new DeploymentData(travelTime,travelStart,path,reportId,spoils);

            // The integer is cast straight to BType with no range check, so an unknown number
            // gives an undefined enum value rather than an error.
            dpData.DeploymentType = (BType)json.GetField("deployment_type").i;
            dpData.IsRecalled = json.GetField ("recalled").b;
            Dictionary<string, string> target_data = new Dictionary<string, string> ();
            // Each entry is copied as its string value; assigning through the indexer means a
            // repeated key keeps the last value instead of throwing.
            foreach (string key in json.GetField ("target_data").keys){
                target_data [key] = json.GetField("target_data")[key].str;
            }
            dpData.TargetData = target_data;
            return dpData;
        }

        public override bool Equals(object obj) 
        {
            // Requires the exact same runtime type, so a subclass instance never equals a base
            // DeploymentData, even with the same target.
            if (object.ReferenceEquals (null, obj)|| this.GetType () != obj.GetType ()) 
            {
                return false;
            }
            DeploymentData other = (DeploymentData)obj;
            // Two deployments without a target name compare as equal to each other.
            return string.Equals (this.TargetName, other.TargetName);
        }

        /// <summary>
        /// Hashes the target name, so two objects that Equals calls equal hash the same
        /// in a dictionary or set.
        /// </summary>
        public override int GetHashCode()
        {
            return this.TargetName == null ? 0 : this.TargetName.GetHashCode ();
        }
    }
}
