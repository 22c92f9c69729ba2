/*
 * Models a server notification with an id, message, string attributes keyed by the ATT_KEY
 * constants, a server timestamp and a list of uuids. Identity rests on the first uuid: Equals and
 * GetHashCode both use Uuid, so two notifications that share it match even when their messages
 * differ. The < and > operators compare timestamp ticks, and NotificationComparer uses them to
 * order newest first.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Utility;
using Newtonsoft.Json;

namespace Belvevik.Kotr.Model
{
    public class Notification
    {
        /// <summary>
        /// These are keys for looking up values in Attributes, and the stored strings are what the
        /// dictionary holds, so ATT_KEY_TIMBER reads the "wood" entry.
        /// </summary>
        public static readonly string ATT_KEY_NAME = "name";
        public static readonly string ATT_KEY_EQUIP_ID = "equipment_id";
        public static readonly string ATT_KEY_REWARD_ID = "reward_id";
        public static readonly string ATT_KEY_LEVEL = "level";
        public static readonly string ATT_KEY_COMMANDER_ID = "commander_id";
        public static readonly string ATT_KEY_SPAWNED = "spawned";
        public static readonly string ATT_KEY_UNIT_ID = "unit_id";
        public static readonly string ATT_KEY_BATTLE_ID = "battle_id";
        public static readonly string ATT_KEY_FOOD = "food";
        public static readonly string ATT_KEY_TIMBER = "wood";
        public static readonly string ATT_KEY_STONE = "stone";
        public static readonly string ATT_KEY_SILVER = "silver";
        public static readonly string ATT_KEY_WORKERS = "workers";
        public static readonly string ATT_KEY_ORE = "ore";
        public static readonly string ATT_KEY_UPGRADE_ID = "upgrade_id";
        public static readonly string ATT_KEY_DISTRICT_ID = "district_id";
        public static readonly string ATT_KEY_X = "x";
        public static readonly string ATT_KEY_Y = "y";
        public static readonly string ATT_KEY_ATTACKER_ID = "attacker_id";
        public static readonly string ATT_KEY_SHIELD_LEVEL = "shield_level";

        public string Id { get; set; }

        public string Message { get; set; }

        public Dictionary<string, string> Attributes { get; set; }

        [JsonConverter(typeof(CustomDateTimeConverter))]
        public CustomDateTime TimestampServer { get; set; }

        //a list of uuids that point to this notification, because this notification may be shared between many players
        public List<string> UuidList { get; protected set; }

        /// <summary>
        /// Returns the first entry of UuidList, which the uuid constructor fills with its single
        /// argument.
        /// </summary>
        public string Uuid
        {
            get
            {
                return UuidList[0];
            }
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="copy"></param>
        public Notification(Notification copy)
        {
            this.Id = copy.Id;
            this.Message = copy.Message;
            // Attributes and UuidList get new collections so edits to the copy do not change the
            // source; the timestamp is assigned as is.
            this.Attributes = new Dictionary<string, string>(copy.Attributes);
            this.TimestampServer = copy.TimestampServer;
            this.UuidList = new List<string>(copy.UuidList);
        }

        public Notification(string id, string msg, Dictionary<string, string> attributes, CustomDateTime timestampServer, string uuid) : this(id, msg, attributes, timestampServer)
        {
            this.UuidList = new List<string>(1);
            this.UuidList.Add(uuid);
        }

        public Notification(string id, string msg, Dictionary<string, string> attributes, CustomDateTime timestampServer)
        {
            this.Id = id;
            this.Message = msg;
            this.Attributes = attributes;
            this.TimestampServer = timestampServer;
            // This constructor starts with an empty uuid list; the five-argument overload runs it
            // first and then replaces the list with one holding its uuid.
            this.UuidList = new List<string>();
        }
        public bool ContainsAttributes(params string[] attList)
        {
            // An empty key list counts as no match. Otherwise every key must be present, and the
            // first missing one returns false, so ("x", "y") is true only when both keys exist.
            if(attList.Length == 0)
                return false;
            for(int i = 0; i < attList.Length; i++)
            {
                if(!this.Attributes.ContainsKey(attList[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public override bool Equals(object obj)
        {
            // The exact runtime type must match, so an object of a derived type is never equal.
            if (obj == null || GetType () != obj.GetType ()) {
                return false;
            }

            return (obj as Notification).Uuid.Equals(this.Uuid);
        }

        public override int GetHashCode()
        {
            return Uuid.GetHashCode();
        }

        public static bool operator < (Notification lhs, Notification rhs)
        {
            return lhs.TimestampServer.Ticks < rhs.TimestampServer.Ticks;
        }
        
        public static bool operator > (Notification lhs, Notification rhs)
        {
            return lhs.TimestampServer.Ticks > rhs.TimestampServer.Ticks;
        }
    }

    public class NotificationComparer : IComparer<Notification>
    {
        public int Compare(Notification lhs, Notification rhs)
        {
            // A later timestamp sorts first, so List.Sort with this comparer orders notifications
            // from newest to oldest; equal ticks give 0 and leave those items in no defined order.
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
