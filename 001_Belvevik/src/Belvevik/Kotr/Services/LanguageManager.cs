/*
 * Handles language state: it keeps a CDN base URL, reapplies or switches the Localization
 * language, and downloads language files. ActivateLanguage runs a coroutine that first fetches a
 * version number, then requests the language text with that version and loads it into
 * Localization.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Services
{
	public class LanguageManager
	{
		public enum Languages { English, Delish, German };
		
		private byte[] languageData;
		private string cndUrl;
		private string versionUrl;
		private int version;
		
		public LanguageManager()
		{ }
		
		/// <summary>
		/// Only the first call with a non-empty URL is kept; an empty or null URL leaves the
		/// manager unstarted so a later call can still set it.
		/// </summary>
		public void Start(string cdnUrl)
		{
			if (!string.IsNullOrEmpty(cndUrl))
			{
				Logger.LogUi(LogLevel.INFO, "Language Mananger already running, ignoring.");
				return;
			}
			cndUrl = cdnUrl;
			versionUrl = string.Format("{0}{1}", cndUrl, "/L10N/VERSION");
		}
		
		string Url(Languages l)
		{
			// With the CDN base "{cdn}", German gives "{cdn}/L10N/German.txt".
			return string.Format("{0}/L10N/{1}.txt", cndUrl, l.ToString());
		}
		
		public void LevelWasLoaded(int level)
		{
			// Reapplies the current language after each level load without reloading the scene.
			if(Localization.instance != null)
				SetLanguage(Localization.instance.GetCurrentLanguage(), false);
		}
		
		public void SetLanguage(string language, bool reloadScene, bool userPicked = false)
		{
			if (Localization.instance != null)
			{
				if (userPicked)
				{
					// Recording the picked language is what makes LanguageWasPicked return true.
					Localization.instance.userPickedLanguage = language;
				}
				Localization.instance.SetCurrentLanguage(language, reloadScene);
			}
		}

		public bool LanguageWasPicked()
		{
			if (Localization.instance != null)
			{
				return !string.IsNullOrEmpty(Localization.instance.userPickedLanguage);
			}

			return false;
		}
		
		IEnumerator UpdateLanguageVersion()
		{
			using (WWW req = new WWW(versionUrl))
			{
				yield return req;
				// Keeps the previous version if the response isn't an integer. The parsed version is
				// what the language request below uses.
				int parsed;
				if (string.IsNullOrEmpty(req.error) && int.TryParse(req.text, out parsed))
					version = parsed;
			}
		}
		
		public void ActivateLanguage(Languages l)
		{
			ClientSingleton.Instance.StartCoroutine(_activateLanguage(l));
		}
		
		IEnumerator _activateLanguage(Languages l)
		{
			IEnumerator com = UpdateLanguageVersion();
			// Steps the version request inside this coroutine, yielding each of its values, so the
			// version is set before the language request is made.
			while (com.MoveNext())
				yield return com.Current;
			
			WebAssetHolder.Instance.RequestWebAsset(Url(l), version, typeof(string), delegate(bool success, WebAssetHolder.WebItem item)
			{
				if (success)
				{
					// The downloaded text is converted to UTF-8 bytes for Localization.Load, and
					// PlayerPrefs are saved right after it.
					Localization.instance.Load(l.ToString(), Encoding.UTF8.GetBytes((string)item.Item));
					PlayerPrefs.Save();
				}
			}, null);
		}
	}
}
