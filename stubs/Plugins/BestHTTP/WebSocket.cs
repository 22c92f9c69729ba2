// Stand-in for the BestHTTP plug-in's WebSocket client (BestHTTP.WebSocket.WebSocket): real WebSocket I/O
// over System.Net.WebSockets.ClientWebSocket on worker threads; OnOpen and OnMessage are delivered on the
// engine loop's thread, during the next EngineLoop.RunFrame after they arrive (see StandIns.PluginLoop).
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using StandIns;
using UnityEngine;

namespace BestHTTP.WebSocket
{
	public delegate void OnWebSocketOpenDelegate(WebSocket webSocket);
	public delegate void OnWebSocketMessageDelegate(WebSocket webSocket, string message);

	public sealed class WebSocket
	{
		readonly Uri uri;
		readonly object sendLock = new object();
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		System.Net.WebSockets.ClientWebSocket socket;
		bool open;

		public OnWebSocketOpenDelegate OnOpen;
		public OnWebSocketMessageDelegate OnMessage;

		public WebSocket(Uri uri) { this.uri = uri; }

		/// <summary>True from the delivery of OnOpen until Close is called or the connection ends.</summary>
		public bool IsOpen { get { return open; } }

		/// <summary>Connects in the background; a failure is logged and the socket stays closed.</summary>
		public void Open()
		{
			PluginLoop.EnsurePump();
			socket = new System.Net.WebSockets.ClientWebSocket();
			Task.Run(Run);
		}

		async Task Run()
		{
			try
			{
				await socket.ConnectAsync(uri, cancel.Token);
				PluginLoop.Post(() =>
				{
					if (cancel.IsCancellationRequested) return;
					open = true;
					if (OnOpen != null) OnOpen(this);
				});
				await Receive();
			}
			catch (Exception e)
			{
				if (!cancel.IsCancellationRequested) PluginLoop.Post(() => Debug.LogWarning("WebSocket " + uri + ": " + e.Message));
			}
			finally
			{
				PluginLoop.Post(() => open = false);
			}
		}

		async Task Receive()
		{
			var buffer = new byte[8192];
			var message = new System.IO.MemoryStream();
			while (socket.State == System.Net.WebSockets.WebSocketState.Open)
			{
				var result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), cancel.Token);
				if (result.MessageType == System.Net.WebSockets.WebSocketMessageType.Close) return;
				message.Write(buffer, 0, result.Count);
				if (!result.EndOfMessage) continue;
				string text = Encoding.UTF8.GetString(message.ToArray());
				message.SetLength(0);
				if (result.MessageType == System.Net.WebSockets.WebSocketMessageType.Text)
					PluginLoop.Post(() => { if (open && OnMessage != null) OnMessage(this, text); });
			}
		}

		/// <summary>Sends a text message; nothing is sent while the socket is not open, and a connection that
		/// dropped meanwhile is logged rather than thrown to the caller.</summary>
		public void Send(string message)
		{
			if (!open) return;
			byte[] bytes = Encoding.UTF8.GetBytes(message);
			try
			{
				lock (sendLock)
					socket.SendAsync(new ArraySegment<byte>(bytes), System.Net.WebSockets.WebSocketMessageType.Text, true, cancel.Token)
						.GetAwaiter().GetResult();
			}
			catch (Exception e)
			{
				Debug.LogWarning("WebSocket " + uri + ": " + e.Message);
			}
		}

		/// <summary>Closes the connection; no more messages are delivered.</summary>
		public void Close()
		{
			open = false;
			System.Net.WebSockets.ClientWebSocket s = socket;
			Task.Run(async () =>
			{
				try { await s.CloseOutputAsync(System.Net.WebSockets.WebSocketCloseStatus.NormalClosure, "", CancellationToken.None); }
				catch (Exception) { }
				cancel.Cancel();
			});
		}
	}
}
