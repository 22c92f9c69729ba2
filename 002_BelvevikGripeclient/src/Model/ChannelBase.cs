/*
 * Shared base for chat channels: subclasses supply command builders and an acceptance filter,
 * while sending goes through an injected ICommandSender. Incoming commands that pass the filter
 * are decoded into ChatMessage objects and added to two 200-entry ring buffers. GetNewMessages
 * drains one of them, so callers see only messages logged since their last call. Establish,
 * RequestHistory and Leave send a command only when the subclass hook returns one.
 */
using System.Collections.Generic;

namespace Belvevik.Gripeclient.Model
{
    public abstract class ChannelBase
    {
        /// <summary>
        /// Every command a channel builds is handed to this sender.
        /// </summary>
        public interface ICommandSender
        {
            void SendCommand(JsonNode command);
        }

        private const int MaxMessages = 200;

        private RingBuffer<ChatMessage> ringBuffer;
        // A ring buffer storing the most recent messages since last check
        private RingBuffer<ChatMessage> deltaRingBuffer;

        private ICommandSender sender;

        public ChannelBase(ICommandSender sender)
        {
            ringBuffer = new RingBuffer<ChatMessage>(MaxMessages);
            deltaRingBuffer = new RingBuffer<ChatMessage>(MaxMessages);
            this.sender = sender;
        }

        protected abstract bool ShouldAcceptMessage(JsonNode command);

        protected abstract JsonNode MessageToCommand(ChatMessage message, string optionalData = null);

        public List<ChatMessage> GetNewMessages()
        {
            // PopAll already empties the buffer oldest first; Clear then also resets head and tail
            // to their start positions.
            var tmp = deltaRingBuffer.PopAll();
            deltaRingBuffer.Clear();
            return tmp;
        }

        public void SendMessage(ChatMessage message, string optionalData = null)
        {
            sender.SendCommand(MessageToCommand(message, optionalData));
        }

        public void AcceptCommand(JsonNode command)
        {
            if (ShouldAcceptMessage(command))
            {
                // The timestamp is read from the outer command, not from the nested message, and
                // its numeric value is truncated to long.
                var timestamp = (long)command.GetField("timestamp").n;
                LogMessage(ChatMessage.FromJson(new JsonNode(command.GetField("message").str), timestamp));
            }
        }

        private void LogMessage(ChatMessage message)
        {
            deltaRingBuffer.Add(message);
            ringBuffer.Add(message);
        }

        public void Establish()
        {
            JsonNode command = MakeEstablishCommand();
            if (command != null)
            {
                sender.SendCommand(command);
            }
        }

        public void RequestHistory()
        {
            JsonNode command = MakeHistoryCommand();
            if (command != null)
            {
                sender.SendCommand(command);
            }
        }

        public void Leave()
        {
            JsonNode command = MakeLeaveCommand();
            if (command != null)
            {
                sender.SendCommand(command);
            }
        }

        protected virtual JsonNode MakeEstablishCommand()
        {
            return null;
        }

        protected virtual JsonNode MakeHistoryCommand()
        {
            return null;
        }

        protected virtual JsonNode MakeLeaveCommand()
        {
            return null;
        }
    }
}
