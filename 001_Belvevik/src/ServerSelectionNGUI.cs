/*
 * Lets the user choose which set of servers the client connects to, then reports the chosen
 * addresses to the registered listener. Start creates a mediator, loads named configurations from
 * the build-config text resource into both a lookup table and a popup list, and wires the menu
 * buttons. Three paths end in the listener: the fixed local addresses, a preset looked up by the
 * popup's selection, or addresses built from a typed host into display labels and then read back
 * from them. A back button returns from either submenu to the main menu.
 */
using Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Kotr.View.LoginSequence.Mediators;
using Belvevik.Shared.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ServerSelectionNGUI : MediatedUi, IServerSelector
{
	/// <summary>
	/// Fixed addresses sent by the local button; the assets address is also sent with custom
	/// submissions.
	/// </summary>
	private static readonly string VAGRANT_AUTH_URL = "https://accounts-api.local.example:30000";

	private static readonly string VAGRANT_PLATFORM_SERVICES_URL = "https://accounts-api.local.example:30000";

	private static readonly string VAGRANT_GAME_URL = "https://game.local.example:30000";

	private static readonly string VAGRANT_CHAT_URL = "localhost:8081";

	private static readonly string VAGRANT_PAYMENTS_URL = "https://payments-api.local.example:30000";

	private static readonly string VAGRANT_ASSETS_URL = "https://s3.amazonaws.com/assets.test.example";

	/// <summary>
	/// Format patterns filled with the typed host at {0}. The chat pattern has no scheme, as with
	/// the fixed chat address.
	/// </summary>
	private static readonly string CUSTOM_AUTH_URL = "https://{0}:5000";

	private static readonly string CUSTOM_PLATFORM_SERVICES_URL = "https://{0}:5000";

	private static readonly string CUSTOM_PAYMENTS_URL = "https://{0}:5000";

	private static readonly string CUSTOM_GAME_URL = "https://{0}:8000";

	private static readonly string CUSTOM_CHAT_URL = "{0}:8081";

	/// <summary>
	/// Receives each selection as eight strings in this order: auth, game, chat, payments, platform
	/// services, assets, endpoints, version.
	/// </summary>
	private ServerSelected _serverSelectionListener;

	/// <summary>
	/// Keyed by the top-level names in build-config; the popup list shows the same names, so its
	/// selection is a key of this table.
	/// </summary>
	private Dictionary<string, GameConfig> _configs;

	public GameObject _mainMenu;

	public UIButton _custom;

	public UIButton _presets;

	public UIButton _vagrant;

	public UIPopupList _serverList;

	public UIButton _serverListSubmit;

	public UIInput _baseUrlLabel;

	public UILabel _authUrlLabel;

	public UILabel _platformServicesUrlLabel;

	public UILabel _gameUrlLabel;

	public UILabel _chatUrlLabel;

	public UILabel _paymentsUrlLabel;

	public UIInput _endpointsUrlInput;

	public UIInput _versionHashInput;

	public UIButton _customSubmit;

	public UIButton _resetSubmit;

	public UIButton _backButton;

	private void Start()
	{
		this._mediator = new ServerSelectionMediator(this);
		this._mediator.RegisterEvents();
		TextAsset textAsset = Resources.Load("build-config") as TextAsset;
		this._configs = new Dictionary<string, GameConfig>();
		this._serverList.items.Clear();
		JsonNode jsonNode = new JsonNode(textAsset.text);
		int index = 0;
		// Each top-level key of the JSON names one configuration, which GameConfig.FromJson
		// parses.
		foreach (object key in jsonNode.keys)
		{
			string configName = key.ToString();
			GameConfig config = GameConfig.FromJson(jsonNode.GetField(configName));
			// Dictionary.Add throws if a name is already present, so configuration names must be
			// distinct.
			this._configs.Add(configName, config);
			this._serverList.items.Add(configName);
			// The first configuration becomes the default selection; with keys dev and stage, dev
			// is preselected.
			if (index == 0)
			{
				this._serverList.selection = configName;
			}
			index++;
		}
		// Preset, local and back buttons act on press, not click, so each one fires on press and
		// on release; the local and submit handlers act on the press alone.
		this._custom.gameObject.GetComponent<UIEventListener>().onPress += new UIEventListener.BoolDelegate(this.CustomSelection);
		this._presets.gameObject.GetComponent<UIEventListener>().onPress += new UIEventListener.BoolDelegate(this.PresetSelection);
		this._vagrant.gameObject.GetComponent<UIEventListener>().onPress += new UIEventListener.BoolDelegate(this.VagrantSelection);
		this._backButton.gameObject.GetComponent<UIEventListener>().onPress += new UIEventListener.BoolDelegate(this.BackPressed);
		this._serverListSubmit.gameObject.GetComponent<UIEventListener>().onPress += new UIEventListener.BoolDelegate(this.PresetSubmission);
		this._customSubmit.gameObject.GetComponent<UIEventListener>().onPress += new UIEventListener.BoolDelegate(this.CustomSubmission);
		this._baseUrlLabel.gameObject.GetComponent<UIEventListener>().onInput += new UIEventListener.StringDelegate(this.UrlChangeListener);
		// Reset listens for click rather than press, so it runs once per tap, and it deletes every
		// saved PlayerPrefs key, not only server settings.
		this._resetSubmit.gameObject.GetComponent<UIEventListener>().onClick += new UIEventListener.VoidDelegate(this.OnResetPrefsClick);
	}

	public void OnResetPrefsClick(GameObject obj)
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
	}

	public void AddServerSelectionListener(ServerSelected listener)
	{
		// Remove then Combine keeps any one listener at most once while still allowing several
		// different listeners.
		this._serverSelectionListener = (ServerSelected)Delegate.Remove(this._serverSelectionListener, listener);
		this._serverSelectionListener = (ServerSelected)Delegate.Combine(this._serverSelectionListener, listener);
	}

	private void CustomSelection(GameObject go, bool state)
	{
		this.ShowSubMenu("LocalServer");
	}

	private void PresetSelection(GameObject go, bool state)
	{
		this.ShowSubMenu("PresetServers");
	}

	private void VagrantSelection(GameObject go, bool state)
	{
		if (!state)
		{
			return;
		}
		// The local choice sends empty strings for endpoints and version.
		this._serverSelectionListener(ServerSelectionNGUI.VAGRANT_AUTH_URL, ServerSelectionNGUI.VAGRANT_GAME_URL, ServerSelectionNGUI.VAGRANT_CHAT_URL, ServerSelectionNGUI.VAGRANT_PAYMENTS_URL, ServerSelectionNGUI.VAGRANT_PLATFORM_SERVICES_URL, ServerSelectionNGUI.VAGRANT_ASSETS_URL, string.Empty, string.Empty);
	}

	private void UrlChangeListener(GameObject go, string text)
	{
		// Builds the addresses from the input's whole text with every '|' removed, not from the
		// text argument; "dev|" gives the host dev.
		string host = this._baseUrlLabel.text.Replace("|", string.Empty);
		this._authUrlLabel.text = string.Format(ServerSelectionNGUI.CUSTOM_AUTH_URL, host);
		this._platformServicesUrlLabel.text = string.Format(ServerSelectionNGUI.CUSTOM_PLATFORM_SERVICES_URL, host);
		this._gameUrlLabel.text = string.Format(ServerSelectionNGUI.CUSTOM_GAME_URL, host);
		this._chatUrlLabel.text = string.Format(ServerSelectionNGUI.CUSTOM_CHAT_URL, host);
		this._paymentsUrlLabel.text = string.Format(ServerSelectionNGUI.CUSTOM_PAYMENTS_URL, host);
	}

	private void PresetSubmission(GameObject go, bool state)
	{
		if (!state)
		{
			return;
		}
		// The selection must be a name loaded in Start; the dictionary indexer throws if it is
		// not.
		GameConfig gameConfig = this._configs[this._serverList.selection];
		this._serverSelectionListener(gameConfig.AuthServerUrl, gameConfig.GameServerUrl, gameConfig.ChatServerUrl, gameConfig.PaymentsServerUrl, gameConfig.PlatformServicesServerUrl, gameConfig.AssetBundleUrl, gameConfig.EndpointUrl, gameConfig.Version);
	}

	private void CustomSubmission(GameObject go, bool state)
	{
		if (!state)
		{
			return;
		}
		// Reads back the labels filled by UrlChangeListener, so before any typing they hold
		// whatever text the labels started with; assets use the fixed local address.
		this._serverSelectionListener(this._authUrlLabel.text, this._gameUrlLabel.text, this._chatUrlLabel.text, this._paymentsUrlLabel.text, this._platformServicesUrlLabel.text, ServerSelectionNGUI.VAGRANT_ASSETS_URL, this._endpointsUrlInput.text, this._versionHashInput.text);
	}

	private void ShowSubMenu(string id)
	{
		// GameObject.Find returns only active objects, so the LocalServer and PresetServers roots
		// must stay active while their children are toggled.
		NGUITools.SetActiveChildren(GameObject.Find(id), true);
		this._backButton.gameObject.SetActive(true);
		this._mainMenu.SetActive(false);
	}

	private void BackPressed(GameObject go, bool state)
	{
		// Acts only while a submenu is open, so the release that follows the restoring press does
		// nothing.
		if (!this._mainMenu.gameObject.activeInHierarchy)
		{
			this._mainMenu.SetActive(true);
			this._backButton.gameObject.SetActive(false);
			NGUITools.SetActiveChildren(GameObject.Find("PresetServers"), false);
			NGUITools.SetActiveChildren(GameObject.Find("LocalServer"), false);
		}
	}
}
