/*
 * Drives the chat screen. ChatAction holds one displayed message; its properties are set in the
 * constructor and only subclasses can change them. ChatScreenMediator wires the screen's submit
 * handlers, polls the chat service on each periodic update and feeds the screen. Outgoing text
 * goes to the regional channel (region_X_Y), the global channel or the alliance channel (a:<id>),
 * chosen by the screen's static GlobalChat and AllianceChat flags; text of the form @name@message
 * goes to the private channel. Each update first handles connection loss or recovery, then drains
 * new messages from four channels, drops muted senders, sorts each batch by server timestamp and
 * refreshes every entry's elapsed time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.View;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using Belvevik.Gripeclient.Model;
using Belvevik.Shared.Utility.Locale;
using System;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Utility;
using System.Linq;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.WorldMap;

namespace Belvevik.Kotr.View.Chat.Mediators
{
    /// <summary>
    /// One chat line as the screen shows it. The constructor computes the derived flags once, so a
    /// later change to SenderName through a subclass does not update IsOwnMessage or IsModerator.
    /// </summary>
    public class ChatAction
    {
        public ChatAction(string senderName, string currentPlayerName, string senderUserId, long serverTimestamp, string message, string raceId, bool isPrivateMessage = false)
        {
            SenderName = senderName;
            CurrentPlayerName = currentPlayerName;
            // Exact, case-sensitive comparison with the local kingdom name. A null senderName
            // throws here, and the loops in PeriodicUpdate catch and log that exception.
            IsOwnMessage = SenderName.Equals(CurrentPlayerName);
            // Moderators are recognised only by the literal "[MOD]" prefix on the sender name.
            IsModerator = SenderName.StartsWith("[MOD]");
            SenderUserId = senderUserId;
            // Callers pass -1 when the server sent no timestamp; the sort comparers in
            // PeriodicUpdate treat any negative value as unset.
            ServerTimestamp = serverTimestamp;
            Message = message;
            RaceId = raceId;
            IsPrivateMessage = isPrivateMessage;
        }

        public string SenderName 
        {
            get;
            protected set;
        }
        public string CurrentPlayerName
        {
            get;
            protected set;
        }
        public string SenderUserId
        {
            get;
            protected set;
        }
        public long ServerTimestamp
        {
            get;
            protected set;
        }
        public string Message
        {
            get;
            protected set;
        }
        public string RaceId
        {
            get;
            protected set;
        }
        public bool IsModerator
        {
            get;
            protected set;
        }
        public bool IsOwnMessage
        {
            get;
            protected set;
        }

        public bool IsPrivateMessage
        {
            get;
            protected set;
        }
    }

    public class ChatScreenMediator : BaseMediator
    {
        private ChatScreen _chatUi;
        
        private string _chatChannelName;
        /// <summary>
        /// Starts true so the first connected PeriodicUpdate clears the screen and fetches history.
        /// The constructor lowers it when the service is already connected with at least one client
        /// channel.
        /// </summary>
        private bool _isWaitingForReconnect = true;
        private readonly string _globalChatChannelName = "global";
        /// <summary>
        /// Region id of the currently joined regional channel; after a relocation it is compared
        /// with the world map to decide whether to switch channels.
        /// </summary>
        private int _originalRegionId;
        /// <summary>
        /// Holds "a:" plus the alliance id, or is null or empty while the kingdom has no alliance
        /// or membership is not yet confirmed.
        /// </summary>
        private string _allianceChannelName;
        /// <summary>
        /// Static, so all mediator instances share it. Alliance history is requested once by
        /// AllianceInfoCallback until RequestAllianceChat sees the alliance cleared.
        /// </summary>
        private static bool s_allianceHistoryRequested = false;
        /// <summary>
        /// Guards Reconnect, so calls made during the wait do not start a second timed reconnect.
        /// </summary>
        private bool _reconnecting;

        public ChatScreenMediator(ChatScreen chatUi)
        {
            _chatUi = chatUi;
            _chatUi.RegisterSubmitTextHandler(OnSubmitChatMessage);
            _chatUi.RegisterPrivateMessageHandler(OnSubmitPrivateMessage);

            _originalRegionId = WorldMapService.GetOurRegionId();
            _chatUi.RegionId = _originalRegionId;
            // Built from the region coordinates, so region (3, 7) gives region_3_7;
            // HandleSetTileResponse uses the same format.
            _chatChannelName = string.Format("region_{0}_{1}", WorldMapService.GetOurRegion().X, WorldMapService.GetOurRegion().Y);
            
            // Removing before adding keeps a single subscription even if the handler was already
            // attached.
            KotrContext.OnMaxRetriesDelegate -= MaxRetriesReached;
            KotrContext.OnMaxRetriesDelegate += MaxRetriesReached;

            _isWaitingForReconnect = !(ChatService != null && ChatService.IsConnected() && ChatService.NumClientChannelsConnected > 0);
        }

        /// <summary>
        /// Empty text is ignored. Otherwise the text is censored by the swear filter and sent to
        /// exactly one channel.
        /// </summary>
        private void OnSubmitChatMessage(string text) {
            if (!string.IsNullOrEmpty(text))
            {
                if (ChatService != null && ChatService.IsConnected())
                {
                    _chatUi.ServiceIsActive(true,false);
                    var chatMessage = new ChatMessage(SettlementService.GetKingdomName(), ClientSingleton.Instance.SwearFilter.CensorText(text), SettlementService.GetUserId(), KotrContext.Instance.DateTimeFactory.UtcTimestamp(KotrContext.Instance.DateTimeFactory.UtcNow));
                    string channelName = _chatChannelName;
                    // Global wins if its flag is set. Otherwise alliance is used only when its
                    // flag is set and the channel name is known. The regional channel is the
                    // fallback.
                    if (ChatScreen.GlobalChat)
                    {
                        channelName = _globalChatChannelName;
                    }
                    else if (
                        !string.IsNullOrEmpty(_allianceChannelName) &&
                        ChatScreen.AllianceChat)
                    {
                        channelName = _allianceChannelName;
                    }

                    ChatService.GetChannel(channelName).SendMessage(chatMessage);
                }
                else
                {
                    // When disconnected, the text is dropped and the screen is marked inactive;
                    // reconnection is left to PeriodicUpdate.
                    Logger.LogUi(LogLevel.ERROR, "Chat Server is null or not connected");
                    _chatUi.ServiceIsActive(false,false);
                }
            }
        }

        private void OnSubmitPrivateMessage(string text)
        {
            if (text.IndexOf('@', 1) != -1)
            {
                int endIndex = text.IndexOf('@', 1);
                String playerToWhisper = text.Substring(1, endIndex - 1);
                text = text.Substring(endIndex + 1, text.Length - (endIndex + 1));
                if (!string.IsNullOrEmpty(text))
                {
                    if (ChatService != null && ChatService.IsConnected())
                    {
                        _chatUi.ServiceIsActive(true, false);
                        var chatMessage = new ChatMessage(SettlementService.GetKingdomName(), ClientSingleton.Instance.SwearFilter.CensorText(text), SettlementService.GetUserId(), KotrContext.Instance.DateTimeFactory.UtcTimestamp(KotrContext.Instance.DateTimeFactory.UtcNow));
                        ChatService.GetChannel(ChatService.PrivateMessageChannelString).SendMessage(chatMessage, playerToWhisper);
                    }
                    else
                    {
                        Logger.LogUi(LogLevel.ERROR, "Chat Server is null or not connected");
                        _chatUi.ServiceIsActive(false, false);
                    }
                }
            }
            else
            {
                OnSubmitChatMessage(text);
            }
        }

        private void OnSubmitCommand(string text)
        {

        }

        private void TriggerReconnectionAttempt()
        {
            // Runs Reconnect on the context's shared coroutine starter.
            KotrContext.Instance.CoroutineStarter.StartCoroutine(Reconnect());
        }

        /// <summary>
        /// Waits ChatRetryInterval seconds, then asks the context to reconnect. The flag is cleared
        /// before ReconnectChat so a later disconnect can schedule another attempt.
        /// </summary>
        private IEnumerator Reconnect()
        {
            if (!_reconnecting)
            {
                _reconnecting = true;
                Logger.LogCommand(LogLevel.DEBUG, "Waiting for reconnection to chat");
                yield return new UnityEngine.WaitForSeconds((float)KotrContext.Instance.ChatRetryInterval);
                _reconnecting = false;
                KotrContext.Instance.ReconnectChat();
            }
        }

        public void ForceReconnect()
        {
            KotrContext.Instance.ForceReconnect();
        }

        /// <summary>
        /// Order matters: connection state is handled first, and the method returns early while
        /// disconnected, so no channel is read until the service reports connected again.
        /// </summary>
        public override void PeriodicUpdate()
        {
            base.PeriodicUpdate();

            //Checks if the ChatService is valid and connected now.
            //Sets up any necessary stuff after reconnecting.
            if (ChatService != null && ChatService.IsConnected())
            {
                // First connected update after a disconnect or after construction. The screen is
                // emptied and history is requested so it is rebuilt from the server, and the
                // context's retry counter is reset.
                if (_isWaitingForReconnect)
                {
                    _chatUi.ServiceIsActive(true,false);
                    _chatUi.ClearChatMessages();
                    GetHistory();
                    
                    KotrContext.Instance.ResetConnectionAttempts();
                    _isWaitingForReconnect = false;
                }
            }
            else
            {
                // A reconnect is scheduled only when the service exists and is not already
                // reconnecting; with a null service the method just returns.
                if (ChatService != null && !ChatService.IsReconnecting)
                {
                    _chatUi.ServiceIsActive(false,false);
                    Logger.LogUi(LogLevel.WARN, "ChatScreenMediator::PeriodicUpdate -- Chat is disconnected - attempting to reconnect!");
                    TriggerReconnectionAttempt();
                    _isWaitingForReconnect = true;
                }
                return;
            }

            //Regional Chat
            var newMessages = ChatService.GetChannel(_chatChannelName).GetNewMessages();
            var receivedRegionalChatActions = new List<ChatAction>(newMessages.Count);
            if (newMessages.Count > 0)
            {
                foreach (var message in newMessages)
                {
                    try
                    {
                        // Only add messages of people we aren't muting
                        if (!ClientSingleton.Instance.ChatMuteList.Contains(message.CrestId.Value))
                        {
                            receivedRegionalChatActions.Add(new ChatAction(message.Username.Value, SettlementService.GetKingdomName(), message.CrestId.Value, message.ServerTimestamp.HasValue ? message.ServerTimestamp.Value : -1, message.Message.Value, SettlementService.GetRaceId()));
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.LogUi(LogLevel.WARN, string.Format("Unable to create ChatAction for reason {0}", e.ToString()));
                    }
                }

                // Sorts ascending by server timestamp. Any pair involving a missing (-1) timestamp
                // compares as equal and is logged.
                receivedRegionalChatActions.Sort((ChatAction c1, ChatAction c2) =>
                {
                    if (c1.ServerTimestamp < 0 || c2.ServerTimestamp < 0)
                    {
                        Logger.LogUi(LogLevel.ERROR, "Error sorting chat messages - server timestamp isn\'t set");
                        return 0;
                    }

                    return c1.ServerTimestamp.CompareTo(c2.ServerTimestamp);
                });
            }

            //Private messages
            newMessages = ChatService.GetChannel(ChatService.PrivateMessageChannelString).GetNewMessages();
            var receivedPrivateChatActions = new List<ChatAction>(newMessages.Count);
            if (newMessages.Count > 0)
            {
                foreach (var message in newMessages)
                {
                    // Only add messages of people we aren't muting
                    try
                    {
                        if (!ClientSingleton.Instance.ChatMuteList.Contains(message.CrestId.Value))
                        {
                            if (message.Username.Value == SettlementService.GetKingdomName())
                            {
                                if (message.Target != null && !string.IsNullOrEmpty(message.Target.Value))
                                {
                                    receivedPrivateChatActions.Add(new ChatAction(message.Username.Value, SettlementService.GetKingdomName(), message.CrestId.Value, message.ServerTimestamp.HasValue ? message.ServerTimestamp.Value : -1, "@" + message.Target.Value + "@" + message.Message.Value, SettlementService.GetRaceId(), true));                                          
                                }
                            }
                            else
                            {
                                receivedPrivateChatActions.Add(new ChatAction(message.Username.Value, SettlementService.GetKingdomName(), message.CrestId.Value, message.ServerTimestamp.HasValue ? message.ServerTimestamp.Value : -1, L10NUtils.Localize("chatscreen_at_you") + message.Message.Value, SettlementService.GetRaceId(), true));
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.LogUi(LogLevel.WARN, string.Format("Unable to create ChatAction for reason {0}", e.ToString()));
                    }
                }

                receivedPrivateChatActions.Sort((ChatAction c1, ChatAction c2) =>
                {
                    if (c1.ServerTimestamp < 0 || c2.ServerTimestamp < 0)
                    {
                        Logger.LogUi(LogLevel.ERROR, "Error sorting chat messages - server timestamp isn\'t set");
                        return 0;
                    }

                    return c1.ServerTimestamp.CompareTo(c2.ServerTimestamp);
                });
            }

            //global chat
            newMessages = ChatService.GetChannel(_globalChatChannelName).GetNewMessages();
            var receivedGlobalChatActions = new List<ChatAction>(newMessages.Count);
            if (newMessages.Count > 0)
            {
                foreach (var message in newMessages)
                {
                    try
                    {
                        // Only add messages of people we aren't muting
                        if (!ClientSingleton.Instance.ChatMuteList.Contains(message.CrestId.Value))
                        {
                            receivedGlobalChatActions.Add(new ChatAction(message.Username.Value, SettlementService.GetKingdomName(), message.CrestId.Value, message.ServerTimestamp.HasValue ? message.ServerTimestamp.Value : -1, message.Message.Value, SettlementService.GetRaceId()));
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.LogUi(LogLevel.WARN, string.Format("Unable to create ChatAction for reason {0}", e.ToString()));
                    }
                }

                receivedGlobalChatActions.Sort((ChatAction c1, ChatAction c2) =>
                {
                    if (c1.ServerTimestamp < 0 || c2.ServerTimestamp < 0)
                    {
                        Logger.LogUi(LogLevel.ERROR, "Error sorting chat messages - server timestamp isn\'t set");
                        return 0;
                    }

                    return c1.ServerTimestamp.CompareTo(c2.ServerTimestamp);
                });
            }

            // Checked on every update so that joining or leaving an alliance is noticed. Leaving
            // takes effect at once. Joining completes asynchronously in AllianceInfoCallback, so a
            // new alliance channel is read only on a later update.
            RequestAllianceChat();

            //alliance chat
            var receivedAllianceChatActions = new List<ChatAction>(newMessages.Count);
            if (!string.IsNullOrEmpty(_allianceChannelName))
            {
                newMessages = ChatService.GetChannel(_allianceChannelName).GetNewMessages();

                if (newMessages.Count > 0)
                {
                    foreach (var message in newMessages)
                    {
                        try
                        {
                            // Only add messages of people we aren't muting
                            if (!ClientSingleton.Instance.ChatMuteList.Contains(message.CrestId.Value))
                            {
                                receivedAllianceChatActions.Add(new ChatAction(message.Username.Value, SettlementService.GetKingdomName(), message.CrestId.Value, message.ServerTimestamp.HasValue ? message.ServerTimestamp.Value : -1, message.Message.Value, SettlementService.GetRaceId()));
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.LogUi(LogLevel.WARN, string.Format("Unable to create ChatAction for reason {0}", e.ToString()));
                        }
                    }

                    receivedAllianceChatActions.Sort((ChatAction c1, ChatAction c2) =>
                    {
                        if (c1.ServerTimestamp < 0 || c2.ServerTimestamp < 0)
                        {
                            Logger.LogUi(LogLevel.ERROR, "Error sorting chat messages - server timestamp isn\'t set");
                            return 0;
                        }

                        return c1.ServerTimestamp.CompareTo(c2.ServerTimestamp);
                    });
                }
            }


            // The screen is updated only when at least one of the four batches has entries.
            if (receivedRegionalChatActions.Count > 0 ||
                receivedPrivateChatActions.Count > 0 ||
                receivedAllianceChatActions.Count > 0 ||
                receivedGlobalChatActions.Count > 0)
            {
                _chatUi.UpdateChatMessages(receivedRegionalChatActions, receivedAllianceChatActions, receivedGlobalChatActions, receivedPrivateChatActions);
            }

            //update chatEntry timers
            var deltaTicks = -ChatService.ServerTimeDeltaTicks;
            foreach (var chatEntry in _chatUi.ChatEntries)
            {
                var passedTicks = KotrContext.Instance.DateTimeFactory.UtcNow.Ticks - (chatEntry.ServerTimestamp + deltaTicks);
                CustomTimeSpan timeSpan = CustomTimeSpan.FromTicks(passedTicks);
                chatEntry.UpdateTime(timeSpan.TotalMilliseconds);
            }
        }

        public override void RegisterEvents()
        {
            base.RegisterEvents();
            // Relocating the kingdom tile can move it into another region, which uses a different
            // regional channel.
            AddContextHandler("RELOCATE_KINGDOM_TILE_RESPONSE", HandleSetTileResponse);
        }

        private void HandleSetTileResponse(Belvevik.RoboPuppy.Event evt)
        {
            // Only a real region change switches channels; a move within the same region keeps the
            // current channel and its messages.
            if(WorldMapService.GetOurRegionId() != _originalRegionId)
            {
                _originalRegionId = WorldMapService.GetOurRegionId();
                _chatUi.RegionId = _originalRegionId;
                var newRegion = WorldMapService.GetOurRegion();
                ChangeChatChannel(string.Format("region_{0}_{1}", newRegion.X, newRegion.Y));
            }
        }
      
        /// <summary>
        /// Joins the regional channel, the alliance channel when known and the global channel. It
        /// then requests history for those and for the private channel, which is not joined here.
        /// It does nothing while disconnected; PeriodicUpdate calls it again once connected.
        /// </summary>
        public void GetHistory()
        {
            if (ChatService != null && ChatService.IsConnected())
            {
                ChatService.ConnectToChannel(_chatChannelName);
                if (!string.IsNullOrEmpty(_allianceChannelName))
                {
                    ChatService.ConnectToChannel(_allianceChannelName);
                    ChatService.GetChannel(_allianceChannelName).RequestHistory();
                }
                ChatService.ConnectToChannel(_globalChatChannelName);
                ChatService.GetChannel(_globalChatChannelName).RequestHistory();
                ChatService.GetChannel(_chatChannelName).RequestHistory();
                ChatService.GetChannel(ChatService.PrivateMessageChannelString).RequestHistory();  
            }
        }

        private void MaxRetriesReached()
        {
            // Called by the context when retries are exhausted. The screen is marked inactive with
            // its second flag set, unlike the disconnect path in PeriodicUpdate.
            _chatUi.ServiceIsActive(false, true);
        }

        public override void OnDestroy()
        {
            KotrContext.OnMaxRetriesDelegate -= MaxRetriesReached;
            KotrContext.OnRetryNeededDelegate -= TriggerReconnectionAttempt;
            base.OnDestroy();
        }

        /// <summary>
        /// Leaves the old regional channel, empties the screen, then rebuilds every channel's
        /// history through GetHistory under the new name. ChatService must be non-null here,
        /// because this path has no null check.
        /// </summary>
        public void ChangeChatChannel(string newChannelName)
        {
            ChatService.LeaveChannel(_chatChannelName);
            _chatUi.ClearChatMessages();
            _chatChannelName = newChannelName;
            GetHistory();
        }


        /// <summary>
        /// Joins only when an alliance id is given and our user id is among the members. Otherwise
        /// the channel stays unset, and RequestAllianceChat asks again on the next update.
        /// </summary>
        private void AllianceInfoCallback(string allianceId, AllianceInfo info)
        {
            if (!string.IsNullOrEmpty(allianceId) 
                && info != null 
                && info.Members.Contains(KotrContext.Instance.Model.Kingdom.UserId))
            {
                _allianceChannelName = "a:" + allianceId;
                Logger.LogUi(LogLevel.DEBUG, "joining alliance chat: " + _allianceChannelName);
                ChatService.ConnectToChannel(_allianceChannelName);
                if (!s_allianceHistoryRequested)
                {
                    ChatService.GetChannel(_allianceChannelName).RequestHistory();
                    s_allianceHistoryRequested = true;
                }
                _chatUi.AllianceChatActivated();
                _chatUi.AllianceName = info.Name;
            }
        }

        /// <summary>
        /// Compares the joined channel with "a:" plus the kingdom's current alliance, so alliance
        /// 42 yields "a:42". With no alliance, the channel is left, the static history flag is
        /// reset and the name is cleared to null. Otherwise alliance info is requested and
        /// AllianceInfoCallback does the join.
        /// </summary>
        private void RequestAllianceChat()
        {
            var kingdomInfo = new Belvevik.Kotr.Model.KingdomInfo.KingdomInfo();
            SettlementService.GetOurKingdomInfo(ref kingdomInfo);
            if (_allianceChannelName != "a:" + kingdomInfo.Alliance)
            {
                if (string.IsNullOrEmpty(kingdomInfo.Alliance))
                {
                    _chatUi.AllianceName = string.Empty;
                    _chatUi.AllianceChatDisabled();
                    if (!string.IsNullOrEmpty(_allianceChannelName))
                    {
                        Logger.LogUi(LogLevel.DEBUG, "leaving alliance chat: " + _allianceChannelName);
                        ChatService.LeaveChannel(_allianceChannelName);
                    }
                    _allianceChannelName = string.Empty;
                    s_allianceHistoryRequested = false;
                    _allianceChannelName = null;
                }
                else
                {
                    AllianceInfoService.Request(kingdomInfo.Alliance, new InfoRecievedCallback<AllianceInfo>(AllianceInfoCallback), false);
                }
            }
        }
   
        /// <summary>
        /// The mute list is keyed by the sender's CrestId, which PeriodicUpdate checks; the
        /// Contains check keeps each id in the list only once.
        /// </summary>
        public void MutePlayer(string playerId)
        {
            if (!ClientSingleton.Instance.ChatMuteList.Contains(playerId))
            {
                ClientSingleton.Instance.ChatMuteList.Add(playerId);
            }
        }
    }
}
