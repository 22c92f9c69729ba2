using System.Collections.Generic;
using System.Text;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Chat.Mediators;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

/// <summary>
/// The chat panel: the text entry, the tabs of the realm, alliance and global channels and the log
/// of the channel shown, with the private messages among them. Messages are kept in ClientSingleton's
/// logs so they outlive the scene; ChatScreenMediator feeds them in on each periodic update.
/// </summary>
public class ChatScreen : MediatedUi
{
	public delegate void SubmitTextHandler(string text);

	/// <summary>
	/// The channel the player writes to and reads: global, alliance, else the realm's.
	/// </summary>
	public static bool GlobalChat;
	public static bool AllianceChat;

	private const float UPDATE_INTERVAL = 1f;

	public UIInput _input;

	[SerializeField] private UILabel _chatLog;
	[SerializeField] private UIEventListener _sendButton;
	[SerializeField] private UIEventListener _regionTab;
	[SerializeField] private UIEventListener _allianceTab;
	[SerializeField] private UIEventListener _globalTab;
	[SerializeField] private UILabel _regionLabel;
	[SerializeField] private UILabel _allianceLabel;
	[SerializeField] private UILabel _unreadLabel;
	[SerializeField] private GameObject _offlineNotice;
	[SerializeField] private UIEventListener _reconnectButton;

	private SubmitTextHandler _submitTextHandler;
	private SubmitTextHandler _privateMessageHandler;
	private List<ChatEntry> _chatEntries = new List<ChatEntry>();
	private int _unread;
	private int _regionId;

	/// <summary>
	/// One line of the log: the message and the time since the server stamped it.
	/// </summary>
	public class ChatEntry
	{
		public ChatEntry(ChatAction action)
		{
			Action = action;
			Age = string.Empty;
		}

		public ChatAction Action { get; private set; }

		public long ServerTimestamp { get { return Action.ServerTimestamp; } }

		public string Age { get; private set; }

		public void UpdateTime(double milliseconds)
		{
			Age = L10NUtils.LocalizeTimeToTwoDegrees((long)milliseconds);
		}
	}

	public List<ChatEntry> ChatEntries
	{
		get { return _chatEntries; }
	}

	public int RegionId
	{
		get { return _regionId; }
		set
		{
			_regionId = value;
			_regionLabel.text = string.Format("{0} {1}", L10NUtils.Localize("chatscreen_tab_realm"), L10NUtils.LocalizeNumber(value + 1));
		}
	}

	public string AllianceName
	{
		set { _allianceLabel.text = value; }
	}

	protected override void Awoken()
	{
		base.Awoken();
		_input.onSubmit = OnSubmit;
		_sendButton.onClick = delegate(GameObject go) { OnSubmit(_input.text); };
		_regionTab.onClick = delegate(GameObject go) { SelectChannel(false, false); };
		_allianceTab.onClick = delegate(GameObject go) { SelectChannel(false, true); };
		_globalTab.onClick = delegate(GameObject go) { SelectChannel(true, false); };
		_reconnectButton.onClick = delegate(GameObject go) { ((ChatScreenMediator)_mediator).ForceReconnect(); };
		_reconnectButton.gameObject.SetActive(false);
		_offlineNotice.SetActive(false);
		AllianceChatDisabled();

		_mediator = new ChatScreenMediator(this);
		_mediator.RegisterEvents();
		UpdateInterval = UPDATE_INTERVAL;
	}

	public void RegisterSubmitTextHandler(SubmitTextHandler handler)
	{
		_submitTextHandler = handler;
	}

	public void RegisterPrivateMessageHandler(SubmitTextHandler handler)
	{
		_privateMessageHandler = handler;
	}

	/// <summary>
	/// Text starting with @name@ is whispered to that player; anything else goes to the channel
	/// shown.
	/// </summary>
	private void OnSubmit(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		if (text.StartsWith("@"))
		{
			_privateMessageHandler(text);
		}
		else
		{
			_submitTextHandler(text);
		}
		_input.text = string.Empty;
	}

	private void SelectChannel(bool global, bool alliance)
	{
		GlobalChat = global;
		AllianceChat = alliance;
		ShowLog();
	}

	/// <summary>
	/// While inactive the notice shows; once the reconnect limit is reached the reconnect button
	/// shows too.
	/// </summary>
	public void ServiceIsActive(bool active, bool maxRetriesReached)
	{
		_offlineNotice.SetActive(!active);
		_reconnectButton.gameObject.SetActive(!active && maxRetriesReached);
	}

	public void AllianceChatActivated()
	{
		_allianceTab.gameObject.SetActive(true);
	}

	public void AllianceChatDisabled()
	{
		_allianceTab.gameObject.SetActive(false);
		if (AllianceChat)
		{
			SelectChannel(false, false);
		}
	}

	public void ClearChatMessages()
	{
		ClientSingleton.Instance.ChatLog.Clear();
		ClientSingleton.Instance.AllianceChatLog.Clear();
		ClientSingleton.Instance.GlobalChatLog.Clear();
		ClientSingleton.Instance.PrivateMessageLog.Clear();
		ShowLog();
	}

	public void UpdateChatMessages(List<ChatAction> regional, List<ChatAction> alliance, List<ChatAction> global, List<ChatAction> privateMessages)
	{
		ClientSingleton.Instance.ChatLog.EnqueueAll(regional);
		ClientSingleton.Instance.AllianceChatLog.EnqueueAll(alliance);
		ClientSingleton.Instance.GlobalChatLog.EnqueueAll(global);
		ClientSingleton.Instance.PrivateMessageLog.EnqueueAll(privateMessages);
		_unread += regional.Count + alliance.Count + global.Count + privateMessages.Count;
		_unreadLabel.text = L10NUtils.LocalizeNumber(_unread);
		ShowLog();
	}

	public void ViewedMessages()
	{
		_unread = 0;
		_unreadLabel.text = string.Empty;
	}

	public void UpdateTextOnAppear()
	{
		ViewedMessages();
		ShowLog();
	}

	public void RefreshLayout()
	{
		ShowLog();
	}

	protected override void PeriodicUpdate()
	{
		base.PeriodicUpdate();
		ShowText();
	}

	/// <summary>
	/// Takes the log of the selected channel merged with the private messages, oldest first.
	/// </summary>
	private void ShowLog()
	{
		IEnumerable<ChatAction> channel = GlobalChat ? ClientSingleton.Instance.GlobalChatLog
			: AllianceChat ? ClientSingleton.Instance.AllianceChatLog : ClientSingleton.Instance.ChatLog;
		_chatEntries.Clear();
		foreach (ChatAction action in channel)
		{
			_chatEntries.Add(new ChatEntry(action));
		}
		foreach (ChatAction action in ClientSingleton.Instance.PrivateMessageLog)
		{
			_chatEntries.Add(new ChatEntry(action));
		}
		_chatEntries.Sort((a, b) => a.ServerTimestamp.CompareTo(b.ServerTimestamp));
		ShowText();
	}

	private void ShowText()
	{
		var text = new StringBuilder();
		foreach (ChatEntry entry in _chatEntries)
		{
			text.AppendLine(string.Format("{0} {1}: {2}", entry.Age, entry.Action.SenderName, entry.Action.Message).TrimStart());
		}
		_chatLog.text = text.ToString().TrimEnd();
	}
}
