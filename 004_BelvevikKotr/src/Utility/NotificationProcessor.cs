using System;
using System.Collections.Generic;
using System.Linq;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Api;

namespace Belvevik.Kotr.Utility
{
	/// <summary>
	/// Class to hold pending Notifications until they can be displayed.
	/// </summary>
	public class NotificationProcessor
	{
		/// <summary>
		/// Notes waiting for dispatch; filled while disabled or between batches, and emptied only
		/// by ProcessPendingNotifications.
		/// </summary>
		public List<Notification> _notifications;
		// military notification combiner
		private Dictionary<int, Notification> _troopCombNote;	
		private NotificationComparer _comparer;

		// when a battle crosses time thresholds, the client can get multiple battle_complete notifications with
		// differing status levels.  These are used to temporarily store those notifications for preprocessing
		// by the battle service.

		private List<string> _preAwkEvents;
		/// <summary>
		/// Same as _preAwkEvents plus scout_spotted, so spotted scouts are acknowledged unseen only
		/// until the login report is finalized.
		/// </summary>
		private List<string> _preAwkEventsOnLogin;
		private IBattleService _battleService;

		public NotificationProcessor()
		{
			_comparer = new NotificationComparer();
			_notifications = new List<Notification>();
			Enabled = false;
			_troopCombNote = new Dictionary<int, Notification>();
			BattleCompleteNotifications = new Dictionary<string, Notification>();

			LoginReport = new LoginReportData();

			_preAwkEvents = new List<string>();
			_preAwkEvents.Add("leave_tile");
			_preAwkEvents.Add("occupy_tile");
			_preAwkEvents.Add("new_player");
			_preAwkEvents.Add("incoming_attack");
			_preAwkEvents.Add("create_battle");
			_preAwkEvents.Add("commander_healed");
			_preAwkEvents.Add("harvest_required");

			_preAwkEventsOnLogin = new List<string>();
			_preAwkEventsOnLogin.AddRange(_preAwkEvents);
			_preAwkEventsOnLogin.Add("scout_spotted");
		}

		public LoginReportData LoginReport { get; protected set; }

		private bool _enabled = false;
		/// <summary>
		/// Indicates whether the NotificationProcessor should queue the notifications it processes,
		/// or if it should immediately dispatch them to whoever is listening.
		/// </summary>
		public bool Enabled
		{
			get { return _enabled; }
			set
			{
				_enabled = value;
				if (_enabled)
				{
					// Turning the processor on flushes whatever queued while it was off, and may
					// finalize the login report.
					ProcessPendingNotifications();
				}
			}
		}

		public Dictionary<string, Notification> BattleCompleteNotifications { get; set; }

		public void ProcessNotifications(List<Notification> notifications)
		{
			// Runs before either branch, so combined military notes are queued in both the login
			// path and the normal path.
			CombineMilitaryNotifications(notifications);
			if (!LoginReport.Finalized)
			{
				// all battle_complete notifications are already removed at this time (by PreProcessBattleCompleteNotifications)
				foreach (Notification note in notifications)
				{
					if (note.Id.Equals("grief_shield"))
					{
						// A grief_shield lacking attacker id, shield level or battle id cannot go
						// into the login report, so it is acknowledged straight away.
						if (!note.ContainsAttributes(Notification.ATT_KEY_ATTACKER_ID, Notification.ATT_KEY_SHIELD_LEVEL, Notification.ATT_KEY_BATTLE_ID))
						{
							KotrContext.Instance.Dispatch(new AcknowledgeNotificationEvent(note.Uuid));
						}
						else
						{
							LoginReport.AppendGriefShieldNotification(note);
						}	
					}
					else if (_preAwkEventsOnLogin.Contains(note.Id))
					{
						KotrContext.Instance.Dispatch(new AcknowledgeNotificationEvent(note.Uuid));
					}
					else
					{
						_notifications.Add(note);
					}
				} // foreach (Notification note in notifications)
			}
			else
			{
				// all battle_complete notifications are already removed at this time (by PreProcessBattleCompleteNotifications)
				foreach (Notification note in notifications)
				{
					// The login report already owns this note; queueing it too would show it
					// twice.
					if (LoginReport.IsHandlingNotification(note.Uuid))
					{
						continue;
					}
					if (note.Id.Equals("military_spawn"))
					{
						ProcessMilitaryNotification(note);
					}

					// battle_complete is never queued here; it reaches listeners only through
					// PostProcessBattleCompleteNotification.
					if (!note.Id.Equals("battle_complete"))
					{
						if (_preAwkEvents.Contains(note.Id))
						{
							KotrContext.Instance.Dispatch(new AcknowledgeNotificationEvent(note.Uuid));
						}
						else
						{
							_notifications.Add(note);
						}
					}
				} // foreach (Notification note in notifications)
			}

			ProcessPendingNotifications();
		}

