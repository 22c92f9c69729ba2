/*
 * Opens debug and performance console panels and checks a release-notes text file for a new
 * version. Each Show method instantiates a prefab loaded through the client's AssetBundleManager
 * and calls Appear on its component. CheckForNewReleaseNotes starts GetReleaseNotesCoroutine when
 * ReleaseNotesURL is set. That coroutine compares the first line of the downloaded text with the
 * PlayerPrefs value "lastReleaseNotesSeen", calls ShowReleaseNotesWindow when they differ, and
 * then stores the new first line.
 */
using UnityEngine;
using System.Collections;

using Belvevik.Shared.Utility;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Services
{
	public class PopupPanelsManager
	{
        public string ReleaseNotesURL { get; set; }

        public PopupPanelsManager()
        {
        }

        NGUIDebugPanel CreateDebugConsole()
        {
            // The loaded asset is cast to GameObject, and the component is looked up on the new
            // instance.
            return ((GameObject)MonoBehaviour.Instantiate( ClientSingleton.Instance.AssetBundleManager.ResourcesLoad("DebugConsolePanel"))).GetComponent<NGUIDebugPanel>();
        }
        
        PerformanceConsole CreatePerformanceConsole()
        {
            return ((GameObject)MonoBehaviour.Instantiate(ClientSingleton.Instance.AssetBundleManager.ResourcesLoad("PerformanceConsole"))).GetComponent<PerformanceConsole>();
        }
        
        public void ShowDebugConsole()
        {
            // Each call instantiates a new panel; nothing here looks for an existing one to reuse.
            NGUIDebugPanel debugPanel = CreateDebugConsole();

            debugPanel.gameObject.name = "DigitDebugConsole";

            debugPanel.Appear();
        }

        public void ShowPerformanceConsole()
        {
            PerformanceConsole performancePanel = CreatePerformanceConsole();

            performancePanel.Appear();
        }

        public void ShowReleaseNotesWindow(string releaseNotesText)
        {
        }

        public void CheckForNewReleaseNotes()
        {
            // A null or empty URL skips the check entirely.
            if(null != ReleaseNotesURL && ReleaseNotesURL.Length > 0)
            {
                ClientSingleton.Instance.StartCoroutine(GetReleaseNotesCoroutine(ReleaseNotesURL));
            }
        }

        IEnumerator GetReleaseNotesCoroutine(string url)
        {
            WWW www = new WWW(url);
            // The finally block disposes the request on the early yield break as well as on normal
            // completion.
            try
            {
                // Polls the request every 0.1 s rather than yielding the WWW object itself.
                while (!www.isDone)
                {
                    yield return new WaitForSeconds(0.1f);
                }

                if(!string.IsNullOrEmpty(www.error))
                {
                    // An error is logged and whatever text came back is not processed.
                    Logger.LogUi(LogLevel.ERROR, "Error returned from server in GetReleaseNotesCoroutine :" + www.error + " " + www.url);
                    yield break;
                }

                string releaseNotes = www.text;
                string[] lines = releaseNotes.Split(new string[]{"\r\n", "\n"}, System.StringSplitOptions.None);
                // The trimmed first line serves as the version marker; the text "1.4\r\nFixed
                // crash" gives "1.4".
                string latestVersion = lines[0].Trim();

                // Check player prefs last version
                if ((PlayerPrefs.HasKey("lastReleaseNotesSeen")) && (latestVersion != PlayerPrefs.GetString("lastReleaseNotesSeen")))
                {
                    ShowReleaseNotesWindow(releaseNotes);
                }
            
                // update last version in PlayerPrefs
                PlayerPrefs.SetString("lastReleaseNotesSeen", latestVersion);
                // Writes the stored version to disk immediately.
                PlayerPrefs.Save();
            }
            finally
            {
                www.Dispose();
            }
        }
    }
}
