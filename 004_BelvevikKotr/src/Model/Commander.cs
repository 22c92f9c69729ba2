/*
 * Models one commander parsed from JSON: army, state, optional deployment data, healing times and
 * costs. Travel properties derive progress from the deployment's start and travel time, and
 * healing properties from the heal start and finish, measured against UtcNow from the global
 * context's date factory. NearestTravelingPoint turns JourneyCompletion into a point on the
 * deployment path. Equals compares id, wins, experience, state, army and, when this commander has
 * one, deployment data.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model.Battles;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using UnityEngine;

namespace Belvevik.Kotr.Model
{
    public class Commander
	{
		private long _battleWins;

		public Commander()
		{
		}

		public int Id { get; protected set; }

		public int Exp { get; protected set; }

		public long BattleWins { get { return _battleWins; } }

		public Army Army { get; protected set; }

		public CommanderState State { get; protected set; }

		public DeploymentData DeploymentData { get; protected set; }

		public MapPoint NearestTravelingPoint()
		{
			if (DeploymentData != null && DeploymentData.Path != null)
			{
				int numPoints = DeploymentData.Path.Points.Count;
				float completion = JourneyCompletion;
				// Returning commanders walk the path backwards, so progress is mirrored before it
				// is turned into an index.
				if (State == CommanderState.RETURNING)
				{
					completion = 1F - completion;
				}

				// Progress is scaled to the last index, truncated and clamped to [0, n-1]; e.g. 5
				// points at 0.6 give (int)(4 * 0.6) = 2, and when returning 0.4 gives 1.
				int pointIndex = Mathf.Min(numPoints - 1, Mathf.Max(0, (int)((numPoints - 1) * completion)));
				return DeploymentData.Path.Points[pointIndex];
			}

			return null;
		}

		public CustomTimeSpan TravelTimeRemaining
		{
			get
			{
				// Arrival is travel start plus the travel seconds; a remainder below zero after
				// arrival is reported as zero. DeploymentData must be set here and in the other
				// travel properties, or they throw NullReferenceException.
				CustomTimeSpan travelTimeRemaining = DeploymentData.TravelStartLocal + CustomTimeSpan.FromSeconds(DeploymentData.TravelTime) - KotrContext.Instance.DateTimeFactory.UtcNow;
				if (travelTimeRemaining.Ticks > 0)
				{
					return travelTimeRemaining;
				}
				return CustomTimeSpan.FromMilliseconds(0);
			}
		}

		public CustomDateTime ArriveTimeLocal
		{
			get
			{
				return DeploymentData.TravelStartLocal + CustomTimeSpan.FromSeconds(DeploymentData.TravelTime);
			}
		}

		public long JourneyTimeLeft
		{
			get
			{
				CustomTimeSpan travelTimeRemaining = DeploymentData.TravelStartLocal + CustomTimeSpan.FromSeconds(DeploymentData.TravelTime) - KotrContext.Instance.DateTimeFactory.UtcNow;
				// Uses the same arrival arithmetic as TravelTimeRemaining, returned as
				// milliseconds floored at zero.
				return System.Math.Max(0, travelTimeRemaining.TotalMilliseconds);
			}
		}

		public float JourneyCompletion
		{
			get
			{
				float journeyTotal = CustomTimeSpan.FromSeconds(DeploymentData.TravelTime).TotalMilliseconds;
				float completion = 0f;
				// Prevent DBZ
				if(journeyTotal > 0)
				{
					// Completion is one minus the share of time left; e.g. 100 s of travel with
					// 25000 ms left gives 1 - 0.25 = 0.75. With zero travel time it stays 0.
					completion = Utils.Clamp01(1F - (float)JourneyTimeLeft / (float)journeyTotal);
				}

				return completion;
			}
		}

		public int TotalUnits
		{
			get
			{
				int total = 0;
				foreach (IUnitSlot slot in Army.TroopSlots)
				{
					total += slot.Count;
				}
				return total;
			}
		}

		public bool IsInjured { get; set; }

		public bool IsHealing { get; set; }

		/// <summary>
		/// True only when every unit counted is injured, e.g. 10 units with 10 injured; 10 with 9
		/// injured is false, and an empty army is never out of action.
		/// </summary>
		public bool IsOutOfAction
		{
			get
			{
				int total = 0;
				float injured = 0f;
				foreach (IUnitSlot slot in Army.TroopSlots)
				{
					total += slot.Count;
					injured += slot.Injured;
				}
				if (total == 0)
				{
					return false;
				}
				return total == injured;
			}
		}

		public float InjuredPercentage
		{
			get
			{
				int total = 0;
				float injured = 0;
				foreach (IUnitSlot slot in Army.TroopSlots)
				{
					total += slot.Count;
					injured += slot.Injured;
				}
				if(total == 0)
				{
					return 0f;
				}
				// Share of units injured, e.g. 3 injured of 10 gives 0.3; an empty army returns 0
				// before the division is reached.
				return injured / total;
			}
		}

		public float HealingCompletion
		{
			get
			{
				// Ratio of heal time still remaining to total heal time, clamped to [0, 1]; e.g.
				// 30 s left of 120 s gives 0.25.
				return Utils.Clamp01((float)(HealTimeFinishLocal - KotrContext.Instance.DateTimeFactory.UtcNow).TotalMilliseconds / (float)TotalHealTime);
			}
		}

		public long HealingTimeLeft
		{
			get
			{
				return System.Math.Max(0, (HealTimeFinishLocal - KotrContext.Instance.DateTimeFactory.UtcNow).TotalMilliseconds);
			}
		}

		public long TotalHealTime
		{
			get
			{
				// When the commander is not healing, FromJson sets start and finish to the same
				// server time, so this is 0.
				return System.Math.Max(0, (HealTimeFinishLocal - HealTimeStartLocal).TotalMilliseconds);
			}
		}

		public CustomDateTime HealTimeStartServer { get; protected set; }
		
		public CustomDateTime HealTimeStartLocal {
			get {
				// Heal times are stored in server time and converted through ServerSync before the
				// healing properties compare them with the factory's UtcNow.
				return ServerSync.ServerToLocal (HealTimeStartServer);
			}
		}

		public CustomDateTime HealTimeFinishServer { get; protected set; }
		
		public CustomDateTime HealTimeFinishLocal {
			get {
				return ServerSync.ServerToLocal (HealTimeFinishServer);
			}
		}

		public CommanderHealingCost HealingCost { get; protected set; }

		public CommanderLevelupCost LevelupCost { get; protected set; }

		public static Commander FromJson(JsonNode node)
		{
			Commander res = new Commander();
			res.Id = node.GetField("id").i;
			res.Exp = node.GetField("exp").i;
			res.Army = Army.FromJson(node.GetField("army"));
			res.State = (CommanderState)node.GetField("state").i;
			JsonNode deploymentDataNode = node.GetField("deployment_data");
			// Deployment data is optional; when the node is null the property stays null and
			// NearestTravelingPoint returns null.
			if(deploymentDataNode.type != JsonNode.Type.NULL)
			{
				res.DeploymentData = DeploymentData.FromJson (deploymentDataNode);
			}
			res.IsInjured = node.GetField("is_injured").b;
			res.IsHealing = node.GetField("is_healing").b;
			// Heal times are parsed only while healing; otherwise both are set to the current
			// server time, so healing durations come out as zero.
			if(res.IsHealing)
			{
	            res.HealTimeStartServer = KotrContext.Instance.DateTimeFactory.Parse(node.GetField("heal_start_time").str);
	            res.HealTimeFinishServer = KotrContext.Instance.DateTimeFactory.Parse(node.GetField("heal_finish_time").str);
			}
			else
			{
				res.HealTimeStartServer = KotrContext.Instance.ServerSync.ServerTime;
				res.HealTimeFinishServer = KotrContext.Instance.ServerSync.ServerTime;
			}
			res.HealingCost = CommanderHealingCost.FromJson(node.GetField("healing_costs"));

			res.LevelupCost = CommanderLevelupCost.FromJson(node.GetField("level_up_cost"));

			return res;
		}

		public override bool Equals(object obj)
		{
			if (obj == null || GetType() != obj.GetType())
			{
				return false;
			}

			Commander commander = (Commander)obj;
			
			// Deployment data is compared only when this commander has some, so a commander
			// without it never fails on that field.
			if (DeploymentData != null && !DeploymentData.Equals(commander.DeploymentData))
			{
				return false;
			}

			return Id == commander.Id && BattleWins == commander.BattleWins && Exp == commander.Exp
					&& State == commander.State && Army.Equals(commander.Army);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}
	}
}