		/// <summary>
		/// Dispatches the queued notifications once the processor is enabled, and finalizes the login report
		/// when no battle_complete notifications are left to handle.
		/// </summary>
		private void ProcessPendingNotifications()
		{
			if (!Enabled)
			{
				return;
			}

			// Handlers must not add to _notifications during this loop; changing a List inside
			// foreach throws InvalidOperationException.
			foreach (Notification note in _notifications)
			{
				KotrContext.Instance.Dispatch(new NotificationEvent(note.Id, note));
			}
			_notifications.Clear();

			// The report waits for every cached battle_complete, since those must appear in it
			// before they are acknowledged.
			if (!LoginReport.Finalized && BattleCompleteNotifications.Count == 0)
			{
				LoginReport.FinalizeReport();
			}
		}

		/// <summary>
		/// Pull out the BattleComplete Notifications.  When the battle date threshold calculation changes, ie a battle
		/// that was completed before the change will echo the completion to a new threshold.  To keep this from
		/// happening, we store them and only keep the first one.
		/// 
		/// This isn't a very good generic interface to the message types other than the define ids.
		/// </summary>
		/// <param name="notifications">A list of messages.</param>
		public void PreProcessBattleCompleteNotifications(List<Notification> notifications)
		{
			// if the notes are empty, then we have nothing to do.
			if (notifications.Count == 0)
			{
				return;
			}

			// Matches are removed after the loop because removing inside foreach would throw.
			List<Notification> preRemove = new List<Notification>(notifications.Count);
			foreach (Notification note in notifications)
			{
				if (note.Id.Equals("battle_complete"))
				{
					// Every battle_complete must carry battle_id; the indexer throws when it is
					// missing.
					string battleId = note.Attributes["battle_id"];
					// Only the first note per battle is cached; later echoes are still removed
					// from the list but neither cached nor acknowledged here.
					if (!BattleCompleteNotifications.ContainsKey(battleId))
					{
						Logger.LogModel(LogLevel.INFO, string.Format("NotificationProcessor: Adding BattleComplete for BattleID -> {0}", battleId));

						BattleCompleteNotifications.Add(battleId, note);
					}

					preRemove.Add(note);
				}
			}

			foreach (Notification note in preRemove)
			{
				notifications.Remove(note);
			}
		}

		/// <summary>
		/// Handle the BattleComplete Notifications or ACK them if they are problematic or not needed.
		///
		/// A battle that crosses a threshold date can get messages sent back multiple times.  Also, a popup can 
		/// be opened at any time to view a battle report.  To hendle these two cases, the battle complete notifications
		/// are cached.  When an event to view a battle report happens they are pulled out of the reporsitory, sent to the front end
		/// and removed from the cache.
		/// </summary>
		/// <param name="battleId">The id of the battle to pull from the cache.</param>
		public void PostProcessBattleCompleteNotification(string battleId)
		{
			// if we aren't keeping track of it, we don't need to do anything
			if (!BattleCompleteNotifications.ContainsKey(battleId))
			{
				return;
			}

			Notification note = BattleCompleteNotifications[battleId];
			// Removed before processing, so a repeated call for the same battle returns at the
			// guard above.
			BattleCompleteNotifications.Remove(battleId);

			if (!note.ContainsAttributes(Notification.ATT_KEY_BATTLE_ID))
			{
				// we shouldn't ever hit this.
				KotrContext.Instance.Dispatch(new AcknowledgeNotificationEvent(note.Uuid));
				return;
			}

			if (_battleService == null)
			{
				_battleService = (IBattleService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.BATTLE_SERVICE);
			}

			BattleReport battleReport = _battleService.GetBattleReport(battleId);

			if (!LoginReport.Finalized)
			{
				// Reports where we defended go into the login report; our own attacks are only
				// counted and acknowledged.
				if (!battleReport.IsAttacker)
				{
					LoginReport.AppendBattleCompleteNotification(note, battleReport);	
				}
				else
				{
					++LoginReport.OurBattleReportCount;

					Logger.LogModel(LogLevel.INFO, string.Format("ACK our attacking battle_complete Notification for Battle {0}", battleId));
					KotrContext.Instance.Dispatch(new AcknowledgeNotificationEvent(note.Uuid));	
				}
				
				// These notifications need to be viewed on login report.  Finalize the report here, because we can't acknowledge
				// these notifications until after finialization, otherwise they will disappear.
				if (BattleCompleteNotifications.Count == 0)
				{
					LoginReport.FinalizeReport();	
				}
			}
			else
			{
				Logger.LogModel(LogLevel.INFO, string.Format("Sending battle_complete Notification for Battle {0}", battleId));
				// After finalization the note goes straight to listeners and is not acknowledged
				// here.
				KotrContext.Instance.Dispatch(new NotificationEvent(note.Id, note));
			}
		}

		//========================== PRIVATE AND PROTECTED =======================================

