using System;
using System.Collections.Generic;
using Belvevik.Gripeclient.Api;
using Belvevik.Gripeclient.Model;
using Lumberjack = Belvevik.Lumberjack;
using BestHTTP.WebSocket;
using Belvevik.Kotr.Context;

/// <summary>
/// To manage gripe server connections, we adopted a pattern where there is one main connection
/// that maintains an overall state of the chat service, as well as a number of channels that
/// are hooked into that main chat service.  This allows us to subdivide the data split along
/// channel boundaries, as well as to manage users coming in and leaving multiple channels very simply
/// </summary> 
namespace Belvevik.Gripeclient.Service
{
	/// <summary>
	/// Every incoming message is fanned out to all channels in _channels, so each channel must
	/// filter for its own commands in AcceptCommand.
	/// </summary>
	public class WebSocketChatService : IChatService, ChannelBase.ICommandSender
	{
		/// <summary>
		/// The broadcast channel is created in the constructor under this key and is never removed
		/// by the shown code, so GetBroadcastChannel can always index it.
		/// </summary>
		private const string 	BROADCAST_CHANNEL 	= "__broadcast__";
		private const int		KEEP_ALIVE_INTERVAL	= 30;		// 30 Seconds
		private const int		PING_INTERVAL		= 30;		// 30 Seconds
		
		private bool					_hasReadHeader 		= false;
		private WebSocket				_webSocket;
		private Dictionary<string, ChannelBase>		_channels;
		/// <summary>
		/// Starts as a placeholder name and is replaced by the kingdom name once Connect runs or
		/// GetChannel is asked for private messages.
		/// </summary>
		private string 					_privateMessageChannel = "__privatemessages__";

		/// <summary>
		/// Base constructor
		/// </summary>
		public WebSocketChatService ()
		{
			_channels 							= new Dictionary<string, ChannelBase>();
			_channels[BROADCAST_CHANNEL]		= new BroadcastChannel(this);
		}
		
		/// <summary>
		/// The server time delta ticks so the receiver can adjust the incoming timestamps to their perspective.
		/// </summary>
		public long ServerTimeDeltaTicks { 
			get { 
				return KotrContext.Instance.ServerSync.ServerTimeDelta.Ticks;
			} 
		}
		
		/// <summary>
		/// Connect to the server.
		/// </summary>
		/// <param name='hostname'>
		/// <see cref="System.String"/>  Hostname of the gripe server.
		/// </param>
		/// <param name='port'>
		/// <see cref="System.Int32"/> Port of the Gripe server.
		/// </param>
		/// <param name='username'>
		/// <see cref="System.String"/> Username to identify as.
		/// </param>
		public void Connect(string hostname, int port, string username)
		{			
			// Handlers are assigned before Open so the open event cannot fire before OnOpen is
			// hooked up.
			_webSocket = new WebSocket(new UriBuilder("ws", hostname, port).Uri);
			_webSocket.OnMessage = OnMessage;
			_webSocket.OnOpen = (WebSocket obj) =>
			{
				// Identify is sent before any channel is established, so the server knows the user
				// before join commands arrive.
				SendCommand(new IdentifyMessage(username).ToJson());
				// Channels added while the socket was closed were only stored, not established;
				// this catches them up once the socket opens.
				EstablishAllChannels();
			};
			_webSocket.Open();
			// Reads the kingdom name from the game context, so the model must already hold a
			// kingdom when Connect is called.
			_privateMessageChannel = KotrContext.Instance.Model.Kingdom.Name;
		}
		
		/// <summary>
		/// Disconnect from the gripe server.
		/// </summary>
		public void Disconnect()
		{				
			// Disconnect the socket if it isn't already
			try
			{
				// Close is only attempted on an open socket; any exception is logged rather than
				// thrown to the caller.
				if(_webSocket != null && _webSocket.IsOpen)
				{
					_webSocket.Close();
				}
			}
			catch(Exception ex)
			{
				Lumberjack.Logger.LogChat(Lumberjack.LogLevel.ERROR, string.Format("ChatService: Cannot Disconnect for reason: <{0}>", ex.ToString()));
			}
		}
		
		/// <summary>
		/// Convenience function that tests whether or not the service is connected to the server.
		/// </summary>
		public bool IsConnected()
		{
			if(_webSocket == null) { return false; }
			return _webSocket.IsOpen;
		}
		
