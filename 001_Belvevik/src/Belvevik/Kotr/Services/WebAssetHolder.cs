using System;
using System.Collections;
using UnityEngine;

namespace Belvevik.Kotr.Services
{
	/// <summary>
	/// Fetches assets from the web (the CDN's language files and the like) on its own object, which
	/// survives scene loads, and hands each finished request to its caller's callback.
	/// </summary>
	public class WebAssetHolder : MonoBehaviour
	{
		public class WebItem
		{
			public string Url;
			public object Item;
		}

		private static WebAssetHolder s_instance;

		public static WebAssetHolder Instance
		{
			get
			{
				if (s_instance == null)
				{
					GameObject go = new GameObject("WebAssetHolder");
					DontDestroyOnLoad(go);
					s_instance = go.AddComponent<WebAssetHolder>();
				}
				return s_instance;
			}
		}

		/// <summary>
		/// type is the kind of asset asked for (the callers ask for text); version is added to the url so a new
		/// version is not answered from a cache. onProgress, when given, gets the download progress.
		/// </summary>
		public void RequestWebAsset(string url, int version, Type type, Action<bool, WebItem> onDone, Action<float> onProgress)
		{
			StartCoroutine(Fetch(url, version, type, onDone, onProgress));
		}

		IEnumerator Fetch(string url, int version, Type type, Action<bool, WebItem> onDone, Action<float> onProgress)
		{
			using (WWW www = new WWW(url + (url.Contains("?") ? "&" : "?") + "v=" + version))
			{
				while (!www.isDone)
				{
					if (onProgress != null)
					{
						onProgress(www.progress);
					}
					yield return null;
				}
				WebItem item = new WebItem { Url = url };
				bool success = string.IsNullOrEmpty(www.error);
				if (success)
				{
					item.Item = www.text;
				}
				onDone(success, item);
			}
		}
	}
}
