/*
 * Describes a commander's state, level, army and deployment, built only through FromJson. Most
 * deployment-related properties check IsDeployed first. When deployment_data was a JSON null, they
 * fall back to UNKNOWN, 0, false or null; TargetLocation is the exception and reads the deployment
 * directly. Target details come from the string map DeploymentData.TargetData, and which keys are
 * read depends on the deployment type.
 */
using System;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model.Scouting;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Model
{
    public class CommanderInfo
    {
        private CommanderInfo() { }
        public int CommanderId { get; private set; }
        public string UserId { get; private set; }

        public CommanderState State { get; private set; }
        
        public int Level { get; private set; }

        public ArmyBreakdown Breakdown { get; private set; }

        public int ArmySize { get; private set; }

        private DeploymentData DeploymentData { get; set; }

        public bool IsDeployed
        {
            get
            {
                return DeploymentData != null;
            }
        }

        public BType BattleType
        {
            get
            {
                if (IsDeployed)
                {
                    return DeploymentData.DeploymentType;
                }
                else
                {
                    return BType.UNKNOWN;
                }
            }
        }

        public long TravelTimeRemaining
        {
            get
            {
                if (IsDeployed)
                {
                    // Arrival is the local travel start plus TravelTime seconds, and the remaining
                    // span is clamped at 0 once it has passed. Example: 120 s of travel started 30
                    // s ago leaves 90000 ms.
                    CustomTimeSpan diff = DeploymentData.TravelStartLocal + CustomTimeSpan.FromSeconds(DeploymentData.TravelTime) - KotrContext.Instance.DateTimeFactory.UtcNow;
                    return Math.Max(0, diff.TotalMilliseconds);
                }
                else
                {
                    return 0;
                }
            }
        }

        public bool IsReturning
        {
            get
            {
                return State == CommanderState.RETURNING;
            }
        }

        /// <summary>
        /// Whether the commander was recalled instead of returning as result of a battle.
        /// </summary>
        /// <value><c>true</c> if was recalled; otherwise, <c>false</c>.</value>
        public bool WasRecalled
        {
            get
            {
                if (IsDeployed)
                {
                    return State == CommanderState.RETURNING && DeploymentData.IsRecalled;
                }
                else
                {
                    return false;
                }
            }
        }

        public int PveLevel
        {
            get
            {
            	if( IsDeployed && DeploymentData.DeploymentType == BType.PVE && DeploymentData.TargetData.ContainsKey("level") )
            	{
            		// int.Parse throws a FormatException if the stored level is not an integer
            		// string.
            		return int.Parse( DeploymentData.TargetData["level"] );
            	}
            	else
            	{
            		return 0;
            	}
            }
        }

        public string PveResourceType
        { 
            get
            { 
            	if( IsDeployed && DeploymentData.DeploymentType == BType.PVE && DeploymentData.TargetData.ContainsKey("type"))
            	{
            		// The type is lowercased and "wood" is renamed "timber", so "Wood" gives
            		// "timber" and "ORE" gives "ore".
            		string replaceWool = DeploymentData.TargetData["type"].ToLower();
                    if (replaceWool.Equals("wood"))
                    {
                        replaceWool = "timber";
                    }
                    return replaceWool;
            	}

                return null;
            }
        }

        public string[] PvPTargets
        {
            get
            {
                if (IsDeployed && DeploymentData.DeploymentType == BType.RAID && DeploymentData.TargetData.ContainsKey("districts"))
                {
                    // Districts come as one comma-separated string, so "a,b" gives two entries;
                    // spaces after commas are kept in the names.
                    return DeploymentData.TargetData["districts"].Split(',');
                }
                else
                {
                    return null;
                }
            }
        }

        public string TargetId
        {
            get
            {
                if (IsDeployed)
                {
                    return DeploymentData.TargetName;
                }
                else
                {
                    return null;
                }
            }
        }

        public string ConquerableTileId
        {
            get
            {
                if (IsDeployed && DeploymentData.DeploymentType == BType.RESOURCE_TILE && DeploymentData.TargetData.ContainsKey("cid"))
                {
                    // Only resource tile deployments carry a conquerable tile id, under the "cid"
                    // key.
                    return DeploymentData.TargetData["cid"];
                }

                return null;
            }
        }

        /// <summary>
        /// Deployment target location
        /// </summary>
        /// <value>The deployment event target.</value>
        public MapPoint TargetLocation
        {
            get
            {
                // Expects a deployment with at least one path point, because this reads
                // DeploymentData without the IsDeployed check used elsewhere; the last point is
                // taken as the target.
                return DeploymentData.Path.Points[DeploymentData.Path.Points.Count - 1];
            }
        }

        public static CommanderInfo FromJson(JsonNode json)
        {
            CommanderInfo info = new CommanderInfo();
            info.UserId =  json.GetField("user_id").str;
            info.CommanderId = json.GetField("commander_id").i;
            info.Breakdown = ArmyBreakdown.FromJson( json.GetField("breakdown"));
            // ArmySize is copied from the breakdown once, at parse time.
            info.ArmySize = info.Breakdown.ArmySize;
			info.State = (CommanderState) json.GetField("state").i;
			info.Level = json.GetField("level").i;
			JsonNode dp = json.GetField("deployment_data");
			// A JSON null deployment leaves DeploymentData null, which makes IsDeployed false.
			if (dp.type == JsonNode.Type.NULL)
			{
			    info.DeploymentData = null;
			}
			else
			{
                info.DeploymentData = DeploymentData.FromJson(dp);
			}
            return info;
        }
    }
}
