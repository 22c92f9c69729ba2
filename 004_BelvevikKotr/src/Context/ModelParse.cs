/*
 * Turns sections of a parsed JSON response into the game model held by the KotrContext singleton
 * and announces each change. Most methods check for one named field, build a model object from
 * that sub-node, store it on KotrContext.Instance.Model and then dispatch a
 * GenericModelUpdateEvent for that type. Notification parsing is shared by two entry points that
 * pass non-empty lists to different model handlers, while battle lists and results also raise
 * battle response events.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Utility;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context
{
    public class ModelParse
    {
        public static void ParseKingdomModel(JsonNode json)
        {
            if (json.HasField("kingdom"))
            {
                KotrContext.Instance.Model.Kingdom = Model.Kingdom.FromJson(json["kingdom"]);
                // The event is dispatched after the assignment, so handlers that read
                // Model.Kingdom already see the new value.
                KotrContext.Instance.Dispatch(new GenericModelUpdateEvent<Model.Kingdom>());
            }
        }

        public static void ParseDistrictsModel(JsonNode json)
        {
            if (json.HasField("districts"))
            {
                KotrContext.Instance.Model.Districts = Model.Districts.FromJson(json["districts"]);
                KotrContext.Instance.Dispatch(new GenericModelUpdateEvent<Model.Districts>());
            }
        }

        /// <summary>
        /// Returns an empty list when the field is absent, and callers then skip their model
        /// handlers. Each array element is read for id, message, timestamp, attributes and uuid,
        /// and the uuid is passed to Notification as the rewards identifier.
        /// </summary>
        private static List<Notification> ParseNotifications(JsonNode json)
        {
            List<Notification> notifications = new List<Notification>();

            if (json.HasField("notifications"))
            {
                int len = json["notifications"].list.Count;

                // Sizing the list to the array length up front means it does not need to grow
                // while elements are added.
                notifications.Capacity = len;
                for (int i = 0; i < len; ++i)
                {
                    string id        = json["notifications"][i]["id"].str;
                    string message   = json["notifications"][i]["message"].str;
                    // The timestamp string is converted by the context's DateTimeFactory rather
                    // than parsed here.
                    var timestamp    = KotrContext.Instance.DateTimeFactory.Parse(json["notifications"][i]["timestamp"].str);
                    var attributes   = new Dictionary<string, string>();
                    // Each key of the attributes object becomes a dictionary entry holding that
                    // key's string value.
                    foreach (string attributeKey in json["notifications"][i]["attributes"].keys)
                    {
                        attributes.Add(attributeKey, json["notifications"][i]["attributes"][attributeKey].str);
                    }

                    string rewardsUuid = json["notifications"][i]["uuid"].str;

                    notifications.Add(new Notification(id, message, attributes, timestamp, rewardsUuid));
                }
            }

            return notifications;
        }


        public static void ParseBattleCompleteNotifications(JsonNode json)
        {
            var notifications = ParseNotifications(json);

            if (notifications != null && notifications.Count > 0)
            {
                KotrContext.Instance.Model.HandleBattleCompleteNotifications(notifications);
            }

        }

        public static void ParseNotificationModel(JsonNode json)
        {

            var notifications = ParseNotifications(json);

            if (notifications != null && notifications.Count > 0)
            {
                KotrContext.Instance.Model.HandleNotifications(notifications);
            }
        }

        /// <summary>
        /// This uses HasFieldValue rather than HasField, and it passes the whole json rather than
        /// the pending_battles sub-node to PendingBattles.FromJson. The model is updated before
        /// either event is dispatched, so listeners to both events see the new list.
        /// </summary>
        public static void ParsePendingBattlesModel(JsonNode json)
        {
            if (json.HasFieldValue("pending_battles"))
            {
                PendingBattles pendingBattles = PendingBattles.FromJson(json);
                KotrContext.Instance.Model.UpdatePendingBattles(pendingBattles);
                KotrContext.Instance.Dispatch(new Context.Events.Battle.GetPendingBattlesResponseEvent(pendingBattles));
                KotrContext.Instance.Dispatch(new GenericModelUpdateEvent<PendingBattles>());
            }
        }

        /// <summary>
        /// Results are not stored on the model. They are only carried in a
        /// GetBattleResultsResponseEvent wrapped inside a GetAdditionalDataEvent.
        /// </summary>
        public static void ParseBattleResultsModel(JsonNode json)
        {
            if (json.HasFieldValue("battle_results"))
            {
                BattleResults results = BattleResults.FromJson(json);
                KotrContext.Instance.Dispatch(new Context.Events.Battle.GetAdditionalDataEvent(new Context.Events.Battle.GetBattleResultsResponseEvent(results)));
            }
        }


        public static void ParseResourcesModel(JsonNode json)
        {
            if (json.HasField("resources"))
            {
                KotrContext.Instance.Model.Resources = Resources.FromJson(json["resources"]);
                KotrContext.Instance.Dispatch(new GenericModelUpdateEvent<Resources>());
            }
        }

        public static void ParseMilitaryModel(JsonNode json)
        {
            if (json.HasField("military"))
            {
                KotrContext.Instance.Model.Military = Model.Military.FromJson(json["military"]);
                KotrContext.Instance.Dispatch(new GenericModelUpdateEvent<Model.Military>());
            }
        }

        /// <summary>
        /// The Targets model is read from the "pve_targets" field.
        /// </summary>
        public static void ParseTargetsModel(JsonNode json)
        {
            if (json.HasField("pve_targets"))
            {
                KotrContext.Instance.Model.Targets = Model.Pve.Targets.FromJson(json["pve_targets"]);
                KotrContext.Instance.Dispatch(new GenericModelUpdateEvent<Model.Pve.Targets>());
            }
        }

        /// <summary>
        /// PendingTasks is filled from the "pending_tasks" field as a TaskQueue.
        /// </summary>
        public static void ParseTaskQueueModel(JsonNode json)
        {
            if (json.HasField("pending_tasks"))
            {
                KotrContext.Instance.Model.PendingTasks = TaskQueue.FromJson(json["pending_tasks"]);
                KotrContext.Instance.Dispatch(new GenericModelUpdateEvent<TaskQueue>());
            }
        }
    }
}
