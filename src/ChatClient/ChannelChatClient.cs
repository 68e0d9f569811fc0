/*
 * Tracks the channels a chat connection has joined and the sessions in each, on top of a realtime
 * connection base class. Incoming sequenced packets are filtered by sequence number, and chat-kind
 * packets are dispatched by channel kind to handlers. Those handlers update the channel map and
 * queue join, leave, session-list or message events. Public calls check the connection state and
 * the message size before writing outgoing chat packets. The channel dictionary is shared between
 * packet handlers and public calls, and the public calls and several handlers take the base
 * class's syncLock around it. Subscriber callbacks are never invoked inline; they are wrapped in
 * actions passed to EnqueueAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALVOVEL.Realtime;
using ServiceTypes;

namespace ChatClient
{
    class ChannelChatClient : ChatClient.RealtimeConnection
    {
        /// <summary>
        /// Keyed by the server's ChannelId. The ChannelType of an entry comes from the join args
        /// stored in its ChannelState, so any lookup by type is a linear scan. Connect refuses a
        /// new join once two entries exist.
        /// </summary>
        private readonly Dictionary<ChannelId, ChannelState> channels;
        /// <summary>
        /// Public delegate fields that subscribers assign directly. They stay null when nobody
        /// subscribes, and the Raise methods check for null when the queued action runs.
        /// </summary>
        public ChatEventHandler ChatMessageReceived = null;
        public NotificationEventHandler NotificationReceived = null;
        public WhisperEventHandler WhisperReceived = null;
        public GlobalChatEventHandler GlobalChatReceived = null;
        public RecentChatLogsEventHandler RecentChatLogsReceived = null;

        /// <summary>
        /// Passes ServiceType.Chat to the base connection and starts with an empty channel map.
        /// </summary>
        public ChannelChatClient() : base(ServiceType.Chat)
        {
            channels = new Dictionary<ChannelId, ChannelState>();
            ChatMessageReceived = null;
            NotificationReceived = null;
            WhisperReceived = null;
            GlobalChatReceived = null;
            RecentChatLogsReceived = null;
        }

        /// <summary>
        /// Returns the first channel whose stored type matches, in dictionary enumeration order. On
        /// a miss the out value is ChannelId.None and the result is false.
        /// </summary>
        bool TryGetChannelId(ChannelType channelType, out ChannelId channelId)
        {
            foreach (var obj in channels)
            {
                if (obj.Value.GetChannelType() == channelType)
                {
                    channelId = obj.Key;
                    return true;
                }
            }

            channelId = ChannelId.None;
            return false;
        }

        bool TryGetChannelType(ChannelId channelId, out ChannelType channelType)
        {
            // Assigned before the key check so the out parameter is defined, as None, when the
            // channel is unknown.
            channelType = ChannelType.None;
            if (!channels.ContainsKey(channelId))
            {
                return false;
            }

            channelType = channels[channelId].GetChannelType();
            return true;
        }

        bool TryGetChannelState(ChannelId channelId, out ChannelState channelState)
        {
            if (channels.ContainsKey(channelId))
            {
                channelState = channels[channelId];
                return true;
            }

            channelState = null;
            return false;
        }

        /// <summary>
        /// Resolves the type to an id by scanning, then indexes the map with that id. The id is
        /// known to exist at that point, so the indexer cannot throw.
        /// </summary>
        bool TryGetChannelStateByType(ChannelType channelType, out ChannelState channelState)
        {
            ChannelId channelId = ChannelId.None;
            if (TryGetChannelId(channelType, out channelId))
            {
                channelState = channels[channelId];
                return true;
            }

            channelState = null;
            return false;
        }

        /// <summary>
        /// On failure this yields localSession instead of null. HandleChatMessage relies on that: a
        /// failed chat from an unknown session is reported with the local session as its sender.
        /// </summary>
        bool TryGetSession(ChannelId channelId, SessionId sessionId, out SessionInfo session)
        {
            if (!channels.ContainsKey(channelId))
            {
                session = localSession;
                return false;
            }

            if (!channels[channelId].GetSessions().TryGetValue(sessionId, out session))
            {
                session = localSession;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Keeps one entry per session id and one per nickname. Example: the map holds id 7 as "A"
        /// and id 7 arrives as "B"; a leave event is queued for "A", the entry is removed, and the
        /// new one is added. If instead "A" sits under id 3 and id 9 arrives as "A", the id 3 entry
        /// is dropped silently. An unknown channel goes to HandleError, which disconnects.
        /// </summary>
        void AddOrUpdateSession(ChannelId channelId, SessionInfo session)
        {
            if (!channels.ContainsKey(channelId))
            {
                HandleError(ErrorInfo.From(ErrorCodeMatch.Disconnect, ErrorCodeMatch.InvalidChannel, "unknown channel info"));
                return;
            }

            SessionInfo existing;
            if (channels[channelId].GetSessions().TryGetValue(session.SessionId, out existing))
            {
                if (!existing.NickName.Equals(session.NickName))
                {
                    QueueLeaveChannel(new LeaveChannelEventArgs()
                    {
                        channelType = channels[channelId].GetChannelType(),
						Session = existing
                    });
                }

                // The old entry must be removed before the Add below, because Dictionary.Add
                // throws on a key that already exists.
                channels[channelId].GetSessions().Remove(existing.SessionId);
            }
            else
            {
                // When no nickname matches, FirstOrDefault returns a default KeyValuePair whose
                // Value is null, which the null check below handles.
                existing = channels[channelId].GetSessions().FirstOrDefault(x => 
					x.Value.NickName == session.NickName).Value;
                if (existing != null)
                {
                    if (existing.NickName.Equals(session.NickName))
                    {
                        channels[channelId].GetSessions().Remove(existing.SessionId);
                    }
                }
            }

            channels[channelId].GetSessions().Add(session.SessionId, session);
        }

        /// <summary>
        /// Removes the entry only when the stored nickname equals the one given. The result is
        /// false for an unknown channel, an unknown session or a nickname mismatch.
        /// </summary>
        bool RemoveSession(ChannelId channelId, SessionId sessionId, string nickName)
        {
            if (TryGetChannelState(channelId, out var channelState))
            {
                return channelState.RemoveSessionIfNickMatches(sessionId, nickName);
            }

            return false;
        }

        /// <summary>
        /// Raises events and then tears down the connection, all under syncLock. With no channel,
        /// or an empty map, one failed join event is queued, typed from joinArgs or None when
        /// joinArgs is null. Otherwise one leave event carrying the error is queued per channel.
        /// The events are queued before channels.Clear so the loop still sees every channel.
        /// connectFailed is set only for a non-success category, so a Success-category reset leaves
        /// it unchanged.
        /// </summary>
        internal override void HandleError(ErrorInfo error, bool raiseEvents = true, bool reconnect = false)
        {
            lock (syncLock)
            {
                if (raiseEvents)
                {
                    if (!IsInChannel())
                    {
                        QueueJoinChannel(new JoinChannelEventArgs()
						{
							ErrInfo = error,
							Session = SessionInfo.Local,
							channelType = null == joinArgs ? ChannelType.None : joinArgs.ChannelType
						});
                    }
                    else if (!(channels.Count > 0)) 
                    {
						QueueJoinChannel(new JoinChannelEventArgs()
						{
							ErrInfo = error,
							Session = SessionInfo.Local,
							channelType = null == joinArgs ? ChannelType.None : joinArgs.ChannelType
						});
                    }
                    else
                    {
                        foreach (var obj in channels)
                        {
                            QueueLeaveChannel(new LeaveChannelEventArgs()
                            {
                                ErrInfo = error,
                                Session = localSession,
                                channelType = obj.Value.GetChannelType()
                            });
                        }
                    }
                }

                isErrorHandled = true;
                Disconnect();
                channels.Clear();
                if (error.Category != ErrorCodeMatch.Success)
                {
                    connectFailed = true;
                }
            }
        }

        /// <summary>
        /// The keepSession argument is ignored; the base reset always runs with false.
        /// </summary>
        internal override void ResetConnection(bool keepSession = false)
        {
            lock (syncLock)
            {
                base.ResetConnection(false);
            }
        }

        /// <summary>
        /// Disconnects without raising per-channel events (raiseEvents is false), then queues a
        /// single success leave event for the requested type. The session reported is
        /// SessionInfo.Local when no local session has been set yet.
        /// </summary>
        void ResetChannelCore(ChannelType channelType)
        {
            lock (syncLock)
            {
                HandleError(ErrorInfo.From(ErrorCodeMatch.Success, ErrorCodeMatch.Disconnect), false);
                QueueLeaveChannel(new LeaveChannelEventArgs()
                {
                    ErrInfo = ErrorInfo.From(ErrorCodeMatch.Success, ErrorCodeMatch.Disconnect),
                    channelType = channelType,
                    Session = ReferenceEquals(this.localSession, SessionInfo.None)
						? SessionInfo.Local
						: this.localSession
                });
            }
        }

        /// <summary>
        /// Throws unless the connection is Open. A joined channel of that type gets a leave packet,
        /// and its entry is removed later, when the server's leave inform reaches HandleLeave. When
        /// the type is not joined but other channels are, a success leave event is queued locally
        /// with no packet. With no channels at all the whole connection is reset.
        /// </summary>
        void LeaveChannelCore(ChannelType channelType)
        {
            lock (syncLock)
            {
                if (!(state == ConnectionState.ConnectionState.Open))
                {
                    throw new Exception("Not connected (0).");
                }

                ChannelId channelId;
                if (TryGetChannelId(channelType, out channelId))
                {
                    SendLeavePacket(channelId);
                }
                else
                {
                    if (channels.Count > 0)
                    {
                        QueueLeaveChannel(new LeaveChannelEventArgs()
                        {
                            ErrInfo = ErrorInfo.Success,
                            channelType = channelType,
                            Session = localSession
                        });
                        return;
                    }

                    ResetChannelCore(ChannelType.None);
                }
            }
        }

        /// <summary>
        /// Returns 0 both for an empty channel and for a type that is not joined.
        /// </summary>
        int GetSessionCountCore(ChannelType channelType)
        {
            lock (syncLock)
            {
                ChannelState channelState;
                if (TryGetChannelStateByType(channelType, out channelState))
                {
                    return channelState.GetSessionCount();
                }

                return 0;
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when the type is not joined, so callers must check.
        /// Otherwise it returns a fresh copy of the session values.
        /// </summary>
        List<SessionInfo> GetSessionListCore(ChannelType channelType)
        {
            lock (syncLock)
            {
                ChannelState channelState;
                if (TryGetChannelStateByType(channelType, out channelState))
                {
                    return channelState.GetSessionList();
                }

                return null;
            }
        }

        /// <summary>
        /// Checks run in order: connection open, size, then channel. An exception thrown inside the
        /// lock releases it on unwind.
        /// </summary>
        void SendChatCore(string message, ChannelType channelType)
        {
            lock (syncLock)
            {
                if (!(state == ConnectionState.ConnectionState.Open))
                {
                    throw new Exception("Not connected. (0)");
                }

                // The UTF-8 byte count is compared with twice MaxChatLength. With a limit of 100,
                // a 200-byte message passes and a 201-byte one throws. A null message makes
                // GetBytes throw ArgumentNullException.
                if (System.Text.Encoding.UTF8.GetBytes(message).Length > Config.ProtocolLimits.MaxChatLength * 2)
                {
                    throw new Exception(string.Format("Maximum chat size is {0} byte.", 
						Config.ProtocolLimits.MaxChatLength));
                }

                ChannelId channelId;
                // A message for a channel type that is not joined fails here, after the size check
                // has already passed.
                if (!TryGetChannelId(channelType, out channelId))
                {
                    throw new Exception("Not connected. (1)");
                }

                SendChatPacket(message, channelId);
            }
        }

        /// <summary>
        /// Needs no joined channel, only an open connection. The nickname is written as given,
        /// without any check.
        /// </summary>
        void SendWhisperCore(string nickName, string message)
        {
            lock (syncLock)
            {
                if (!(state == ConnectionState.ConnectionState.Open))
                {
                    throw new Exception("Not connected.");
                }

                // Same doubled UTF-8 byte limit as chat, based on MaxWhisperLength.
                if (System.Text.Encoding.UTF8.GetBytes(message).Length > 
					Config.ProtocolLimits.MaxWhisperLength * 2)
                {
                    throw new Exception(string.Format("Maximum chat size is {0} byte.", 
						Config.ProtocolLimits.MaxWhisperLength));
                }

                SendWhisperPacket(nickName, message);
            }
        }

        /// <summary>
        /// Needs only an open connection; the size limit is twice MaxGlobalChatLength in UTF-8
        /// bytes.
        /// </summary>
        void SendGlobalChatCore(string message)
        {
            lock (syncLock)
            {
                if (!(state == ConnectionState.ConnectionState.Open))
                {
                    throw new Exception("Not connected.");
                }

                if (System.Text.Encoding.UTF8.GetBytes(message).Length > 
					Config.ProtocolLimits.MaxGlobalChatLength * 2)
                {
                    throw new Exception(string.Format("Maximum chat size is {0} byte.", 
						Config.ProtocolLimits.MaxGlobalChatLength));
                }

                SendGlobalChatPacket(message);
            }
        }

        /// <summary>
        /// Reads the sequence number, session id and packet kind in that order, matching the wire
        /// layout. A packet whose sequence is below lastReceivedSeq is dropped but still reported
        /// as handled; an equal sequence is processed. Only the Chat kind is dispatched. The
        /// handler's result is ignored, and the method returns true after recording the sequence.
        /// </summary>
        internal override bool HandleSequencedPacket(Messages2.MessageBuffer packet)
        {
            uint seq = packet.ReadUInt32();
            var sessionId = packet.ReadSessionId();
            var kind = packet.ReadPacketKind();

            if (seq < lastReceivedSeq)
            {
                return true;
            }

            switch (kind)
            {
                case Status.PacketKind.System:
                    break;
                case Status.PacketKind.Chat:
                    HandleInform(sessionId, packet);
                    break;
                case Status.PacketKind.Match:
                    break;
            }

            // Recorded even when HandleInform returned false. If HandleInform throws for an
            // unknown kind, this line is skipped and the sequence is not advanced.
            SetLastReceivedSeq(seq);
            return true;
        }

        /// <summary>
        /// Routes on the channel kind read next from the buffer. Both leave kinds share
        /// HandleLeave, and an unlisted kind throws NotSupportedException.
        /// </summary>
        bool HandleInform(SessionId sessionId, Messages2.MessageBuffer packet)
        {
            var channelKind = packet.ReadChannelKind();

            switch (channelKind)
            {
                case Lobby.ChannelKind.JoinNew:
                    return HandleJoinNew(packet);
                case Lobby.ChannelKind.JoinOther:
                    return HandleJoinOther(packet);
                case Lobby.ChannelKind.LeaveOwner:
                    return HandleLeave(packet);
                case Lobby.ChannelKind.LeaveOther:
                    return HandleLeave(packet);
                case Lobby.ChannelKind.OnlineOther:
                    return HandleSessionOnline(packet);
                case Lobby.ChannelKind.Notification:
                    return HandleNotification(packet);
                case Lobby.ChannelKind.ChatMessage:
                    return HandleChatMessage(sessionId, packet);
                case Lobby.ChannelKind.WhisperMessage:
                    return HandleWhisperMessage(packet);
                case Lobby.ChannelKind.GlobalChatMessage:
                    return HandleGlobalChatMessage(packet);
                case Lobby.ChannelKind.RecentChatLogs:
                    return HandleRecentChatLogs(packet);
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Replaces any existing entry for the channel id with a new ChannelState built from the
        /// current joinArgs. The channel's type therefore comes from the args of the most recent
        /// Connect. Then it reads count pairs, nickname before session id, and queues the session
        /// list. A zero or negative count adds no sessions.
        /// </summary>
        bool HandleJoinNew(Messages2.MessageBuffer packet)
        {
            ChannelId channelId = packet.ReadChannelId();
            short count = packet.ReadInt16();
            lock (syncLock)
            {
                if (channels.ContainsKey(channelId))
                {
                    channels.Remove(channelId);
                }

                channels.Add(channelId, new ChannelState(joinArgs));
            }

            // This loop runs outside syncLock. Each session is marked remote unless its id equals
            // the local session's id.
            for (int i = 0; i < count; i++)
            {
                var nickName = packet.ReadString();
                var sessionId = packet.ReadSessionId();
                AddOrUpdateSession(channelId, new SessionInfo(sessionId, nickName, localSession.SessionId != sessionId));
            }

            QueueSessionListInChannel(new SessionListInChannelEventArgs()
            {
                ErrInfo = ErrorInfo.Success,
                channelType = channels[channelId].GetChannelType(),
                SessionList = channels[channelId].GetSessionList()
            });
            return true;
        }

        /// <summary>
        /// Ignored until a local session exists, and ignored for an unknown channel. A success here
        /// adds the joiner and queues a join event. It also clears isConnectPending and any earlier
        /// connectFailed, which completes a pending connect.
        /// </summary>
        bool HandleJoinOther(Messages2.MessageBuffer packet)
        {
            var channelId = packet.ReadChannelId();
            var nickName = packet.ReadString();
            var sessionId = packet.ReadSessionId();

            lock (syncLock)
            {
                if (ReferenceEquals(localSession, SessionInfo.None))
                {
                    return false;
                }

                if (!TryGetChannelState(channelId, out var channelState))
                {
                    return false;
                }

                SessionInfo session = new SessionInfo(sessionId, nickName, localSession.SessionId != sessionId);
                AddOrUpdateSession(channelId, session);
                QueueJoinChannel(new JoinChannelEventArgs()
                {
                    ErrInfo = ErrorInfo.Success,
                    channelType = channelState.GetChannelType(),
                    Session = session
                });
                isConnectPending = false;
                if (connectFailed)
                {
                    connectFailed = false;
                }
            }

            return true;
        }

        /// <summary>
        /// The packet's session must already be in the channel map, or the leave is ignored. When
        /// the leaving session equals localSession, the whole channel entry is dropped and
        /// isErrorHandled is set. For another session, a nickname equal to the local one causes the
        /// leave to be ignored. Removal also requires the packet's nickname to match the stored
        /// one.
        /// </summary>
        bool HandleLeave(Messages2.MessageBuffer packet)
        {
            var channelId = packet.ReadChannelId();
            var nickName = packet.ReadString();
            var sessionId = packet.ReadSessionId();

            if (!TryGetSession(channelId, sessionId, out var session))
            {
                return false;
            }

            if (!TryGetChannelType(channelId, out var channelType))
            {
                return false;
            }

            if (session.Equals(localSession))
            {
                channels.Remove(channelId);
                isErrorHandled = true;
            }
            else
            {
                if (session.NickName.Equals(localSession.NickName))
                {
                    return false;
                }

                if (!RemoveSession(channelId, sessionId, nickName))
                {
                    return false;
                }
            }

            // Reports the stored session, not one built from the packet fields.
            QueueLeaveChannel(new LeaveChannelEventArgs()
            {
                ErrInfo = ErrorInfo.Success,
                channelType = channelType,
                Session = session
            });
            return true;
        }

        /// <summary>
        /// Only queues an event with a SessionReconnect detail; the session map is left unchanged.
        /// Packets for unknown channels are dropped.
        /// </summary>
        bool HandleSessionOnline(Messages2.MessageBuffer packet)
        {
            var channelId = packet.ReadChannelId();
            var nickName = packet.ReadString();
            var sessionId = packet.ReadSessionId();

            if (!TryGetChannelType(channelId, out var channelType))
            {
                return false;
            }

            QueueSessionOnline(new SessionOnlineEventArgs()
            {
                ErrInfo = ErrorInfo.From(ErrorCodeMatch.Success, ErrorCodeMatch.SessionReconnect, "Session Reconnect"),
                channelType = channelType,
                Session = new SessionInfo(sessionId, nickName, sessionId != localSession.SessionId)
            });
            return true;
        }

        /// <summary>
        /// Builds the offline session with the remote flag always true and queues an event typed
        /// from the channel. Unknown channels return false.
        /// </summary>
        bool HandleSessionOffline(Messages2.MessageBuffer packet)
        {
            var channelId = packet.ReadChannelId();
            var nickName = packet.ReadString();
            var sessionId = packet.ReadSessionId();

            if (!TryGetChannelType(channelId, out var channelType))
            {
                return false;
            }

            QueueSessionOffline(new SessionOfflineEventArgs()
            {
                ErrInfo = ErrorInfo.From(ErrorCodeMatch.SessionOffline, "Session Disconnect (1)"),
                channelType = channelType,
                Session = new SessionInfo(sessionId, nickName, true)
            });
            return true;
        }

        /// <summary>
        /// Consumes an error code, a reason and a channel-info list from the buffer and returns
        /// true without raising anything.
        /// </summary>
        bool HandleChatChannelList(SessionInfo session, Messages2.MessageBuffer packet)
        {
            ErrorCodeMatch errorCode = packet.ReadErrorCode();
            string reason = packet.ReadString();
            List<ChatChannelInfo> channelInfos = packet.ReadChatChannelInfoList();
            return true;
        }

        /// <summary>
        /// Nickname and message are read only on success, because a failed reply carries neither.
        /// An unknown channel is dropped; if it also carries an error, HandleError disconnects. The
        /// sender is resolved from the map. On success, an unknown id is added, and a known id with
        /// a new nickname is replaced. Example: id 5 stored as "A" and arriving as "B" removes "A"
        /// and adds "B".
        /// </summary>
        bool HandleChatMessage(SessionId sessionId, Messages2.MessageBuffer packet)
        {
            ErrorCodeMatch errorCode = packet.ReadErrorCode();
            string reason = packet.ReadString();
            ChannelId channelId = packet.ReadChannelId();
            var nickName = string.Empty;
            var message = string.Empty;
            ErrorInfo error = null;
            if (errorCode == ErrorCodeMatch.Success)
            {
                error = ErrorInfo.Success;
                nickName = packet.ReadString();
                message = packet.ReadString();
            }
            else
            {
                // Both Category and Detail take the server's code, unlike the whisper and global
                // handlers, which fix Detail.
                error = new ErrorInfo();
                error.Category = errorCode;
                error.Detail = errorCode;
                error.Reason = reason;
                error.SocketErrorCode = System.Net.Sockets.SocketError.Success;
            }

            if (!TryGetChannelState(channelId, out ChannelState channelState))
            {
                if (errorCode != ErrorCodeMatch.Success)
                {
                    HandleError(ErrorInfo.From(errorCode, ErrorCodeMatch.InvalidOperation, reason));
                }

                return false;
            }

            // When the lookup fails on an error reply, neither branch runs and sender stays the
            // localSession fallback from TryGetSession.
            if (!TryGetSession(channelId, sessionId, out SessionInfo sender) && errorCode == ErrorCodeMatch.Success)
            {
                sender = new SessionInfo(sessionId, nickName, !localSession.NickName.Equals(nickName));
                AddOrUpdateSession(channelId, sender);
            }
            else if (errorCode == ErrorCodeMatch.Success && sender.SessionId == sessionId)
            {
                if (!sender.NickName.Equals(nickName))
                {
                    RemoveSession(channelId, sender.SessionId, sender.NickName);
                    sender = new SessionInfo(sender.SessionId, nickName, !localSession.NickName.Equals(nickName));
                    AddOrUpdateSession(channelId, sender);
                }
            }

            // Raised even for failures, with an empty message and ErrInfo holding the server's
            // code and reason.
            RaiseChatMessage(new ChatEventArgs()
            {
                ErrInfo = error,
                Channel = channelState.GetChannelType(),
                From = sender,
                Message = message
            });
            return true;
        }

        /// <summary>
        /// Carries no error code or channel; both strings are passed straight to the notification
        /// event.
        /// </summary>
        bool HandleNotification(Messages2.MessageBuffer packet)
        {
            string subject = packet.ReadString();
            string message = packet.ReadString();

            RaiseNotification(new NotificationEventArgs()
            {
                Subject = subject,
                Message = message
            });
            return true;
        }

        /// <summary>
        /// Whisper packets carry nicknames only. From therefore uses session id 0 and To uses
        /// SessionId.None. From is marked remote when its nickname differs from the local one, and
        /// To is always marked remote. On failure all three strings stay empty and Detail is fixed
        /// to BannedChat, whatever the code.
        /// </summary>
        bool HandleWhisperMessage(Messages2.MessageBuffer packet)
        {
            ErrorCodeMatch errorCode = packet.ReadErrorCode();
            string reason = packet.ReadString();
            string senderNickName = "";
            string nickName = "";
            string message = "";
            ErrorInfo error = null;
            if (errorCode == ErrorCodeMatch.Success)
            {
                error = ErrorInfo.Success;
                senderNickName = packet.ReadString();
                nickName = packet.ReadString();
                message = packet.ReadString();
            }
            else
            {
                error = new ErrorInfo();
                error.Category = errorCode;
                error.Detail = ErrorCodeMatch.BannedChat;
                error.Reason = reason;
                error.SocketErrorCode = System.Net.Sockets.SocketError.Success;
            }

            RaiseWhisper(new WhisperEventArgs()
            {
                ErrInfo = error,
                From = new SessionInfo((SessionId)0u, senderNickName, senderNickName.CompareTo(localSession.NickName) != 0),
                To = new SessionInfo(SessionId.None, nickName, true),
                Message = message
            });

            return true;
        }

        /// <summary>
        /// Same shape as whispers without a recipient. A failure also gets Detail BannedChat, and
        /// the sender has session id 0.
        /// </summary>
        bool HandleGlobalChatMessage(Messages2.MessageBuffer packet)
        {
            ErrorCodeMatch errorCode = packet.ReadErrorCode();
            string reason = packet.ReadString();
            string senderNickName = "";
            string message = "";
            ErrorInfo error = null;
            if (errorCode == ErrorCodeMatch.Success)
            {
                error = ErrorInfo.Success;
                senderNickName = packet.ReadString();
                message = packet.ReadString();
            }
            else
            {
                error = new ErrorInfo();
                error.Category = errorCode;
                error.Detail = ErrorCodeMatch.BannedChat;
                error.Reason = reason;
                error.SocketErrorCode = System.Net.Sockets.SocketError.Success;
            }

            RaiseGlobalChat(new GlobalChatEventArgs()
            {
                ErrInfo = error,
                From = new SessionInfo((SessionId)0u, senderNickName, senderNickName.CompareTo(localSession.NickName) != 0),
                Message = message
            });
            return true;
        }

        /// <summary>
        /// An unknown channel is dropped before the entry count is read, so the rest of the buffer
        /// is left unread. On success a ushort count, up to 65535, is followed by nickname and
        /// message pairs. On failure an empty list is raised with Detail InvalidSession.
        /// </summary>
        bool HandleRecentChatLogs(Messages2.MessageBuffer packet)
        {
            ErrorCodeMatch errorCode = packet.ReadErrorCode();
            string reason = packet.ReadString();
            ChannelId channelId = packet.ReadChannelId();

            if (!TryGetChannelType(channelId, out ChannelType channelType))
            {
                return false;
            }

            List<RecentChatLogsInfo> logInfos = new List<RecentChatLogsInfo>();
            ErrorInfo error = null;
            if (errorCode.Equals(ErrorCodeMatch.Success))
            {
                error = ErrorInfo.Success;
                ushort count = packet.ReadUInt16();
                if (count > 0)
                {
                    for (int cnt = 0; cnt < count; cnt++)
                    {
                        string nickName = packet.ReadString();
                        string message = packet.ReadString();

                        RecentChatLogsInfo logInfo = new RecentChatLogsInfo(nickName, message);
                        logInfos.Add(logInfo);
                    }
                }
            }
            else
            {
                error = new ErrorInfo();
                error.Category = errorCode;
                error.Detail = ErrorCodeMatch.InvalidSession;
                error.Reason = reason;
                error.SocketErrorCode = System.Net.Sockets.SocketError.Success;
            }

            RaiseRecentChatLogs(new RecentChatLogsEventArgs()
            {
                ErrInfo = error,
                Reason = reason,
                channelType = channelType,
                LogInfos = logInfos
            });
            return true;
        }

        /// <summary>
        /// Sets the mode to Chat first. With no channels it makes a full connection through
        /// ConnectInternal. Otherwise it joins one more channel on the open connection. That join
        /// is refused for a type already joined, for two channels already held, or for the same
        /// ChannelInDate as the joined channel. Success here means only that the join request was
        /// sent; the entry appears when HandleJoinNew runs.
        /// </summary>
        public override bool Connect(TcpClientJoinArgs args, out ErrorInfo error)
        {
            args.connectionMode = ServiceType.Chat;
            if (channels.Count == 0)
            {
                return ConnectInternal(args, out error);
            }

            if (TryGetChannelStateByType(args.ChannelType, out ChannelState channelState))
            {
                error = ErrorInfo.From(ErrorCodeMatch.AlreadyOnline, ErrorCodeMatch.AlreadyOnline, "Already Online (2)");
                return false;
            }

            if (channels.Count >= 2)
            {
                error = ErrorInfo.From(ErrorCodeMatch.AlreadyOnline, ErrorCodeMatch.AlreadyOnline, "Already Online (1)");
                return false;
            }

            // By this point the map holds exactly one entry, so FirstOrDefault returns it.
            ChannelState joinedChannel = channels.FirstOrDefault().Value;
            if (args.ChannelInDate.Equals(joinedChannel.GetChannelInDate()))
            {
                error = ErrorInfo.From(ErrorCodeMatch.AlreadyOnline, ErrorCodeMatch.AlreadyOnline, "Already Online (3)");
                return false;
            }

            // Must be set before the server's reply arrives, because HandleJoinNew builds the new
            // ChannelState from joinArgs.
            joinArgs = args.Clone() as TcpClientJoinArgs;
            SendJoinChannel(joinArgs.GroupName, 
				joinArgs.ChannelInDate);
            error = ErrorInfo.Success;
            return true;
        }

        /// <summary>
        /// The public members forward to the Core methods, which take syncLock and can throw for a
        /// closed connection, an oversized message or an unjoined channel.
        /// </summary>
        public void Leave(ChannelType channelType)
        {
            LeaveChannelCore(channelType);
        }

        public void ResetChannel(ChannelType channelType)
        {
            ResetChannelCore(channelType);
        }

        public int GetSessionCount(ChannelType channelType)
        {
            return GetSessionCountCore(channelType);
        }

        public List<SessionInfo> GetSessionList(ChannelType channelType)
        {
            return GetSessionListCore(channelType);
        }

        public void SendChat(string message, ChannelType channelType)
        {
            SendChatCore(message, channelType);
        }

        public void SendWhisper(string nickName, string message)
        {
            SendWhisperCore(nickName, message);
        }

        public void SendGlobalChat(string message)
        {
            SendGlobalChatCore(message);
        }

        /// <summary>
        /// Every outgoing packet starts with PacketKind.Chat, then the channel kind, then the
        /// payload fields. The server reads them in that order.
        /// </summary>
        void SendLeavePacket(ChannelId channelId)
        {
            Messages2.MessageBuffer packet = new Messages2.MessageBuffer();
            packet.Write(Status.PacketKind.Chat);
            packet.Write(Lobby.ChannelKind.LeaveChannel);
            packet.Write(channelId);
            SendPacket(packet);
        }

        void SendChatPacket(string message, ChannelId channelId)
        {
            Messages2.MessageBuffer packet = new Messages2.MessageBuffer();
            packet.Write(Status.PacketKind.Chat);
            packet.Write(Lobby.ChannelKind.SendChat);
            packet.Write(channelId);
            packet.Write(message);
            SendPacket(packet);
        }

        /// <summary>
        /// The target nickname goes before the message, and no channel id is written, so whispers
        /// are not tied to a joined channel.
        /// </summary>
        void SendWhisperPacket(string nickName, string message)
        {
            Messages2.MessageBuffer packet = new Messages2.MessageBuffer();
            packet.Write(Status.PacketKind.Chat);
            packet.Write(Lobby.ChannelKind.SendWhisper);
            packet.Write(nickName);
            packet.Write(message);
            SendPacket(packet);
        }

        void SendGlobalChatPacket(string message)
        {
            Messages2.MessageBuffer packet = new Messages2.MessageBuffer();
            packet.Write(Status.PacketKind.Chat);
            packet.Write(Lobby.ChannelKind.SendGlobalChat);
            packet.Write(message);
            SendPacket(packet);
        }

        /// <summary>
        /// The args are captured in the queued closure, and the subscriber field is read when the
        /// action runs rather than when it is queued. A subscriber attached before the queue drains
        /// still receives the event.
        /// </summary>
        void RaiseChatMessage(ChatEventArgs args)
        {
            EnqueueAction(delegate
            {
                if (ChatMessageReceived != null)
                {
                    ChatMessageReceived.Invoke(args);
                }
            });
        }

        void RaiseNotification(NotificationEventArgs args)
        {
            EnqueueAction(delegate
            {
                if (NotificationReceived != null)
                {
                    NotificationReceived.Invoke(args);
                }
            });
        }

        void RaiseWhisper(WhisperEventArgs args)
        {
            EnqueueAction(delegate
            {
                if (WhisperReceived != null)
                {
                    WhisperReceived.Invoke(args);
                }
            });
        }

        void RaiseGlobalChat(GlobalChatEventArgs args)
        {
            EnqueueAction(delegate
            {
                if (GlobalChatReceived != null)
                {
                    GlobalChatReceived.Invoke(args);
                }
            });
        }

        void RaiseRecentChatLogs(RecentChatLogsEventArgs args)
        {
            EnqueueAction(delegate
            {
                if (RecentChatLogsReceived != null)
                {
                    RecentChatLogsReceived.Invoke(args);
                }
            });
        }

        /// <summary>
        /// Holds the result of Clone on the join args, taken at construction, plus this channel's
        /// sessions keyed by session id. Type, server address and channel date are all read from
        /// that stored copy.
        /// </summary>
        class ChannelState
        {
            readonly GALVOVEL.Realtime.TcpClientJoinArgs args;

            Dictionary<GALVOVEL.Realtime.SessionId, GALVOVEL.Realtime.SessionInfo> sessions;

			public Dictionary<GALVOVEL.Realtime.SessionId, GALVOVEL.Realtime.SessionInfo> GetSessions() => sessions;
			/// <summary>
			/// Swaps the whole dictionary reference; callers that already hold the old dictionary
			/// from GetSessions keep the old one.
			/// </summary>
			internal void SetSessions(Dictionary<GALVOVEL.Realtime.SessionId, GALVOVEL.Realtime.SessionInfo> value) => sessions = value;
			public ChannelState(GALVOVEL.Realtime.TcpClientJoinArgs joinArgs)
            {
                args = joinArgs.Clone() as GALVOVEL.Realtime.TcpClientJoinArgs;
                this.sessions = new Dictionary<GALVOVEL.Realtime.SessionId, GALVOVEL.Realtime.SessionInfo>();
            }

			public GALVOVEL.Realtime.ChannelType GetChannelType() => args.ChannelType;
			public string GetServerAddress() => args.ServerAddress;
			public string GetChannelInDate() => args.ChannelInDate;
			public int GetSessionCount() => GetSessions().Count;
			/// <summary>
			/// Returns a new List over the current values, so adding to or removing from it leaves
			/// the session map unchanged.
			/// </summary>
			public List<GALVOVEL.Realtime.SessionInfo> GetSessionList() => 
				new List<GALVOVEL.Realtime.SessionInfo>(GetSessions().Values);

			/// <summary>
			/// Example: id 4 stored as "A" with "A" given removes it and returns true. With "B"
			/// given it keeps the entry and returns false, and an unknown id also returns false.
			/// </summary>
			public bool RemoveSessionIfNickMatches(GALVOVEL.Realtime.SessionId sessionId, string nickName)
            {
                if (!GetSessions().TryGetValue(sessionId, out GALVOVEL.Realtime.SessionInfo session))
                {
                    return false;
                }

                bool result = session.NickName.Equals(nickName);
                if (result)
                {
                    GetSessions().Remove(sessionId);
                }
                return result;
            }
        }
    }
}