		/// <summary>
		/// combines together any military_spawns into one combined notification per unit id.
		/// </summary>
		/// <param name="notifications"></param>
		private void CombineMilitaryNotifications(List<Notification> notifications)
		{
			// combine the military notifications and put them into our list of notifications.
			foreach (Notification note in notifications)
			{
				if (note.Id.Equals("military_spawn"))
				{
					ProcessMilitaryNotification(note);
				}
			}

			// Every combined entry that still has uuids is queued again on each call, not only
			// those touched by this batch; emptied entries are skipped.
			foreach (KeyValuePair<int, Notification> pair in _troopCombNote)
			{
				if (pair.Value.UuidList.Count > 0)
				{
					_notifications.Add(new Notification(pair.Value));
				}
			}

			// sort the notifications because we are going to process here forward.
			_notifications.Sort(_comparer);
		}

		// need to iterate through the combo list - to make regressing each uuid possible,
		// would have been faster to store a master uuid look table, but there isnt an easy
		// way to do this with out incurring more memory churn.
		public void ClearCombinedNotifications(List<string> uuidList)
		{
			// Stops at the first entry that held any of the uuids; matching uuids in other entries
			// are left in place.
			foreach (KeyValuePair<int, Notification> pair in _troopCombNote)
			{
				if (RemoveUuids(pair.Value, uuidList))
				{
					// ClearNotification may have wiped all attributes, so the unit id is written
					// back; spawned then reads as 0 and counts up from scratch.
					SetAttributeCount(Notification.ATT_KEY_UNIT_ID, _troopCombNote[pair.Key], pair.Key);
					break;
				}
			}
		}

		// command note, whichever combined military note you are mapping to, and uuid - originating military_spawn 
		// notifications to remove
		private bool RemoveUuids(Notification note, List<string> uuidList)
		{
			bool ret = false;

			// remove the uuids, if the are here, from the combined note and reset the wrapped spawned map count
			foreach (string uuid in uuidList)
			{
				if (note.UuidList.Remove(uuid))
				{
					Logger.LogModel(LogLevel.DEBUG, string.Format("Removing ACK UUID {0}", uuid));
					ret = true;
				}
			}

			// if after removing an uuid the note has nothing left in it then clear the dict entry since it would be garbage
			// once it updates after an ack.
			if (ret && note.UuidList.Count == 0)
			{
				// The emptied entry stays in the dictionary; with its timestamp null, the next
				// spawn for this unit supplies the message.
				ClearNotification(note);
			}

			return ret;
		}

		private void ClearNotification(Notification note)
		{
			note.Message = null;
			note.TimestampServer = null;
			note.UuidList.Clear();
			note.Attributes.Clear();
		}

		private void ProcessMilitaryNotification(Notification note)
		{
			// use unit_id as the key.
			int unitId = GetAttributeCount(Notification.ATT_KEY_UNIT_ID, note);
			if (!_troopCombNote.ContainsKey(unitId))
			{
				// add the note, and set up the initial attribute data, once
				_troopCombNote.Add(unitId, new Notification("combined_military_spawn", null, new Dictionary<string, string>(), null));
				SetAttributeCount(Notification.ATT_KEY_UNIT_ID, _troopCombNote[unitId], unitId);
			}

			// if for some reason the uuid list is already there bail.
			if (_troopCombNote[unitId].UuidList != null && _troopCombNote[unitId].UuidList.Contains(note.Uuid))
			{
				return;
			}

			// increment the spawned count
			SetAttributeCount(Notification.ATT_KEY_SPAWNED, 
				_troopCombNote[unitId], 
				GetAttributeCount(Notification.ATT_KEY_SPAWNED, _troopCombNote[unitId]) + GetAttributeCount(Notification.ATT_KEY_SPAWNED, note));

			// the combined message will be the latest message, add the uuid
			if (_troopCombNote[unitId].TimestampServer == null || note > _troopCombNote[unitId])
			{
				_troopCombNote[unitId].Message = note.Message;
				_troopCombNote[unitId].TimestampServer = note.TimestampServer;
			}
			// Example: spawn notes of 5 and 3 for unit 12 leave one entry with spawned "8" and
			// both uuids.
			_troopCombNote[unitId].UuidList.Add(note.Uuid);
		}
		
		// convert the attr for the key on the note to an int - defaults to 0
		private int GetAttributeCount(string key, Notification note)
		{
			int countOfKey = 0;
			
			// we shouldn't ever get anything but an int.
			if (note.Attributes.ContainsKey(key))
			{
				string countStr = note.Attributes[key];
				// TryParse leaves 0 on failure, so a bad value counts as zero.
				if (!int.TryParse(countStr, out countOfKey))
				{
					Logger.LogModel(LogLevel.WARN, string.Format("Failed to convert {0} notification attr {1} string to an int {2}", note.Id, key, countStr));
				}
			}

			return countOfKey;			
		}

		// set the count of the item from the key to the attribute placing it if it didn't exist.
		private void SetAttributeCount(string key, Notification note, int count)
		{
			// make sure we are working with it on the notification, if it exists already
			// a little slower (just noticablly) but we have a requirement for any note
			// to have only a single key/val for unit id, and spawned

			if (!note.Attributes.ContainsKey(key))
			{
				note.Attributes.Add(key, string.Empty);
			}

			note.Attributes[key] = count.ToString();
		}
	}
}
