/*
 * Sends client telemetry to an accounts service and gathers per-request timing samples. The send
 * methods build a JSON or form-encoded body and hand it to PostEvent, a coroutine run on the
 * MonoBehaviour given to the constructor; the response is not examined. The constructor subscribes
 * to the static Metrics.OnAddRequestEvent, so each TriggerOnAddRequestEvent call adds a sample to
 * a FixedSizeList created with size 100, which SendRequestMetrics scans. First-time-experience
 * state lives in _FTEStatus and is persisted through the PlayerPrefs key "fte_metrics_sent" once
 * the flow ends.
 */
using UnityEngine;
using System.Collections;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using System.Collections.Generic;
using System.Text;
using System;
using Belvevik.Kotr.Events;
using Belvevik.RoboPuppy;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.View.Mediators;

namespace Belvevik.Kotr.Services
{
	public class MetricsManager
	{
        /// <summary>
        /// SetFTEStatus rewrites CompletedFlow and ReturningUser to Terminated, so _FTEStatus only
        /// ever holds Unkown, NewAccount or Terminated.
        /// </summary>
        public enum FTEState
        {
            Unkown,
            ReturningUser,
            NewAccount,
            CompletedFlow,
            Terminated,
        }

        /// <summary>
        /// Host for the PostEvent coroutines; it must stay active for the posts to finish.
        /// </summary>
        UnityEngine.MonoBehaviour _coroutineStarter;

        /// <summary>
        /// Base URL; "/v1/events" and "/v1/accounts/{masterID}/hardware" are appended to it.
        /// </summary>
        string _accountsURL;
        FTEState _FTEStatus = FTEState.Unkown;
        
        FixedSizeList<RequestMeasurementData>   _requestData =  new FixedSizeList<RequestMeasurementData>(100);

        /// <summary>
        /// One sample received from a request event: the path plus time and size values exactly as
        /// the event supplied them.
        /// </summary>
        private class RequestMeasurementData
        {
            public RequestMeasurementData(string path, ulong time, ulong datasize)
            {
                Path = path;
                Time = time;
                Datasize = datasize;
            }
            public string Path { get; protected set; }

            public ulong Time { get; protected set; }

            public ulong Datasize { get; protected set; }
        }
        
        /// <summary>
        /// The static event keeps a reference to this instance's handler from this point on.
        /// </summary>
        public MetricsManager(UnityEngine.MonoBehaviour coroutineStarter, string accountsURL)
        {
            _coroutineStarter     = coroutineStarter;
            _accountsURL          = accountsURL;
            Events.Metrics.OnAddRequestEvent += HandleOnAddRequestEvent;
        }
        ~MetricsManager()
        {
            Events.Metrics.OnAddRequestEvent -= HandleOnAddRequestEvent;
        }

        // public methods
        public void SendCounterMetricsEvent(string eventType)
        {
        }
        
