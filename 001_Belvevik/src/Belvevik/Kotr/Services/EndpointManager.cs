/*
 * Downloads the endpoint list for one build version and passes the parsed endpoints to a callback.
 * LoadConfig runs the download as a coroutine on ClientSingleton; the request goes to the base URL
 * and build version joined by "/", and the JSON reply is turned into an EndpointContainer. An
 * empty base URL, a download error or a parse failure each end with the callback getting null.
 */
using System;
using System.Collections;
using Belvevik.Lumberjack;
using UnityEngine;

namespace Belvevik.Kotr.Services
{
	public delegate void OnEndpointsLoaded(EndpointContainer container);

	public class EndpointManager
	{
		string _buildVersion;
		string _url;

		/// <summary>
		/// Either argument being null throws at once; an empty base URL is accepted, and
		/// LoadEndpoints then reports null.
		/// </summary>
		public EndpointManager(string buildVersionUrl, string buildVersion)
		{
			if (buildVersionUrl == null)
			{
				throw new NullReferenceException("Build version URL cannot be null.");
			}

			if (buildVersion == null)
			{
				throw new NullReferenceException("Build version cannot be null.");
			}

			_url = buildVersionUrl;
			_buildVersion = buildVersion;
		}

		public void LoadConfig(OnEndpointsLoaded callback)
		{
			// HACK Dependency.
			ClientSingleton.Instance.StartCoroutine(LoadEndpoints(callback));
		}

		IEnumerator LoadEndpoints(OnEndpointsLoaded callback)
		{
			if (string.IsNullOrEmpty(_url))
			{
				// This runs in the first coroutine step, which StartCoroutine runs immediately, so
				// LoadConfig calls back before it returns.
				callback(null);
				yield break;
			}
            // A base URL "{url}" and version "{buildVersion}" give "{url}/{buildVersion}".
            string fullUrl = string.Format("{0}/{1}", _url, _buildVersion);
            Logger.LogUi(LogLevel.INFO, "LoadEndpoints FullUrl: " + fullUrl);
			WWW www = new WWW(fullUrl);
			yield return www;

			EndpointContainer endpoints = null;

			if (www.error == null)
			{
				string data = null;
				try
				{
					data = www.text;

					endpoints = EndpointContainer.LoadFromJson(new JsonNode(data));
				}
				catch (Exception e)
				{
					Logger.LogUi(LogLevel.ERROR, string.Format("Error parsing endpoint url: {0}, hash: {1},  data: {2}, error:{3}", _url, _buildVersion, data, e.Message));
				}
			}
			else
			{
				Logger.LogUi(LogLevel.ERROR, string.Format("Error downloading endpoints url: {0}, hash: {1},  error:{2}", _url, _buildVersion, www.error));
			}

			// Called exactly once per load, with null on every failure path.
			callback(endpoints);
		}
	}

	public class EndpointContainer
	{
		/// <summary>
		/// Private, so instances come only from LoadFromJson.
		/// </summary>
		private EndpointContainer()
		{
		}

		public string GameServer { get; private set; }
		public string AccountsUrl { get; private set; }
		public string PaymentsUrl { get; private set; }
		public string AssetsUrl { get; private set; }
		public string ChatUrl { get; private set; }
		public string PlatformServicesUrl { get; private set; }

		/// <summary>
		/// Reads the string values of the "game", "accounts", "payments", "assets", "chat" and
		/// "services" fields.
		/// </summary>
		public static EndpointContainer LoadFromJson(JsonNode json)
		{
			return new EndpointContainer
			{
				GameServer = json.GetField("game").str,
				AccountsUrl = json.GetField("accounts").str,
				PaymentsUrl = json.GetField("payments").str,
				AssetsUrl = json.GetField("assets").str,
				ChatUrl = json.GetField("chat").str,
				PlatformServicesUrl = json.GetField("services").str
			};
		}
	}
}
