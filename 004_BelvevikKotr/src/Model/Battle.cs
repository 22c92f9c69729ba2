/*
 * Represents an attack in progress, parsed from server JSON, and derives its timing on the device
 * clock. FromJson reads the required identifiers, times and attacking armies, then the optional
 * battle type, names and travel path, and finally applies any incoming_attack_info values through
 * the property setters. Every timing property builds on LocalStartTime, which converts the server
 * creation time with ServerSync.ServerToLocal. The engagement and detection times are offsets from
 * it, and the remaining-time, progress and detection checks compare them with the current time
 * from the DateTimeFactory in KotrContext.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Model
{
	public class Battle
	{
        /// <summary>
        /// Several of these fields have no public getter; they are filled by the constructor or by
        /// the write-only setters below.
        /// </summary>
        string attackerRaceId;
        BType _battleType;
        Belvevik.Kotr.Model.WorldMap.MapPoint attackerPosition;
        int attackerLevel;
        List<string> targets;
	    int incomingAttackState;

        public Battle(string id, string attackerUserId, string attackerRaceId, string defenderUserId, int battleType, Model.Battles.BattleArmies attackerArmies, CustomDateTime createdServer,
            int attackerTravelDuration, int defenderWarningDelta, string attackerName, string defenderName, Belvevik.Kotr.Model.WorldMap.MapPoint attackerPosition, Belvevik.Kotr.Model.WorldMap.TravelPath path)
	    {
	        Id = id;
	        AttackerUserId = attackerUserId;
            this.attackerRaceId = attackerRaceId;
	        DefenderUserId = defenderUserId;
            // The integer is cast without a range check, so an unrecognised value is kept, and
            // BattleType then reports it as UNKNOWN.
            _battleType = (BType)battleType;
	        AttackerArmies = attackerArmies;
	        ServerStartTime = createdServer;
	        AttackerTravelDuration = attackerTravelDuration;
	        DefenderWarningDelta = defenderWarningDelta;
	        AttackerName = attackerName;
	        DefenderName = defenderName;
            AttackerPosition = attackerPosition;
            Path = path;
	    }

        public string Id { get; protected set; }

        public string AttackerUserId { get; protected set; }

	    protected string AttackerRaceId
	    {
	        set { attackerRaceId = value; }
	    }

        public string DefenderUserId { get; protected set; }

        public int AttackerTravelDuration { get; protected set; }

        public int DefenderWarningDelta { get; protected set; }

        public Model.Battles.BattleArmies AttackerArmies { get; protected set; }

        public string BattleType
        {
            get
            {
                switch (_battleType)
                {
                    case BType.RAID:
                        return "RAID";
                    case BType.PVE:
                        return "PVE";
                    case BType.RESOURCE_TILE:
                        return "RESOURCE_TILE";
                    default:
                        return "UNKNOWN";
                }
            }
        }

        public string AttackerName { get; protected set; }

        public string DefenderName { get; protected set; }

        public string DefenderSigil { get; protected set; }

        public CustomDateTime ServerStartTime { get; protected set; }

        public CustomDateTime LocalStartTime
        {
            get { return Belvevik.Kotr.Service.ServerSync.ServerToLocal(ServerStartTime); }
        }

	    protected Belvevik.Kotr.Model.WorldMap.MapPoint AttackerPosition
	    {
	        set { attackerPosition = value; }
	    }

        // eta
        public long TravelTimeRemaining
        {
            // Milliseconds left until LocalEngagementTime, floored at 0, so an attack that has
            // already arrived reports 0 instead of a negative value.
            get
            {
                // This is already in local time
                CustomTimeSpan ts = LocalEngagementTime - Context.KotrContext.Instance.DateTimeFactory.UtcNow;
                return Math.Max(0, ts.TotalMilliseconds);
            }
        }

        /// <summary>
        /// Compares against the current kingdom's user id, so the same battle reads as attacker on
        /// one account and as defender on another.
        /// </summary>
        public bool IsAttacker
        {
            get
            {
                return AttackerUserId == Context.KotrContext.Instance.Model.Kingdom.UserId;
            }
        }

        /// <summary>
        /// Fraction of the trip completed, clamped to 0..1: with a travel duration of 300 seconds
        /// and 150 seconds elapsed since LocalStartTime, 150/300 gives 0.5, and once the engagement
        /// time passes the value stays at 1.
        /// </summary>
        public float TravelProgress
        {
            get
            {
                // Local Engagement Time requires server sidedness
                CustomDateTime engagementTime = LocalEngagementTime;

                // We want to use local time for all the diffs (which is, again, UTC, but on the device clock)
                CustomTimeSpan timeSinceTravel = Context.KotrContext.Instance.DateTimeFactory.UtcNow - LocalStartTime;
                CustomTimeSpan totalTravelTime = engagementTime - LocalStartTime;
                // Ticks are cast to float before dividing so the ratio can be fractional. If the
                // travel duration is 0, the divisor is 0: a positive elapsed time gives infinity,
                // which is returned as 1, while exactly zero elapsed gives NaN, which fails both
                // comparisons below and is returned as it is.
                float progress = (float)timeSinceTravel.Ticks / (float)totalTravelTime.Ticks;

                if (progress <= 0) return 0f;
                else if (progress >= 1) return 1f;
                else return progress;
            }
        }

        /// <summary>
        /// Start time plus AttackerTravelDuration in seconds: a start of 12:00:00 with a duration
        /// of 300 gives 12:05:00.
        /// </summary>
        public CustomDateTime LocalEngagementTime
        {
            get { return LocalStartTime + CustomTimeSpan.FromSeconds(AttackerTravelDuration); }
        }

        /// <summary>
        /// Engagement time minus the defender's warning window: with engagement at 12:05:00 and a
        /// DefenderWarningDelta of 60, the attack becomes visible at 12:04:00.
        /// </summary>
        public CustomDateTime LocalDetectTime
        {
            get { return LocalEngagementTime - CustomTimeSpan.FromSeconds(DefenderWarningDelta); }
        }

        /// <summary>
        /// True from the detection instant onward; the tick comparison is inclusive, so it is
        /// already true at exactly LocalDetectTime.
        /// </summary>
        public bool Detected
        {
            get { return LocalDetectTime.Ticks <= Context.KotrContext.Instance.DateTimeFactory.UtcNow.Ticks; }
        }

        /// <summary>
        /// Same difference as TravelTimeRemaining but without clamping, so it turns negative once
        /// the engagement time has passed.
        /// </summary>
        public  long TimeUntilAttack
        {
            get { return (LocalEngagementTime - Context.KotrContext.Instance.DateTimeFactory.UtcNow).TotalMilliseconds; }
        }

        public Belvevik.Kotr.Model.WorldMap.TravelPath Path { get; set; }

        public int AttackerLevel
        {
            set { attackerLevel = value; }
        }

        public int TotalAp { get; set; }

        public int CurrentAp { get; set; }

        public List<string> Targets
        {
            set { targets = value; }
        }

        public int IncomingAttackState
        {
            set { incomingAttackState = value; }
        }

        public int AttackerCommanderId { get; set; }

        public int AttackerCommanderLevel { get; set; }

        public static Battle FromJson(JsonNode json)
        {
            string id = json["_id"].str;
			string attackerUserId = json["attacker_id"].str;
			// The race id is always this literal; no race field is read from the JSON.
			string attackerRaceId = "TRINITY";
			string defenderUserId = json["defender_id"].str;

            JsonNode jBattleType = json.GetNullableField("battle_type");
            int battleType = 0; // default this to 0
            // battle_type is optional, and when it is absent the battle keeps type 0.
            if (jBattleType != null) battleType = (int)jBattleType.i;

			CustomDateTime created = Context.KotrContext.Instance.DateTimeFactory.Parse(json["created"].str);
			// Travel duration and warning delta are JSON numbers cast to int, so fractional
			// seconds are dropped: 299.9 becomes 299.
			int attackerTravelDuration = (int)json[ "attacker_travel_duration" ].n;
			int defenderWarningDelta = (int)json[ "defender_warning_delta" ].n;
            // The names are optional here, and a missing field yields null; incoming_attack_info
            // below may still replace the attacker name.
            JsonNode jAttackerNameField = json.GetNullableField("attacker_name");
            string attackerName = jAttackerNameField != null ? jAttackerNameField.str : null;
            JsonNode jDefenderNameField = json.GetNullableField("defender_name");
            string defenderName = jDefenderNameField != null ? jDefenderNameField.str : null;
			Model.Battles.BattleArmies armyList = Model.Battles.BattleArmies.FromJson(json["attacking_commanders"]);
            WorldMap.TravelPath path = null;
            WorldMap.MapPoint attackerPointPosition = null;
            // The attacker's map position is the first point of the travel path; without
            // attacker_path, both the path and the position stay null.
            if(json.HasField("attacker_path"))
            {
                path = WorldMap.TravelPath.FromJson(json.GetField("attacker_path"));
                attackerPointPosition = path.Points[0];
            }

            var battle = new Battle
            (
                id,
                attackerUserId,
                attackerRaceId,
                defenderUserId,
                battleType,
                armyList,
                created,
                attackerTravelDuration,
                defenderWarningDelta,
                attackerName,
                defenderName,
                attackerPointPosition,
                path
            );

		    // Each sub-field is optional and overwrites the value set so far only when present, so
		    // an attacker_name inside incoming_attack_info takes precedence over the top-level
		    // one.
		    if(json.HasField("incoming_attack_info"))
		    {
		        var jIncomingAttackInfo = json.GetNullableField("incoming_attack_info");
		        var jAttackerName = jIncomingAttackInfo.GetNullableField("attacker_name");
		        var jAttackerLevel = jIncomingAttackInfo.GetNullableField("attacker_level");
		        var jTotalAp = jIncomingAttackInfo.GetNullableField("total_ap");
		        var jCurrAp = jIncomingAttackInfo.GetNullableField("current_ap");
		        var jTargets = jIncomingAttackInfo.GetNullableField("targets");
                var jCmdLevel = jIncomingAttackInfo.GetNullableField("cmd_lvl");
                var jCmdId = jIncomingAttackInfo.GetNullableField("cmd_id");
		        var jState = jIncomingAttackInfo.GetNullableField("state");
		        
		        if (jAttackerName != null) battle.AttackerName = jAttackerName.str;
		        if (jAttackerLevel != null) battle.AttackerLevel = (int)jAttackerLevel.i;
		        if (jTotalAp != null) battle.TotalAp = jTotalAp.i;
		        if (jCurrAp != null) battle.CurrentAp = jCurrAp.i;
		        if(jTargets != null)
		        {
		            List<string> targets = new List<string >();
		            // Each target entry is read as a string and kept in array order.
		            foreach (JsonNode target in jTargets.list)
		            {
		                targets.Add(target.str);
		            }
		            battle.Targets = targets;
		        }
                if(jCmdLevel != null) battle.AttackerCommanderLevel = (int)jCmdLevel.i;
                if(jCmdId != null) battle.AttackerCommanderId = (int)jCmdId.i;
		        if(jState != null) battle.IncomingAttackState = (int)jState.i;
		    }

		    return battle;
		}
	}
}
