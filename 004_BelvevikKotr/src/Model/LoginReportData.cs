/*
 * Gathers the battle-complete and grief-shield notifications seen at login, skipping any whose
 * uuid is already held, and pairs each battle notification with its report. FinalizeReport must
 * run after all appends. It totals experience per defending commander, decides whether the keep
 * held, and, if a grief shield exists, looks up the attacker with the longest-running shield.
 * Finalized turns true either at once or only when that lookup's callback runs, so readers should
 * check it before using Commanders or AttackerInfo. Commanders stays null until FinalizeReport
 * runs.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Utility;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Model
{
	public class LoginReportData
	{
		public LoginReportData()
		{
			Reports = new List<BattleReport>();
			KeepDefended = true;
			BattleCompleteNotifications = new List<Notification>();
			GriefShieldNotifications = new List<GriefShieldNotification>();
			Finalized = false;
			OurBattleReportCount = 0;
		}

		public List<Notification> BattleCompleteNotifications { get; protected set; }
		public List<GriefShieldNotification> GriefShieldNotifications { get; protected set; }
		public List<BattleReport> Reports { get; protected set; }
		public Dictionary<string, CommanderDefenseInfo> Commanders { get; protected set; }
		public LastKeepAttackerInfo AttackerInfo { get; protected set; }
		public bool KeepDefended { get; protected set; }
		public bool Finalized { get; protected set; }
		public int OurBattleReportCount { get; set; }				//Number of battle reports that we participated in as the defender

		/// <summary>
		/// Scans every uuid list in both collections. A uuid is therefore rejected if it appears
		/// anywhere in a held notification's list, not just as its main uuid.
		/// </summary>
		public bool IsHandlingNotification(string uuid)
		{
			foreach (Notification not in BattleCompleteNotifications)
			{
				if (not.UuidList.Contains(uuid))
				{
					return true;
				}
			}

			foreach (GriefShieldNotification not in GriefShieldNotifications)
			{
				if (not.RawNotification.UuidList.Contains(uuid))
				{
					return true;
				}
			}
				
			return false;
			
		}

		/// <summary>
		/// The report is added only together with its notification, so Reports and
		/// BattleCompleteNotifications stay index-aligned and a duplicate adds neither.
		/// </summary>
		public void AppendBattleCompleteNotification(Notification notification, BattleReport report)
		{
			if (IsHandlingNotification(notification.Uuid))
			{
				return;
			}
			BattleCompleteNotifications.Add(notification);
			Reports.Add(report);
		}
		
		public void AppendGriefShieldNotification(Notification notification)
		{
			if (IsHandlingNotification(notification.Uuid))
			{
				return;
			}
			
			// FromNotification reads shield durations from the static model, so that model must
			// already be loaded when this runs.
			GriefShieldNotifications.Add(GriefShieldNotification.FromNotification(notification));
		}

		public void FinalizeReport()
		{
			IDefenseService defenseService = (IDefenseService) KotrContext.Instance.Services.GetService(KotrContext.ServiceType.DEFENSE_SERVICE);


			Dictionary<string, CommanderData> defendingCommanders = defenseService.GetDefendingCommanders();
			// Rebuilt on each call from the defense service's current defenders, with every
			// commander starting at zero experience and not involved.
			Commanders = new Dictionary<string, CommanderDefenseInfo>(defendingCommanders.Count);
			foreach (KeyValuePair<string, CommanderData> pair in defendingCommanders)
			{
				Commanders.Add(pair.Key, new CommanderDefenseInfo()
				{
					data = pair.Value,
					totalExp = 0,
					involvedInBattle = false
				});
			}


			// gather exp data for commanders
			// Use UUID to keep track of which battle reports we've visited
			// Although multiple BattleCompleteNotifications may reference the same battle, each BattleReport is unique
			foreach (BattleReport report in Reports)
			{
				// These keys are int commander ids, matched against CommanderData.Id in
				// UpdateCommanderExp, not against the string keys of Commanders.
				foreach (KeyValuePair<int, BattleCommander> commander in report.DefendingCommanders)
				{
					UpdateCommanderExp(commander.Key, commander.Value.ExpGained);
				}

				// One lost battle with the keep attacked clears KeepDefended. Nothing here sets it
				// back to true.
				if (report.KeepAttacked && !report.IsWinner)
				{
					KeepDefended = false;
				}
			}

			// gather attacker info
			if (GriefShieldNotifications.Count > 0)
			{
				// Any grief shield also means the keep fell, whatever the reports said.
				KeepDefended = false;

				//sort from most to least remaining time.
				GriefShieldNotifications.Sort(new GriefShieldNotificationComparer());

				AttackerInfo = new LastKeepAttackerInfo();
				// After sorting from most to least time left, the first entry is the shield with
				// the most time remaining.
				AttackerInfo.griefShieldData = GriefShieldNotifications[0];

				IWorldMapService worldmapService = (IWorldMapService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.WORLDMAP_SERVICE);

				IInfoAggregatorService aggregateService = (IInfoAggregatorService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.INFO_AGGREGATOR_SERVICE);

				// AttackerInfo is filled in two steps: the shield data now, and the kingdom and
				// alliance data only when this callback fires.
				aggregateService.GetAggregatePlayerInfo(AttackerInfo.griefShieldData.AttackerId, delegate(string userId, KingdomInfo.KingdomInfo kinfo, AllianceInfo ainfo)
				{
					AttackerInfo.allianceInfo = ainfo;
					AttackerInfo.kingdomInfo = kinfo;

					MapPoint attackerRegionPt = worldmapService.GetRegionForLocation(AttackerInfo.kingdomInfo.Position);
					MapPoint ourRegionPt = worldmapService.GetOurRegion();
					// A realm distance of 0 (same region) or 1 (adjacent) counts as in range.
					AttackerInfo.inRealmRange = worldmapService.GetRealmDistance(ourRegionPt, attackerRegionPt) <= 1;

					Finalized = true;
				}, false);
			}
			else
			{
				Finalized = true;
			}
		}


		/// <summary>
		/// Checks every defender, and commander ids with no match are ignored. CommanderDefenseInfo
		/// is a class, so changing info updates the entry stored in Commanders.
		/// </summary>
		private void UpdateCommanderExp(int commanderId, int expGained)
		{
			foreach(KeyValuePair<string, CommanderDefenseInfo> pair in Commanders)
			{
				if(pair.Value.data.Id == commanderId)
				{
					CommanderDefenseInfo info = pair.Value;
					info.totalExp += expGained;
					info.involvedInBattle = true;
				}
			}
		}

		// models grief shield data directly from a notification
		// attackerId, shieldLevel and battleId fields from shieldData can be accessed as KVPs via attributes.
		public class GriefShieldNotification
		{
			private GriefShieldNotification(string userId, int shieldLevel, int shieldDuration, string battleId, Notification rawNotification)
			{
				AttackerId = userId;
				ShieldLevel = shieldLevel;
				BattleId = battleId;
				RawNotification = rawNotification;
				ShieldDuration = shieldDuration;
			}

			private int _shieldLevel;
			private string _battleId;

			public string AttackerId { get; protected set; }
			protected int ShieldLevel { set { _shieldLevel = value; } }
			public int ShieldDuration { get; protected set; }
			protected string BattleId { set { _battleId = value; } }
			public Notification RawNotification { get; protected set; }

			/// <summary>
			/// Recomputed from the current time on each read. With a 3600 s shield and 1000 s
			/// elapsed since the notification, this gives 2,600,000 ms, and it stays at 0 once the
			/// shield has ended.
			/// </summary>
			public long TimeRemaining
			{
				get
				{
					CustomDateTime now = KotrContext.Instance.DateTimeFactory.UtcNow;
					CustomDateTime end = RawNotification.TimestampServer + CustomTimeSpan.FromSeconds(ShieldDuration);
					CustomTimeSpan remaining = end - now;
					return System.Math.Max(0, remaining.TotalMilliseconds);
				}
			}

			public static GriefShieldNotification FromNotification(Notification note)
			{
				string attackerId = note.Attributes[Notification.ATT_KEY_ATTACKER_ID];

				// int.TryParse writes 0 on failure, so the value is set back to 1 when the
				// attribute is not an integer.
				int shieldLevel = 1;
				if(!int.TryParse(note.Attributes[Notification.ATT_KEY_SHIELD_LEVEL], out shieldLevel))
				{
					shieldLevel = 1;
				}
				int shieldDuration = KotrContext.Instance.Model.StaticModel.Config.ShieldConfig.GetLevelById(shieldLevel).InitialDuration;

				string battleId = note.Attributes[Notification.ATT_KEY_BATTLE_ID];

				return new GriefShieldNotification(attackerId, shieldLevel, shieldDuration, battleId, note);
			}

			/// <summary>
			/// Because TimeRemaining depends on the clock, the result of comparing the same pair
			/// can change over time.
			/// </summary>
			public static bool operator <(GriefShieldNotification lhs, GriefShieldNotification rhs)
			{
				return lhs.TimeRemaining < rhs.TimeRemaining;
			}

			public static bool operator >(GriefShieldNotification lhs, GriefShieldNotification rhs)
			{
				return lhs.TimeRemaining > rhs.TimeRemaining;
			}
		}

		/// <summary>
		/// A reference type, so UpdateCommanderExp can change the stored entries in place.
		/// </summary>
		public class CommanderDefenseInfo 
		{
			public CommanderData data;
			public int totalExp;
			public bool involvedInBattle;
		}

		public class LastKeepAttackerInfo
		{
			public GriefShieldNotification griefShieldData;
			public AllianceInfo allianceInfo;
			public KingdomInfo.KingdomInfo kingdomInfo;
			public bool inRealmRange;
		}

		/// <summary>
		/// Compares GriefShieldNotifications, sorting them from most time remaining to least.
		/// </summary>
		public class GriefShieldNotificationComparer : IComparer<GriefShieldNotification>
		{
			/// <summary>
			/// Returns -1 when lhs has more time left, which puts longer shields first. For
			/// example, 5000 ms against 2000 ms gives -1, so the 5000 ms shield sorts ahead and
			/// becomes GriefShieldNotifications[0].
			/// </summary>
			public int Compare(Belvevik.Kotr.Model.LoginReportData.GriefShieldNotification lhs, Belvevik.Kotr.Model.LoginReportData.GriefShieldNotification rhs)
			{
				if (lhs > rhs)
				{
					return -1;
				}
				else if (lhs < rhs)
				{
					return 1;
				}
				else
				{
					return 0;
				}
			}
		}
	}
}
