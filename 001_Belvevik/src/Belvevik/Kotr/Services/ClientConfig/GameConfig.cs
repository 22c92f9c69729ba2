/*
 * Loads the client's startup settings: debug and UI switches, a label, service keys, build
 * versions and server URLs. LoadConfig reads the "game-config" text asset from Resources, parses
 * it as JSON and passes it to FromJson. Because the constructor is private, FromJson is the only
 * way to build an instance. Optional keys fall back to fixed defaults, and the server URLs keep
 * public setters, so they can be replaced after loading.
 */
#define DEBUG

using UnityEngine;

namespace Belvevik.Kotr.Services.ClientConfig
{
	public class GameConfig
	{
		/// <summary>
		/// Backing field for IsDebug. FromJson sets it first because ShowServerSelect falls back to
		/// it.
		/// </summary>
		private bool _isDebug;
		
		private GameConfig()
		{
		}

		public bool ShowServerSelect { get; private set; }
		public bool ShowDevTools { get; private set; }
		public bool ShowLanguageSelect { get; private set; }

		public bool IsDebug
		{
			get { return _isDebug; }
			private set
			{
				_isDebug = value;
			}
		}
		public string Label { get; private set; }
		public string PlatformApiKey { get; protected set; }

		public string PaymentsServerUrl { get; set; }
		public string AuthServerUrl { get; set; }
		public string PlatformServicesServerUrl { get; set; }
		public string GameServerUrl { get; set; }
		public string ChatServerUrl { get; set; }
		public string AssetBundleUrl { get; set; }
		
		public string ReleaseNotesUrl { get; protected set; }
		public string TechnicalSupportUrl { get; protected set; }
		public string SwrveApiKey { get; protected set; }
		public int SwrveGameId { get; protected set; }
		public string Version
		{ 
			get; set;
		}
		public string BundleVersion
		{
			get; set;
		}
		
		public string EndpointUrl
		{
			get; set;
		}

		public static GameConfig LoadConfig()
		{
			// Resources.Load takes the name without an extension. If the asset is missing it
			// returns null, and asset.text then throws.
			TextAsset asset = (TextAsset)Resources.Load("game-config", typeof(TextAsset));
			JsonNode node = new JsonNode(asset.text);
			return FromJson(node);
		}

		public static GameConfig FromJson(JsonNode json)
		{
			GameConfig cfg = new GameConfig();
			// debug has no HasField guard, unlike the switches below it.
			cfg.IsDebug = json.GetField("debug").b;
			if(json.HasField("show-server-select"))
			{
				cfg.ShowServerSelect = json.GetField("show-server-select").b;
			}
			else
			{
				// When show-server-select is absent, server selection follows the debug flag, so a
				// debug config shows it by default.
				cfg.ShowServerSelect = cfg.IsDebug;
			}

			if(json.HasField("show-language-select"))
			{
				cfg.ShowLanguageSelect = json.GetField("show-language-select").b;
			}
			else
			{
				cfg.ShowLanguageSelect = false;
			}

			if(json.HasField("dev-tools"))
			{
				cfg.ShowDevTools = json.GetField("dev-tools").b;
			}
			else
			{
				cfg.ShowDevTools = false;
			}

			// These four keys are read without a presence check.
			cfg.Label = json.GetField("label").str;
			cfg.SwrveApiKey = json.GetField("swrve-api-key").str;
			cfg.SwrveGameId = json.GetField("swrve-game-id").i;
			cfg.PlatformApiKey = json.GetField("platform-api-key").str;

			if(json.HasField("build-version"))
			{
				cfg.Version = json.GetField("build-version").str;
			}
			else
			{
				// A config without build-version or bundle-version reports the placeholder
				// test_build.
				cfg.Version = "test_build";
			}
			
			if(json.HasField("bundle-version"))
			{
				cfg.BundleVersion = json.GetField("bundle-version").str;
			}
			else
			{
				cfg.BundleVersion = "test_build";
			}
			
			if(json.HasField("endpoints_url"))
			{
				cfg.EndpointUrl = json.GetField("endpoints_url").str;
			}
			else
			{
				cfg.EndpointUrl = string.Empty;
			}
			
			// All server addresses sit in a nested urls object, and each is read as a string with
			// no fallback.
			JsonNode urls = json.GetField("urls");
			cfg.AuthServerUrl = urls.GetField("accounts-server").str;
			cfg.PaymentsServerUrl = urls.GetField("payments-server").str;
			cfg.PlatformServicesServerUrl = urls.GetField("platform-services-server").str;
			cfg.GameServerUrl = urls.GetField("game-server").str;
			cfg.ChatServerUrl = urls.GetField("chat-server").str;
			cfg.AssetBundleUrl = urls.GetField("asset-bundles").str;
			cfg.ReleaseNotesUrl = urls.GetField("release-notes").str;
			cfg.TechnicalSupportUrl = urls.GetField("technical-support-url").str;
			return cfg;
		}
	}
}
