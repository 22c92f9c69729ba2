// Stand-in for the chat (gripe) server that 001's WebSocketChatService reaches at ws://host:port/. It answers
// "identify" and "join_channel"/"leave_channel" by echoing them with "result":"ok", relays "channel_message"
// to every other connection on that channel and "broadcast" to every other connection, and delivers
// "private_message" to the connections that joined the channel named dest_name (a kingdom's own channel), each
// stamped with a "timestamp": the server's UTC time in ticks, as the client's ChannelBase reads it and its
// ChatMediators count a message's age from it. Channel history is not kept.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace Servers
{
	public class Chat
	{
		class Conn { public WebSocket Socket; public string Name; public HashSet<string> Channels = new HashSet<string>(); public SemaphoreSlim Send = new SemaphoreSlim(1); }

		readonly List<Conn> _conns = new List<Conn>();
		readonly CancellationToken _stop;

		public Chat(CancellationToken stop) { _stop = stop; }

		public async Task Accept(HttpListenerContext ctx)
		{
			if (!ctx.Request.IsWebSocketRequest) { ctx.Response.StatusCode = 400; ctx.Response.Close(); return; }
			var conn = new Conn { Socket = (await ctx.AcceptWebSocketAsync(null)).WebSocket };
			lock (_conns) _conns.Add(conn);
			var buffer = new byte[64 * 1024];
			try
			{
				while (conn.Socket.State == WebSocketState.Open && !_stop.IsCancellationRequested)
				{
					var text = new StringBuilder();
					WebSocketReceiveResult res;
					do
					{
						res = await conn.Socket.ReceiveAsync(new ArraySegment<byte>(buffer), _stop);
						text.Append(Encoding.UTF8.GetString(buffer, 0, res.Count));
					} while (!res.EndOfMessage && res.MessageType != WebSocketMessageType.Close);
					if (res.MessageType == WebSocketMessageType.Close) break;
					await Handle(conn, JsonNode.Parse(text.ToString()).AsObject());
				}
			}
			catch (Exception) { }
			lock (_conns) _conns.Remove(conn);
			try { await conn.Socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None); } catch (Exception) { }
		}

		async Task Handle(Conn conn, JsonObject cmd)
		{
			string call = (string)cmd["call"];
			string channel = (string)cmd["channel"];
			List<Conn> to;
			switch (call)
			{
				case "identify": conn.Name = (string)cmd["name"]; await Reply(conn, cmd); return;
				case "join_channel": lock (_conns) conn.Channels.Add(channel); await Reply(conn, cmd); return;
				case "leave_channel": lock (_conns) conn.Channels.Remove(channel); await Reply(conn, cmd); return;
				case "channel_message": to = Others(conn, c => c.Channels.Contains(channel)); break;
				case "broadcast": to = Others(conn, c => true); break;
				case "private_message":
					channel = (string)cmd["dest_name"];
					cmd = new JsonObject { ["call"] = "channel_message", ["channel"] = channel, ["message"] = (string)cmd["message"] };
					to = Others(conn, c => c.Channels.Contains(channel));
					break;
				default: return;
			}
			cmd["timestamp"] = DateTime.UtcNow.Ticks;
			foreach (Conn c in to) await Send(c, cmd.ToJsonString());
		}

		List<Conn> Others(Conn me, Func<Conn, bool> filter)
		{
			lock (_conns) return _conns.Where(c => c != me && filter(c)).ToList();
		}

		Task Reply(Conn conn, JsonObject cmd)
		{
			var answer = cmd.DeepClone().AsObject();
			answer["result"] = "ok";
			return Send(conn, answer.ToJsonString());
		}

		async Task Send(Conn c, string text)
		{
			await c.Send.WaitAsync();
			try { await c.Socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, _stop); }
			catch (Exception) { }
			finally { c.Send.Release(); }
		}
	}
}