        public void SendMetricsEvent(string eventType, params object[] args)
        {
            // Milliseconds since startup, rounded to an int; 12.3456 s becomes 12346.
            var timeStamp = UnityEngine.Mathf.RoundToInt(Time.realtimeSinceStartup * 1000);

            //first send the master event
            JsonNode node = new JsonNode();

            // The body is
            // {"instance_id":1,"data":[{"name":eventType,"key":"time","value":"12346"}]}, with the
            // timestamp sent as a string.
            JsonNode dataNode = new JsonNode(JsonNode.Type.ARRAY);
            JsonNode eventNode = new JsonNode();
            eventNode.AddField("name", eventType);
            eventNode.AddField("key", "time");
            eventNode.AddField("value", timeStamp.ToString());
            dataNode.Add(eventNode);

            node.AddField("instance_id", 1);
            node.AddField("data", dataNode);

            string jsonString = node.ToString();

            // The JSON string is encoded as UTF-8 bytes to match the charset declared in the
            // header.
            UTF8Encoding encoding = new UTF8Encoding();
            Hashtable ht = new Hashtable();
            ht.Add("Content-Type", "application/json; charset=utf-8");

            _coroutineStarter.StartCoroutine(PostEvent(_accountsURL + "/v1/events", encoding.GetBytes(jsonString), ht));
        }
        /// <summary>
        /// Reports device, OS, CPU, memory and GPU capabilities from SystemInfo, mostly converted
        /// to strings, and posts them under the given account id.
        /// </summary>
        public void SendHardwareStats(string masterID, string masterSessionID)
        {
            JsonNode node = new JsonNode();
            node.AddField("deviceModel", UnityEngine.SystemInfo.deviceModel);
            node.AddField("deviceName", Utilities.RemoveSpecialCharacters(UnityEngine.SystemInfo.deviceName));
            node.AddField("deviceType", UnityEngine.SystemInfo.deviceType.ToString());
            node.AddField("OS", UnityEngine.SystemInfo.operatingSystem);
            node.AddField("unityUID", UnityEngine.SystemInfo.deviceUniqueIdentifier);
            node.AddField("procType", UnityEngine.SystemInfo.processorType);
            node.AddField("procCount", UnityEngine.SystemInfo.processorCount.ToString());
            node.AddField("sysMemSize", UnityEngine.SystemInfo.systemMemorySize.ToString());
            node.AddField("gfxMemSize", UnityEngine.SystemInfo.graphicsMemorySize.ToString());
            node.AddField("gfxFillrate", UnityEngine.SystemInfo.graphicsPixelFillrate.ToString());
            node.AddField("gfxMaxTexSize", UnityEngine.SystemInfo.maxTextureSize.ToString());
            node.AddField("gfxNpotSupp", UnityEngine.SystemInfo.npotSupport.ToString());
            node.AddField("gfxShaderLvl", UnityEngine.SystemInfo.graphicsShaderLevel.ToString());
            node.AddField("gfxVendorName", UnityEngine.SystemInfo.graphicsDeviceVendor);
            node.AddField("gfxVendorID", UnityEngine.SystemInfo.graphicsDeviceVendorID.ToString());
            node.AddField("gfxDeviceID", UnityEngine.SystemInfo.graphicsDeviceID.ToString());
            node.AddField("gfxDeviceName", UnityEngine.SystemInfo.graphicsDeviceName);
            node.AddField("gfxDeviceVersion", UnityEngine.SystemInfo.graphicsDeviceVersion);
            node.AddField("gfxSuppRTT", UnityEngine.SystemInfo.supportsRenderTextures.ToString());
            node.AddField("gfxSuppImgFX", UnityEngine.SystemInfo.supportsImageEffects.ToString());
            node.AddField("gfxSuppStencil", UnityEngine.SystemInfo.supportsStencil.ToString());
            node.AddField("suppLocServ", UnityEngine.SystemInfo.supportsLocationService.ToString());
            node.AddField("locale", Application.systemLanguage.ToString());
            
            // userLanguage is only included when a Localization instance exists; every other field
            // is always sent.
            if (Localization.instance != null)
                node.AddField("userLanguage", Localization.instance.GetCurrentLanguage());
            

            // Form-encoded body with two fields: session_id and content, the latter being the
            // printed JSON.
            string jsonString = "session_id=" + masterSessionID + "&content=" + node.print();
            
            // EscapeUriString percent-encodes characters such as spaces and quotes but leaves
            // reserved characters such as & and = unchanged, so the two form fields stay
            // separated.
            jsonString = Uri.EscapeUriString(jsonString);

            Hashtable ht = new Hashtable();
            ht.Add("Content-Type", "application/x-www-form-urlencoded");

            UTF8Encoding encoding = new UTF8Encoding();
            _coroutineStarter.StartCoroutine(PostEvent(_accountsURL + "/v1/accounts/" + masterID + "/hardware", encoding.GetBytes(jsonString), ht));            
        }
        /// <summary>
        /// Builds the event name "funnel.{name}.{step}.{deviceType}.{OS}.{deviceId}";
        /// SendFunnelEvent("login", "start") on a phone gives "funnel.login.start.Handheld..."
        /// followed by the OS string and device id. It is escaped and sent as the event name.
        /// </summary>
        public void SendFunnelEvent(string funnelName, string funnelStep)
        {
            string funnelEvent = string.Format("funnel.{0}.{1}.{2}.{3}.{4}",
                funnelName,
                funnelStep,
                UnityEngine.SystemInfo.deviceType.ToString(),
                UnityEngine.SystemInfo.operatingSystem,
                UnityEngine.SystemInfo.deviceUniqueIdentifier);
            funnelEvent = Uri.EscapeUriString(funnelEvent);
            SendMetricsEvent(funnelEvent);
        }
        /// <summary>
        /// NewAccount is always a first-time experience. Unkown counts as one only while
        /// "fte_metrics_sent" has never been written, which GetInt reports as the -1 default.
        /// Terminated gives false.
        /// </summary>
        public bool IsFTE()
        {
            if (_FTEStatus == FTEState.NewAccount)
            {
                return true;
            }
            else if (_FTEStatus == FTEState.Unkown)
            {
                if (PlayerPrefs.GetInt("fte_metrics_sent", -1) == -1)
                {
                    return true;
                }
            }
            return false;
        }
        public void SetFTEStatus(FTEState status)
        {
            // Persisting the key means a later session, which starts in Unkown, sees IsFTE return
            // false.
            if (status == FTEState.CompletedFlow || status == FTEState.ReturningUser)
            {
                PlayerPrefs.SetInt("fte_metrics_sent", 1);
                status = FTEState.Terminated;
            }
            _FTEStatus = status;
        }        

