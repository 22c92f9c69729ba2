/*
 * Checks the chat model without a network: chat messages go to JSON and back, channels push their
 * commands into a recording sender and filter incoming commands by channel name, and the ring
 * buffer keeps only the newest items once it is full.
 */
using System.Collections.Generic;
using Belvevik.Gripeclient.Model;
using Xunit;

namespace Belvevik.Tests
{
	public class GripeclientTests
	{
		/// <summary>
		/// Records commands instead of sending them, in call order, so the test can assert which
		/// commands went out and in what sequence.
		/// </summary>
		class Sender : ChannelBase.ICommandSender
		{
			public List<JsonNode> Sent = new List<JsonNode>();
			public void SendCommand(JsonNode command) { Sent.Add(command); }
		}

		[Fact]
		public void ChatMessageRoundTripsThroughJson()
		{
			var message = new ChatMessage("ann", "hello", "crest7", "12:00");
			var json = message.ToJson();
			Assert.Equal("hello", json["msg"].str);
			// A message built without a target writes no target field, and reading it back gives a
			// null Target.
			Assert.False(json.HasFieldValue("target"));
			// The JSON is printed and parsed again so the round trip goes through text; 42 is
			// passed in as the server timestamp and comes back unchanged.
			var back = ChatMessage.FromJson(new JsonNode(json.ToString()), 42);
			Assert.Equal("ann", back.Username.Value);
			Assert.Equal("hello", back.Message.Value);
			Assert.Equal("crest7", back.CrestId.Value);
			Assert.Equal("12:00", back.Time.Value);
			Assert.Null(back.Target.Value);
			Assert.Equal(42L, back.ServerTimestamp);
			// Spaces and line breaks are stripped so the comparison does not depend on how the
			// printer lays out its output.
			Assert.Equal("{\"call\":\"identify\",\"name\":\"ann\"}", new IdentifyMessage("ann").ToJson().ToString().Replace(" ", "").Replace("\r", "").Replace("\n", ""));
		}

		[Fact]
		public void ChannelsSendTheirCommandsAndAcceptOnlyTheirOwn()
		{
			var sender = new Sender();
			var channel = new Channel(sender, "global");
			channel.Establish();
			channel.SendMessage(new ChatMessage("ann", "hi", "", ""));
			new PrivateMessageChannel(sender, "pm").SendMessage(new ChatMessage("ann", "psst", "", ""), "bob");
			new BroadcastChannel(sender).Establish();
			// Four calls give three commands, so the broadcast channel's Establish sends nothing
			// into the sender.
			Assert.Equal(new[] { "join_channel", "channel_message", "private_message" }, sender.Sent.ConvertAll(c => c["call"].str));
			// The private message carries the whole chat message as a JSON string under message,
			// with bob set as its target.
			Assert.Equal("bob", new JsonNode(sender.Sent[2]["message"].str)["target"].str);

			var incoming = new JsonNode();
			incoming.AddField("call", "channel_message");
			incoming.AddField("channel", "global");
			incoming.AddField("timestamp", 7);
			incoming.AddField("message", new ChatMessage("bob", "yo", "", "").ToJson().ToString());
			// The same command, with the channel name switched to alliance, must be ignored by the
			// global channel.
			var other = new JsonNode(incoming.ToString().Replace("\"global\"", "\"alliance\""));
			channel.AcceptCommand(incoming);
			channel.AcceptCommand(other);
			var received = channel.GetNewMessages();
			Assert.Single(received);
			Assert.Equal("yo", received[0].Message.Value);
			// GetNewMessages drains what it returns, so a second call finds nothing.
			Assert.Empty(channel.GetNewMessages());
		}

		[Fact]
		public void RingBufferKeepsTheNewestInOrder()
		{
			var buffer = new RingBuffer<int>(3);
			for (int i = 1; i <= 5; i++) buffer.Add(i);
			// Capacity 3 with five adds keeps 3, 4 and 5, oldest first; PopAll empties the buffer,
			// so Pop then throws.
			Assert.Equal(new[] { 3, 4, 5 }, buffer.PopAll());
			Assert.Throws<System.InvalidOperationException>(() => buffer.Pop());
		}
	}
}
