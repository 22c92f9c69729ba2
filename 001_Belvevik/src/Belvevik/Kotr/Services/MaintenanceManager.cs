/*
 * Polls a product-info JSON document on the CDN and turns its status field into maintenance
 * notifications for the rest of the client. Start builds the URL once and runs the UpdateVersion
 * coroutine on the client singleton. Each pass downloads the document, passes the text to
 * CheckMaintenance, waits 20 seconds and then starts a fresh coroutine for the next pass.
 * CheckMaintenance keeps one flag, so MAINTENANCE_MODE is dispatched only when status enters 0 and
 * MAINTENANCE_MODE_EXIT only when it leaves 0. ProductInfo copies the "product" object's fields
 * into typed properties.
 */
using UnityEngine;
using System.Collections;


using Belvevik.Shared.Utility;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Utility;
using Belvevik.Lumberjack;
using System.Collections.Generic;
using Belvevik.Shared.UI;
using Belvevik.RoboPuppy;


namespace Belvevik.Kotr.Services
{
	public class MaintenanceManager
	{
        /// <summary>
        /// Holds whether the last parsed status was 0, so each notification fires once per
        /// transition rather than on every poll.
        /// </summary>
        bool _inMaintenance;
        /// <summary>
        /// Path relative to the CDN base that Start joins with a slash; a base of "cdn" gives
        /// "cdn/v1/products/1".
        /// </summary>
        string _infoUrl = "v1/products/1";
        
        // properties
        public string InfoUrl { get; set; }

        public void Start(string cdnUrl)
        {
            // A non-empty InfoUrl also marks the poller as started, so a second Start cannot
            // launch a second loop. If InfoUrl was set from outside beforehand, Start returns here
            // as well.
            if (!string.IsNullOrEmpty(InfoUrl))
            {
                Logger.LogUi(LogLevel.DEBUG, "Maintenance Mananger already running, ignoring.");
                return;
            }

            InfoUrl = cdnUrl + "/" + _infoUrl;
            
            Logger.LogUi(LogLevel.DEBUG, "using InfoUrl: " + InfoUrl);

            ClientSingleton.Instance.StartCoroutine(UpdateVersion());
        }

        IEnumerator UpdateVersion()
        {
            // Waits in one-second steps until InfoUrl is set. When the coroutine is launched from
            // Start, InfoUrl is already set and this loop does not wait.
            while (string.IsNullOrEmpty(InfoUrl))
            {
                yield return new WaitForSeconds(1);
            }

            using (WWW www = new WWW(InfoUrl))
            {
                yield return www;

                if (string.IsNullOrEmpty(www.error))
                {
                    CheckMaintenance(www.text);
                }
                else
                {
                    Logger.LogUi(LogLevel.ERROR, "MaintenanceManager::UpdateVersion Error:" + www.error);
                    // A failed request is retried after the usual poll interval.
                }
            }

            // Applied after both success and failure. The following call starts a new coroutine
            // instance, so each poll is a separate coroutine rather than a loop inside this one.
            yield return new WaitForSeconds(20);

            //and we do it all over again
            ClientSingleton.Instance.StartCoroutine(UpdateVersion());
        }

        public void CheckMaintenance(string info)
        {
            // The response must be an object with a "product" member; its fields are read by
            // ProductInfo.FromJson.
            JsonNode json = new JsonNode(info);
            ProductInfo productInfo = ProductInfo.FromJson(json["product"]);

            // Status 0 means maintenance; any other value counts as normal operation.
            if (productInfo.Status == 0)
            {
                if(!_inMaintenance) 
                {
                    _inMaintenance = true;
                    
                    Logger.LogUi(LogLevel.ERROR, "Server in Maintenance");
                    KotrContext.Instance.Dispatch(
                        new NotificationEvent("MAINTENANCE_MODE", new Notification("MAINTENANCE_MODE", productInfo.Message, new Dictionary<string, string>(), null))
                    );                    
                }
            }
            else
            {
                // An exit notice is only sent if entry had been signalled; the flag is then
                // cleared either way.
                if (_inMaintenance)
                {
                    KotrContext.Instance.Dispatch(
                        new NotificationEvent("MAINTENANCE_MODE_EXIT", new Notification("MAINTENANCE_MODE_EXIT", string.Empty, new Dictionary<string, string>(), null))
                    );                    
                }
                _inMaintenance = false;
            }
        }
    }

    /// <summary>
    /// Read-only snapshot of one product record; the protected setters leave filling it to FromJson
    /// or a subclass.
    /// </summary>
    public class ProductInfo
    {
        public string Code { get; protected set; }

        public int DefaultInstanceId { get; protected set; }

        public string Name { get; protected set; }

        public int ProductId { get; protected set; }

        public int Status { get; protected set; }

        public string Message { get; protected set; }

        public static ProductInfo FromJson(JsonNode json)
        {
            return new ProductInfo
            {
                Code = json["code"].str,
                DefaultInstanceId = json["default_instance_id"].i,
                Name = json["name"].str,
                ProductId = json["product_id"].i,
                Status = json["status"].i,
                Message = json["message"].str
            };
        }
    }
}
