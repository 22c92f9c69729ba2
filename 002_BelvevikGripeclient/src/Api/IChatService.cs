/*
 * Declares chat client operations: connect to a host and port as a username, disconnect, pump,
 * join or leave named channels, and get the broadcast channel or a named channel.
 */
using Belvevik.Gripeclient.Model;

namespace Belvevik.Gripeclient.Api
{
    public interface IChatService
    {
        bool IsReconnecting { get; }
        long ServerTimeDeltaTicks { get; }
        string PrivateMessageChannelString { get; }
        int NumClientChannelsConnected { get; }

        void Connect(string hostname, int port, string username);

        void Disconnect();

        bool IsConnected();

        bool Pump();

        void LeaveChannel(string name);

        ChannelBase GetBroadcastChannel();

        ChannelBase GetChannel(string name);

        void ConnectToChannel(string name);
    }
}