		/// <summary>
		/// Pump this instance.
		/// </summary>
		/// <remarks>
		/// Don't need to pump out a KeepAlive with Best HTTP -- it takes care of this for me via
		/// its internal tcp ping
		/// </remarks>
		public bool Pump()
		{		
			return true;
		}
		
		
		/// <summary>
		/// Raises the socket message event and converts raw data to a JSON object to be distributed.
		/// </summary>
		/// <param name='arg2'>
		/// Raw message text.
		/// </param>
		private void OnMessage(WebSocket arg1, string arg2)
		{
			try
			{
				// A message that fails to parse is logged and dropped, so one bad frame does not
				// stop later messages.
				JsonNode message = new JsonNode(arg2);
				SendIncomingCommandToChannels(message);
			}
			catch(Exception ex)
			{
				Lumberjack.Logger.LogChat (Lumberjack.LogLevel.ERROR, string.Format ("ChatService: Cannot parse chat message for reason: <{0}>", ex.ToString ()));
			}
			finally
			{
				// Reset after every message, whether or not parsing succeeded.
				_hasReadHeader = false;
			}
		}
		
		
		/// <summary>
		/// Gets the broadcast channel.
		/// </summary>
		/// <returns>
		/// <see cref="ChannelBase"/>
		/// </returns>
		public ChannelBase GetBroadcastChannel()
		{
			return _channels[BROADCAST_CHANNEL];
		}
		
		/// <summary>
		/// Gets a channel by name
		/// </summary>
		/// <param name='name'>
		/// <see cref="System.String"/>
		/// </param>
		/// <returns>
		/// <see cref="ChannelBase"/>
		/// </returns>
		public ChannelBase GetChannel(string name)
		{
			// Make sure the user gets the chat service string for private messages no matter what
			if(name == "__privatemessages__" || name == Belvevik.Kotr.Context.KotrContext.Instance.Model.Kingdom.Name)
			{
				name = Belvevik.Kotr.Context.KotrContext.Instance.Model.Kingdom.Name;
				if(!_channels.ContainsKey(Belvevik.Kotr.Context.KotrContext.Instance.Model.Kingdom.Name))
				{
					_privateMessageChannel = Belvevik.Kotr.Context.KotrContext.Instance.Model.Kingdom.Name;
					name = _privateMessageChannel;
					
					_channels[_privateMessageChannel] = new PrivateMessageChannel(this, name);
					_channels[_privateMessageChannel].Establish ();
				}
			}
			// For a name other than the private one this creates the channel if absent, so the
			// indexer below does not throw a KeyNotFoundException.
			ConnectToChannel(name);
			
			// For the placeholder name, name has already been mapped to the kingdom name here,
			// so this lookup finds the private message channel.
			return _channels[name];
		}
		
		/// <summary>
		/// Connects to a channel - no need to use GetChannel before as the channel
		/// creation will happen anyhow
		/// </summary>
		/// <param name='name'>
		/// <see cref="System.String"/>
		/// </param>
		public void ConnectToChannel(string name)
		{
			// If we already have the channel,
			// we're all good
			if(_channels.ContainsKey(name)) { return; }

			ChannelBase channel = new Channel(this, name);
			_channels[name] = channel;
			
			// IF we're already connected, establish the channel
			if(this.IsConnected())
			{ 
			    // When offline the channel is only stored; EstablishAllChannels establishes it
			    // when the socket opens.
			    channel.Establish();
			}
		}
		
		/// <summary>
		/// Leaves a channel by name
		/// </summary>
		/// <param name='name'>
		/// <see cref="System.String"/>
		/// </param>
		public void LeaveChannel(string name)
		{
			if(_channels.ContainsKey(name))
			{
				_channels[name].Leave();
				// Leave runs before removal so the channel can still send its leave command
				// through this service.
				_channels.Remove(name);
			}
		}
		
		/// <summary>
		/// Gets a value indicating whether this instance is reconnecting.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is reconnecting; otherwise, <c>false</c>.
		/// </value>
		public bool IsReconnecting
		{
			get; protected set;
		}
		
		/// <summary>
		/// Gets the number of client channels alive.
		/// </summary>
		/// <value>
		/// The number of client channels connected.
		/// </value>
		public int NumClientChannelsConnected
		{
			// Remove the broadcast channel and our private message
			get { return _channels.Count - 2; }
		}
		
		public string PrivateMessageChannelString
		{
			get { return _privateMessageChannel; }
		}
		
		/// <summary>
		/// Sends a command out to the gripe server.
		/// </summary>
		/// <param name='command'>
		/// Command json node.
		/// </param>
		public void SendCommand(JsonNode command)
		{
			// Throws if Connect has not been called, since _webSocket is still null.
			_webSocket.Send(command.ToString());
		}
		
		/// <summary>
		/// Sends the incoming command to channels.
		/// </summary>
		/// <param name='command'>
		/// Command.
		/// </param>
		private void SendIncomingCommandToChannels(JsonNode command)
		{
			// Runs on the BestHTTP message callback; a channel added or removed during this loop
			// would invalidate the enumerator.
			foreach(ChannelBase channel in _channels.Values)
			{
				channel.AcceptCommand(command);
			}
		}
		
		
		private void EstablishAllChannels()
		{
			foreach(ChannelBase channel in _channels.Values)
			{
				channel.Establish();
			}
		}
	}
}