        //private methods
        IEnumerator PostEvent( string url, byte[] data, Hashtable headers)
        {
            // Yields until the request completes, then disposes it; errors and response text are
            // ignored.
            using (WWW www = new WWW(url, data, headers))
            {
                yield return www;
            }
        }
        /// <summary>
        /// Runs synchronously inside Metrics.TriggerOnAddRequestEvent.
        /// </summary>
        void HandleOnAddRequestEvent(string path, ulong time, ulong datasize)
        {
            // capture the data
            RequestMeasurementData requestData = new RequestMeasurementData(path, time, datasize);
            _requestData.Add(requestData);
        }
        /// <summary>
        /// Computes totals and the fastest, slowest, smallest and largest paths in one pass over
        /// the stored samples. For samples (a, time 50, size 200) and (b, time 20, size 900):
        /// fastest b, slowest a, smallest a, largest b, time total 70, size total 1100.
        /// </summary>
        public void SendRequestMetrics()
        {
            int dataSize = _requestData.Count;
            string path_fastest;
            string path_slowest;
            string path_smallest;
            string path_largest;

            path_fastest = string.Empty;
            path_slowest = string.Empty;
            path_smallest = string.Empty;
            path_largest = string.Empty;

            // Sentinels chosen so the first sample always replaces them; with no samples the paths
            // stay empty and these stay at ulong.MaxValue and 0.
            ulong time_fast = ulong.MaxValue;
            ulong time_slow = 0;
            ulong data_small = ulong.MaxValue;
            ulong data_large = 0;
            ulong time_total = 0;
            ulong data_total = 0;

            for(int i=0; i<dataSize; i++)
            {
                ulong time = _requestData[i].Time;
                ulong data = _requestData[i].Datasize;

                time_total += time;
                data_total += data;
                // The strict comparisons keep the earliest path when values tie.
                if(time < time_fast) { time_fast = time; path_fastest = _requestData[i].Path; }
                if(time > time_slow) { time_slow = time; path_slowest = _requestData[i].Path; }
                if(data < data_small) { data_small = data; path_smallest = _requestData[i].Path; }
                if(data > data_large) { data_large = data; path_largest = _requestData[i].Path; }
            }
        }
    }
}

namespace Belvevik.Kotr.Events
{
    /// <summary>
    /// Static event hub shared by the whole process, with no instance state.
    /// </summary>
    class Metrics
    {
        public delegate void MetricsAddRequestEvent(string path, ulong time, ulong datasize);
        private static MetricsAddRequestEvent _onAddRequestEvent;

        public static event MetricsAddRequestEvent OnAddRequestEvent
        {
            add { _onAddRequestEvent += value; }
            remove { _onAddRequestEvent -= value; }
        }
        /// <summary>
        /// Calls every subscriber synchronously on the caller's thread; does nothing when there are
        /// none.
        /// </summary>
        public static void TriggerOnAddRequestEvent(string path, ulong time, ulong datasize)
        {
            if (_onAddRequestEvent != null)
            {
                _onAddRequestEvent(path, time, datasize);
            }
        }
    }
}
