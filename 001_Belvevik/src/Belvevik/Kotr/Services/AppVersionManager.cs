/*
 * Builds a per-platform version URL from a CDN base and the client version, then polls it in a
 * coroutine run on the client singleton. Each poll stores the trimmed server text in Version and,
 * on success, calls CheckVersion, which sets maintenance and dispatches an outdated-client
 * notification on a mismatch. Later Start calls are ignored once VersionUrl is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Context;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.Services
{
	public class AppVersionManager {
		/// <summary>
		/// Format slots are the platform tag, then the client version; on Android with client
		/// version 1.4 this gives ANDROID_BUILD_VERSION_NUMBER?version=1.4.
		/// </summary>
		private string _platformUrl = "{0}_BUILD_VERSION_NUMBER?version={1}";

		public string Version { get; protected set; }
		public string VersionUrl { get; set; }

		public void Start(string cdnUrl){
			if(!string.IsNullOrEmpty(VersionUrl)){
				Logger.LogUi(LogLevel.DEBUG, "Version Mananger already running, ignoring.");
				return;
			}
			VersionUrl = cdnUrl + "/" + GetPlatformUrl();
			ClientSingleton.Instance.StartCoroutine(UpdateVersion());
		}

		private string GetPlatformUrl(){
			switch (Application.platform){
				case RuntimePlatform.Android:
					return string.Format(_platformUrl,"ANDROID", KotrContext.Instance.ClientVersion);
				case RuntimePlatform.IPhonePlayer:
					return string.Format(_platformUrl,"IOS", KotrContext.Instance.ClientVersion);
				default:
					return string.Format(_platformUrl,"WEB", KotrContext.Instance.ClientVersion);
			}
		}
		
		/// <summary>
		/// A failed download keeps the old Version and skips the check; either way the routine
		/// waits 300 seconds and starts a fresh copy of itself, so polling never stops.
		/// </summary>
		IEnumerator UpdateVersion() {
			while(string.IsNullOrEmpty(VersionUrl)){
				yield return new WaitForSeconds(1);
			}
			bool fetched;
			using(WWW www = new WWW(VersionUrl)){
				yield return www;
				fetched = string.IsNullOrEmpty(www.error);
				if(fetched) {
					Version = www.text.Trim();
				}
			}
			if(fetched) {
				CheckVersion();
			}
			yield return new WaitForSeconds(300);
			ClientSingleton.Instance.StartCoroutine(UpdateVersion());
		}

		/// <summary>
		/// An empty client version disables the check, while a null Version (no successful fetch
		/// yet) counts as a mismatch.
		/// </summary>
		public void CheckVersion() {
			if(!KotrContext.Instance.ClientVersion.Equals(string.Empty) &&
			   !KotrContext.Instance.ClientVersion.Equals(Version)) {
				Logger.LogUi(LogLevel.ERROR, "Outdated client version");
				
				// Set maintenance just in case client with a corrupt or shit internet connection was able to reach the server before the version check went through
				if(KotrContext.Instance.ServerSync != null) {
					KotrContext.Instance.ServerSync.SetMaintenance();
				}
				KotrContext.Instance.Dispatch(new NotificationEvent("OUTDATED_CLIENT_ERROR", new Model.Notification("OUTDATED_CLIENT_ERROR", string.Empty, new Dictionary<string, string>(), null)));
			}
		}
	}
}
