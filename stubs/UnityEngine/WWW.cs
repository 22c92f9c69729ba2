// Stand-in for Unity's engine API: WWW, real HTTP over System.Net.Http (GET, POST with body and headers), yieldable
// from a coroutine; the request runs on a task and isDone turns true when it has finished.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient s_client = new HttpClient();

		readonly string _url;
		volatile bool _done;
		byte[] _bytes = new byte[0];
		string _error;
		Dictionary<string, string> _headers = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, (Dictionary<string, string>)null) { }

		public WWW(string url, byte[] postData) : this(url, postData, (Dictionary<string, string>)null) { }

		public WWW(string url, byte[] postData, Hashtable headers) : this(url, postData, ToDictionary(headers)) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			_url = url;
			var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			string contentType = "application/x-www-form-urlencoded";
			if (headers != null)
				foreach (var h in headers)
				{
					if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
					else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
				request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
			}
			Task.Run(() => Send(request));
		}

		static Dictionary<string, string> ToDictionary(Hashtable table)
		{
			if (table == null) return null;
			var d = new Dictionary<string, string>();
			foreach (DictionaryEntry e in table) d[e.Key.ToString()] = e.Value?.ToString();
			return d;
		}

		async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await s_client.SendAsync(request))
				{
					var headers = new Dictionary<string, string>();
					headers["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (var h in response.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					foreach (var h in response.Content.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					_bytes = await response.Content.ReadAsByteArrayAsync();
					_headers = headers;
					if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				_error = e.InnerException?.Message ?? e.Message;
			}
			finally
			{
				_done = true;
			}
		}

		public string url { get { return _url; } }
		public bool isDone { get { return _done; } }
		/// <summary>
		/// Progress jumps from 0 to 1 when the request ends, unlike Unity, whose WWW reports
		/// fractions while downloading.
		/// </summary>
		public float progress { get { return _done ? 1f : 0f; } }
		public string error { get { return _done ? _error : null; } }
		public byte[] bytes { get { return _done ? _bytes : new byte[0]; } }
		public string text { get { return _done ? System.Text.Encoding.UTF8.GetString(_bytes) : ""; } }
		public Dictionary<string, string> responseHeaders { get { return _done ? _headers : new Dictionary<string, string>(); } }

		/// <summary>
		/// Does nothing, so a running request carries on, unlike Unity, which aborts a download
		/// still in progress.
		/// </summary>
		public void Dispose() { }

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

		/// <summary>
		/// Version and crc are ignored and nothing is cached: each call starts a new download,
		/// unlike Unity.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url); }
		/// <summary>Bundles hold art only: a downloaded bundle is a blank placeholder.</summary>
		public AssetBundle assetBundle { get { return _done && _error == null ? new AssetBundle() : null; } }
	}
}
