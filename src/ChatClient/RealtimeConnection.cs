/*
 * Keeps one TLS connection over TCP to a realtime server for chat, matchmaking and in-game play.
 * Outgoing packets are framed into a send ring buffer, and length-prefixed packets are cut out of
 * a receive ring buffer. Socket callbacks run on other threads and hold syncLock while they parse
 * packets and route them by packet id to handlers. Those handlers update the session table and
 * queue user callbacks in pendingActions instead of raising them directly. The caller drives
 * everything through Update: it advances the None, Pending, Open, Closing, Closed state machine,
 * sends heartbeats, checks the idle and connect timeouts, starts pending writes, and then runs the
 * queued callbacks on the caller's own thread. HandleError is the shared teardown path; in
 * MatchInGame mode a Closed connection may reconnect with a growing delay, carrying the old
 * session id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using App.Signing;
using ApiRoutes;
using Auth;
using GALVOVEL.Realtime;
using Buffers;
using Lobby;
using Messages2;
using Packets;
using RequestHelpers;
using Results;
using Status;

#pragma warning disable 1591
#pragma warning disable 1587

namespace ChatClient
{
    internal class RealtimeConnection
    {
        /// <summary>
        /// Guards almost every field below. Socket callbacks and Update both take it, and since
        /// Monitor locks are reentrant, the locked helpers can call one another freely.
        /// </summary>
        internal object syncLock = new object();

        /// <summary>
        /// Created by ConnectInternal and OnConnectCompleted, closed by Disconnect, and set back to
        /// null by ResetConnection.
        /// </summary>
        private TcpClient tcpClient;
        private SslStream sslStream;
        /// <summary>
        /// Set by Disconnect and cleared only by ResetConnection. While it is true, sends are
        /// dropped, no new read or write starts, and in-flight callbacks return early.
        /// </summary>
        private bool isClosing;

        /// <summary>
        /// Holds bytes read from the stream that do not yet form a whole packet; TryReadPackets
        /// consumes only complete frames.
        /// </summary>
        private readonly RingBuffer receiveBuffer = new RingBuffer();
        /// <summary>
        /// Holds framed outgoing packets; bytes leave it only after OnWriteCompleted confirms that
        /// they were written.
        /// </summary>
        private readonly RingBuffer sendBuffer = new RingBuffer();

        /// <summary>
        /// Scratch arrays for the single outstanding read and write; isReading and isWriting keep
        /// more than one operation from using either array at once.
        /// </summary>
        private readonly byte[] readChunk = new byte[Config.ProtocolLimits.ReceiveBufferSize];
        private readonly byte[] writeChunk = new byte[Config.ProtocolLimits.SendBufferSize];

        /// <summary>
        /// True while a BeginWrite or BeginRead is outstanding; UpdateState moves Closing to Closed
        /// only once both are false.
        /// </summary>
        private volatile bool isWriting;
        private volatile bool isReading;
        internal bool isErrorHandled;

        internal ConnectionState.ConnectionState state = ConnectionState.ConnectionState.None;
        /// <summary>
        /// Marks a RunPendingActions loop as running; it is set and cleared with Interlocked, and
        /// ResetConnection zeroes it.
        /// </summary>
        private volatile int dispatchFlag;

        /// <summary>
        /// SessionInfo.None means not joined; IsInChannel tests exactly this, and OnConnectResult
        /// fills it with the server-assigned id and nickname.
        /// </summary>
        internal SessionInfo localSession = SessionInfo.None;
        /// <summary>
        /// Chooses which relay byte quota applies; it is set from the local user's InGameAccess
        /// record and from ChangeSuperGamer packets.
        /// </summary>
        private bool isSuperGamer;
        /// <summary>
        /// connectDeadline is ten seconds after the latest ConnectInternal call. When it passes
        /// while isConnectPending is set, CheckConnectTimeout raises connectFailed.
        /// </summary>
        private DateTime connectDeadline = DateTime.MinValue;
        internal bool isConnectPending;
        internal bool connectFailed;
        /// <summary>
        /// Other participants keyed by session id. Lookups that miss fall back to localSession
        /// through FindSession.
        /// </summary>
        private Dictionary<SessionId, SessionInfo> sessions = new Dictionary<SessionId, SessionInfo>();

        /// <summary>
        /// Maps top-level packet ids to handlers; an id missing from the map makes DispatchPackets
        /// queue an "Unknown protocol" exception.
        /// </summary>
        private readonly Dictionary<Protocol.PacketId, PacketHandler> packetHandlers =
            new Dictionary<Protocol.PacketId, PacketHandler>();

        /// <summary>
        /// Arguments of the current connection. It stays null until a connect resolves an address,
        /// and ResetConnection sets it back to null.
        /// </summary>
        internal TcpClientJoinArgs joinArgs = null;
        /// <summary>
        /// Fixed by the constructor; only OnClose reads it, to decide whether a successful close is
        /// reported to listeners.
        /// </summary>
        private ServiceTypes.ServiceType serviceType =
            ServiceTypes.ServiceType.None;

        private DateTime connectStartedAt;

        /// <summary>
        /// Subscriber slots for the events below. They are never called from socket threads; the
        /// Queue methods wrap each call in an action that RunPendingActions runs during Update.
        /// </summary>
        public SessionListInChannelHandler SessionListInChannel;
        public JoinChannelEventHandler JoinChannel;
        public LeaveChannelEventHandler LeaveChannel;
        public SessionOnlineEventHandler SessionOnline;
        public SessionOfflineEventHandler SessionOffline;
        public SystemNotificationEventHandler SystemNotification;

        public MatchMakingCreateRoomEventHandler MatchMakingCreateRoom;
        public MatchMakingInviteUserEventHandler MatchMakingInviteUser;
        public MatchMakingResponseInviteEventHandler MatchMakingResponseInvite;
        public MatchMakingKickUserEventHandler MatchMakingKickUser;

        public MatchMakingUserListInRoomEventHandler MatchMakingUserListInRoom;
        public MatchMakingJoinUserInRoomEventHandler MatchMakingJoinUserInRoom;
        public MatchMakingLeaveUserInRoomEventHandler MatchMakingLeaveUserInRoom;
        public MatchMakingDestoryRoomEventHandler MatchMakingDestroyRoom;
        public MatchMakingInvitedRoomEventHandler MatchMakingInvitedRoom;
        public MatchMakingResponseEventHandler MatchMakingResponse;

        public MatchInGameSessionListEventHandler MatchInGameSessionList;
        public MatchInGameAccessEventHandler MatchInGameAccess;
        public MatchInGameLeaveSessionEventHandler MatchInGameLeaveSession;
        public MatchInGameOnlineSessionEventHandler MatchInGameOnlineSession;
        public MatchInGameOfflineSessionEventHandler MatchInGameOfflineSession;
        public MatchInGameChangeSuperGamerEventHandler MatchInGameChangeSuperGamer;
        public MatchInGameStartEventHandler MatchInGameStart;
        public MatchResultEventHandler MatchResult;
        public MatchRelayEventHandler MatchRelay;
        public MatchChatEventHandler MatchChat;

        /// <summary>
        /// Receives exceptions thrown by queued callbacks or escaping from Poll, and exceptions
        /// queued from socket callbacks through QueueException.
        /// </summary>
        public ExceptionEventHandler ExceptionOccurred;

        /// <summary>
        /// Sent with every Connect packet. When IsReconnect is set, it carries OldSessionId so the
        /// server can resume the session. It is null after ClearReconnectInfo.
        /// </summary>
        internal ReconnectInfo reconnectInfo;

        /// <summary>
        /// serverTimestamp is the last server time received, and lastSyncUtc is the local moment it
        /// arrived. hasServerTime is cleared by each ping and set by the next sync, so at most one
        /// heartbeat waits for an answer at a time.
        /// </summary>
        private long serverTimestamp = long.MinValue;
        private bool hasServerTime;
        private DateTime lastSyncUtc = DateTime.UtcNow;

        /// <summary>
        /// lastReceivedSeq holds the next inbound sequence number expected (the last handled number
        /// plus one), and it is echoed in heartbeats. sendSeq numbers each SequencedSend packet.
        /// OnConnectResult overwrites both with server values.
        /// </summary>
        internal uint lastReceivedSeq = 0;
        internal uint sendSeq = 0;
        /// <summary>
        /// Reconnect backoff. reconnectDelayMs starts at 1000 and is multiplied by the backoff
        /// factor after each wait. Int64.MaxValue in reconnectStartTicks means no reconnect window
        /// is open.
        /// </summary>
        private Stopwatch reconnectTimer = new Stopwatch();
        private int reconnectDelayMs = 1000;
        internal long reconnectStartTicks = Int64.MaxValue;

        /// <summary>
        /// MarkSent is called for each ping and RecordReceive for each server time sync, including
        /// the one in ConnectResult.
        /// </summary>
        internal Latency latency = new Latency();

        /// <summary>
        /// A fixed-length relay quota window: start time in local ticks, and bytes accepted since
        /// that start.
        /// </summary>
        private long relayWindowStartTicks = DateTime.Now.Ticks;
        private int relayBytesInWindow = 0;
        /// <summary>
        /// FIFO queue of user callbacks filled by the Queue methods under the lock and drained by
        /// RunPendingActions.
        /// </summary>
        private List<Action> pendingActions = new List<Action>();

        /// <summary>
        /// Registers the top-level packet handlers; match, chat and system traffic all arrive
        /// inside SequencedReceive and are split further by HandleSequencedPacket.
        /// </summary>
        public RealtimeConnection(ServiceTypes.ServiceType type)
        {
            packetHandlers[Protocol.PacketId.ConnectResult] = OnConnectResult;
            packetHandlers[Protocol.PacketId.Close] = OnClose;
            packetHandlers[Protocol.PacketId.Reserved4] = OnReserved4;
            packetHandlers[Protocol.PacketId.Reserved5] = OnReserved5;
            packetHandlers[Protocol.PacketId.Reserved6] = OnReserved6;
            packetHandlers[Protocol.PacketId.SequencedReceive] = HandleSequencedPacket;
            packetHandlers[Protocol.PacketId.SystemNotification] = OnSystemNotification;
            packetHandlers[Protocol.PacketId.HeartbeatAck] = OnHeartbeatAck;
            packetHandlers[Protocol.PacketId.Reserved8] = OnReserved8;
            packetHandlers[Protocol.PacketId.Reserved7] = OnReserved7;
            serviceType = type;
        }

        /// <summary>
        /// An id missing from the table resolves to localSession, so a packet from an unlisted
        /// sender, including the local user, is reported as coming from the local user.
        /// </summary>
        private SessionInfo FindSession(SessionId sessionId)
        {
            SessionInfo session;
            if (!sessions.TryGetValue(sessionId, out session))
            {
                return localSession;
            }

            return session;
        }


        #region SessionInfo Handler by Lock

        /// <summary>
        /// Reads localSession under the lock so that callers on any thread see the value last set
        /// by a socket callback.
        /// </summary>
        internal bool IsInChannel()
        {
            lock (syncLock)
            {
                return localSession != SessionInfo.None;
            }
        }

        /// <summary>
        /// A duplicate id replaces the stored entry. First a LeaveChannel event for the old entry
        /// is queued, so listeners see it leave before the new one is used.
        /// </summary>
        private void AddSession(SessionInfo session)
        {
            SessionInfo existing;
            if (sessions.TryGetValue(session.SessionId, out existing))
            {
                QueueLeaveChannel(new LeaveChannelEventArgs {Session = existing});
                sessions.Remove(existing.SessionId);
            }

            sessions.Add(session.SessionId, session);
        }

        /// <summary>
        /// Returns false for an unknown id and changes nothing.
        /// </summary>
        private bool RemoveSession(SessionId sessionId)
        {
            return sessions.Remove(sessionId);
        }
        
        #endregion

        /// <summary>
        /// Each frame is a uint32 length followed by that many body bytes, and the body starts with
        /// the packet id. A partial frame stays buffered for the next read. For example, 17
        /// buffered bytes holding a prefix of 10, a 10-byte body and 3 more bytes give one packet;
        /// the next pass finds 3 bytes, fewer than a uint, and stops. The method returns false only
        /// for a length of zero or above MaxPacketBytes, which the caller treats as a broken
        /// stream.
        /// </summary>
        private bool TryReadPackets(out List<PacketMessage> packets)
        {
            lock (syncLock)
            {
                // The list is created even when nothing is buffered, so callers always get a
                // non-null, possibly empty list on success.
                packets = new List<PacketMessage>();
                if (receiveBuffer.GetCount() <= 0)
                {
                    return true;
                }

                while (true)
                {
                    // The reader is rebuilt on each pass from the current read offset, because
                    // Consume below moves that offset forward.
                    MessageBuffer reader = new MessageBuffer(
                        receiveBuffer.GetBuffer(),
                        receiveBuffer.GetReadOffset(),
                        receiveBuffer.GetCount()
                    );
                    if (reader.GetLength() < Config.ProtocolLimits.LengthPrefixSize || reader.GetRemaining() <= 0)
                    {
                        break;
                    }

                    if (reader.GetRemaining() < sizeof(uint))
                    {
                        break;
                    }

                    // The length counts only the body, not the four prefix bytes.
                    uint size = reader.ReadUInt32();
                    if (size <= 0 || size > Config.ProtocolLimits.MaxPacketBytes)
                    {
                        return false;
                    }

                    // The body has not fully arrived yet; the prefix is left unconsumed, so the
                    // next call reads it again.
                    if (reader.GetRemaining() < size)
                    {
                        break;
                    }

                    byte[] body = reader.Read(Convert.ToInt32(size));
                    PacketMessage packet = new PacketMessage(body, 0, body.Length);
                    // The packet id is read off first, so the payload is positioned at the
                    // handler's own fields.
                    packet.Header = packet.Payload.ReadPacketId();
                    packets.Add(packet);
                    // Drops exactly the prefix and body just parsed, keeping any following partial
                    // frame.
                    receiveBuffer.Consume(reader.GetReadPosition());
                }
            }

            return true;
        }

        /// <summary>
        /// Starts at most one write at a time. It copies up to one chunk from the front of
        /// sendBuffer and passes the byte count as the async state, so OnWriteCompleted knows how
        /// much to consume. For example, with a 4096-byte chunk and 10000 bytes queued, writes of
        /// 4096, 4096 and 1808 bytes follow one another through OnWriteCompleted.
        /// </summary>
        private void BeginSend()
        {
            lock (syncLock)
            {
                // The None, Closing and Closed states are refused here. Pending is not, but
                // EnqueueSend accepts data only while the state is Open, so the buffer is empty
                // before then.
                if (isWriting || sendBuffer.GetCount() <= 0 || isClosing ||
                    state == ConnectionState.ConnectionState.None ||
                    state == ConnectionState.ConnectionState.Closing ||
                    state == ConnectionState.ConnectionState.Closed)
                {
                    return;
                }

                try
                {
                    isWriting = true;

                    int count = Math.Min(sendBuffer.GetCount(), writeChunk.Length);
                    writeChunk.Initialize();
                    Buffer.BlockCopy(sendBuffer.GetBuffer(), sendBuffer.GetReadOffset(), writeChunk, 0, count);

                    sslStream.BeginWrite(writeChunk, 0, count, OnWriteCompleted, count);
                }
                catch (Exception)
                {
                    isWriting = false;
                    Disconnect();
                    ResetConnection();
                    throw;
                }
            }
        }


        /// <summary>
        /// Keeps exactly one read outstanding. OnReadCompleted appends the data, parses it, and
        /// calls back here to continue the loop.
        /// </summary>
        private void BeginReceive()
        {
            lock (syncLock)
            {
                if (isReading || isClosing)
                {
                    return;
                }

                try
                {
                    isReading = true;

                    readChunk.Initialize();
                    sslStream.BeginRead(readChunk, 0, readChunk.Length, OnReadCompleted, sslStream);
                }
                catch (Exception)
                {
                    isReading = false;
                    Disconnect();
                    ResetConnection();
                    throw;
                }
            }
        }


        /// <summary>
        /// The Connect packet is not sequenced; it is only length-framed. OnConnectCompleted calls
        /// this right after setting the state to Open, because EnqueueSend would drop it in any
        /// other state.
        /// </summary>
        private void SendConnect(ushort versionMajor, ushort versionMinor, AuthClientInfo authInfo, ReconnectInfo reconnectInfo)
        {
            MessageBuffer buffer = new MessageBuffer();
            buffer.Write(Protocol.PacketId.Connect);
            buffer.Write(versionMajor);
            buffer.Write(versionMinor);
            buffer.Write(authInfo);
            buffer.Write(reconnectInfo);
            buffer.WriteLength();
            EnqueueSend(buffer);
        }


        /// <summary>
        /// Tells the server the next sequence the client expects and the client's estimate of the
        /// current server time.
        /// </summary>
        private void SendHeartbeat()
        {
            lock (syncLock)
            {
                long timestamp = EstimatedServerTime();

                MessageBuffer buffer = new MessageBuffer();
                buffer.Write(Protocol.PacketId.Heartbeat);
                buffer.Write(lastReceivedSeq);
                buffer.Write(timestamp);
                buffer.WriteLength();
                EnqueueSend(buffer);
            }
        }

        /// <summary>
        /// Wraps a payload in a SequencedSend frame numbered with the post-incremented counter. If
        /// sendSeq is 5, this packet carries 5 and the next one 6.
        /// </summary>
        internal void SendPacket(MessageBuffer payload)
        {
            lock (syncLock)
            {
                MessageBuffer buffer = new MessageBuffer();
                buffer.Write(Protocol.PacketId.SequencedSend);
                buffer.Write(sendSeq++);
                buffer.Write(payload);
                buffer.WriteLength();
                EnqueueSend(buffer);
            }
        }

        /// <summary>
        /// Only appends to sendBuffer and never starts a write. The bytes go out at the next
        /// BeginSend, run at the end of each UpdateState or after a previous write completes. Data
        /// is dropped without notice when the connection is closing or not Open.
        /// </summary>
        private void EnqueueSend(MessageBuffer buffer)
        {
            lock (syncLock)
            {
                if (buffer.GetSegment().Count <= 0 || isClosing || state != ConnectionState.ConnectionState.Open)
                {
                    return;
                }
                sendBuffer.Append(buffer.GetSegment().Array, buffer.GetSegment().Offset, buffer.GetSegment().Count);
            }
        }
        

        /// <summary>
        /// Shared error and leave path. It picks which event to queue from the notify and reconnect
        /// flags, the connection mode and whether a channel was joined, and it always ends in
        /// Disconnect, which does nothing on a second call. MatchMaking connections never take the
        /// reconnect branch.
        /// </summary>
        internal virtual void HandleError(ErrorInfo error, bool notify = true, bool reconnect = false)
        {
            lock (syncLock)
            {
                if (joinArgs != null)
                {
                    if (joinArgs.connectionMode == ServiceTypes.ServiceType.MatchMaking)
                    {
                        reconnect = false;
                    }
                }

                if (notify)
                {
                    // Reconnect branch: records the current session id so the next Connect asks to
                    // resume it, and in MatchInGame mode reports the local user as offline.
                    if (reconnect)
                    {
                        // reconnect
                        reconnectInfo = new ReconnectInfo();
                        reconnectInfo.IsReconnect = true;
                        reconnectInfo.OldSessionId = localSession.SessionId;

                        // The window opens only once, so repeated failures during one reconnect
                        // keep the original start time that ShouldReconnect measures against.
                        if (reconnectStartTicks >= Int64.MaxValue)
                        {
                            reconnectStartTicks = DateTime.Now.Ticks;
                        }

                        if (joinArgs.connectionMode == ServiceTypes.ServiceType.MatchInGame)
                        {
                            MatchUserGameRecord record = new MatchUserGameRecord();
                            record.m_nickname = localSession.NickName;
                            record.m_sessionId = localSession.SessionId;
                            QueueInGameOfflineSession(
                                new MatchInGameSessionEventArgs
                                {
                                    ErrInfo = error.Category,
                                    Reason = error.Reason,
                                    GameRecord = record
                                }
                            );
                        }
                    }
                    else if (!IsInChannel())
                    {
                        QueueJoinChannel(
                            new JoinChannelEventArgs
                            {
                                ErrInfo = error,
                                Session = SessionInfo.Local,
                                channelType = joinArgs == null
                                    ? ChannelType.None
                                    : joinArgs.ChannelType
                            }
                        );
                    }
                    else
                    {
                        // Leaving a game for good clears reconnectInfo, so the Closed state resets
                        // instead of reconnecting.
                        if (joinArgs.connectionMode == ServiceTypes.ServiceType.MatchInGame)
                        {
                            ClearReconnectInfo();

                            MatchUserGameRecord record = new MatchUserGameRecord();
                            record.m_nickname = localSession.NickName;
                            record.m_sessionId = localSession.SessionId;

                            QueueInGameLeaveSession(
                                new MatchInGameSessionEventArgs
                                {
                                    ErrInfo = error.Category,
                                    Reason = error.Reason,
                                    GameRecord = record
                                }
                            );
                        }
                        else
                        {
                            QueueLeaveChannel(
                                new LeaveChannelEventArgs
                                {
                                    ErrInfo = error,
                                    Session = localSession,
                                    channelType = joinArgs.ChannelType
                                }
                            );
                        }
                    }
                }
                else
                {
                    if (joinArgs.connectionMode == ServiceTypes.ServiceType.MatchInGame)
                    {
                        ClearReconnectInfo();
                    }
                }

                // The flag is cleared again by ResetConnection.
                isErrorHandled = true;
                Disconnect();
            }
        }


        private void SetState(ConnectionState.ConnectionState newState)
        {
            lock (syncLock)
            {
                state = newState;
            }
        }

        /// <summary>
        /// Safe to call repeatedly; only the first call closes the streams. It clears the in-flight
        /// flags at once, so UpdateState can reach Closed without waiting for the aborted
        /// callbacks, which return early on seeing isClosing.
        /// </summary>
        internal void Disconnect()
        {
            lock (syncLock)
            {
                if (isClosing)
                {
                    return;
                }

                if (sslStream != null)
                {
                    sslStream.Close();
                }

                if (tcpClient != null)
                {
                    tcpClient.Close();
                }

                isClosing = true;
                isReading = false;
                isWriting = false;

                SetState(ConnectionState.ConnectionState.Closing);
            }
        }

        /// <summary>
        /// Returns the connection to None and discards buffered bytes, sessions and joinArgs. With
        /// keepSession set, localSession, the sequence counters and latency are kept, so a
        /// reconnect can resume them. reconnectInfo is left untouched in both cases.
        /// </summary>
        internal virtual void ResetConnection(bool keepSession = false)
        {
            lock (syncLock)
            {
                sslStream = null;
                tcpClient = null;

                receiveBuffer.ConsumeAll();
                sendBuffer.ConsumeAll();

                writeChunk.Initialize();
                readChunk.Initialize();

                sessions.Clear();

                dispatchFlag = 0;
                isClosing = false;
                isErrorHandled = false;
                joinArgs = null;
                isSuperGamer = false;

                if (!keepSession)
                {
                    localSession = SessionInfo.None;
                    ResetSequence();
                    latency.Reset();
                }

                SetState(ConnectionState.ConnectionState.None);
            }
        }

        /// <summary>
        /// Runs once per Update. While Open, it tears down a silent server or sends a due
        /// heartbeat. Closing becomes Closed once no read or write is in flight and the callback
        /// queue is empty. Closed either attempts a MatchInGame reconnect or resets to None. Every
        /// call ends by trying to flush sendBuffer.
        /// </summary>
        private void UpdateState()
        {
            lock (syncLock)
            {
                switch (state)
                {
                    case ConnectionState.ConnectionState.None:
                        break;

                    case ConnectionState.ConnectionState.Pending:
                        break;

                    case ConnectionState.ConnectionState.Open:
                    {
                        // Checked before the heartbeat because both depend on the time since the
                        // last sync; a server that stayed silent past the idle limit is torn down
                        // rather than pinged again.
                        if (IsServerIdle())
                        {
                            // 서버의 응답신호가 사라질때
                            HandleError(ErrorInfo.From(ErrorCodeMatch.SocketError, "Session Disconnect (0)"));
                        }
                        else if (IsHeartbeatDue())
                        {
                            SendPing();
                        }

                        break;
                    }

                    case ConnectionState.ConnectionState.Closing:
                        // Waiting for an empty callback queue lets RunPendingActions deliver the
                        // events queued by HandleError before the connection reports Closed and is
                        // reset.
                        if (!isReading && !isWriting && isClosing && !(pendingActions.Count > 0))
                        {
                            SetState(ConnectionState.ConnectionState.Closed);
                        }

                        break;


                    case ConnectionState.ConnectionState.Closed:
                        if (joinArgs != null)
                        {
                            if (joinArgs.connectionMode == ServiceTypes.ServiceType.MatchInGame)
                            {
                                if (ShouldReconnect())
                                {
                                    // The break skips ResetConnection. Reconnect returns early
                                    // until the backoff delay has passed, so each Update in the
                                    // Closed state tries again.
                                    Reconnect();
                                    break;
                                }
                            }
                        }
                        // Reached on a plain close, on a mode other than MatchInGame, or when
                        // ShouldReconnect gives up; the state becomes None.
                        ResetConnection();

                        break;
                }

                // Runs whatever the state; BeginSend itself refuses None, Closing and Closed.
                BeginSend();
            }
        }

        /// <summary>
        /// Runs queued callbacks in order on the calling thread and returns how many were taken,
        /// null ones included. If dispatchFlag is already set and the lock cannot be taken right
        /// now, it returns 0 without running anything.
        /// </summary>
        private int RunPendingActions()
        {
            if (Interlocked.CompareExchange(ref dispatchFlag, 1, 0) == 1)
            {
                if (!Monitor.TryEnter(syncLock))
                {
                    return 0;
                }

                Monitor.Exit(syncLock);
            }

            try
            {
                Action action = null;

                int count = 0;
                // The queue count is checked again on each pass, so callbacks queued while this
                // loop runs are also handled in the same call.
                for (;;)
                {
                    lock (syncLock)
                    {
                        if (pendingActions.Count <= 0)
                        {
                            break;
                        }

                        // Takes the oldest action and removes it while holding the lock, then runs
                        // it outside the lock so the callback can call back into this class and
                        // socket threads can keep queuing.
                        action = pendingActions[0];
                        pendingActions.Remove(action);
                    }

                    try
                    {
                        if (action != null)
                        {
                            action();
                        }
                    }
                    catch (Exception ex)
                    {
                        if (ExceptionOccurred != null)
                        {
                            ExceptionOccurred(ex);
                        }
                    }

                    count++;
                }

                return count;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Cleared on every exit so the next Update can dispatch.
                Interlocked.Exchange(ref dispatchFlag, 0);
            }
        }

        /// <summary>
        /// The order matters: the state machine may queue events and start sends, the timeout may
        /// raise connectFailed, and only then are callbacks run. It returns the callback count, or
        /// -1 after passing an escaped exception to ExceptionOccurred.
        /// </summary>
        private int Poll()
        {
            try
            {
                UpdateState();
                CheckConnectTimeout();
                return RunPendingActions();
            }
            catch (Exception ex)
            {
                if (ExceptionOccurred != null) ExceptionOccurred(ex);
            }

            return -1;
        }

        /// <summary>
        /// Only raises connectFailed once the deadline set by ConnectInternal has passed; it closes
        /// nothing itself.
        /// </summary>
        private void CheckConnectTimeout()
        {
            if (isConnectPending)
            {
                if (connectDeadline < DateTime.Now)
                {
                    isConnectPending = false;
                    connectDeadline = DateTime.MinValue;
                    connectFailed = true;
                }
            }
        }

        /// <summary>
        /// Throws if already Open. Otherwise it clears the previous connection through
        /// PrepareConnect, resolves the host, and starts an asynchronous IPv4 connect, leaving the
        /// state Pending. It returns false with error filled when resolution or the connect fails
        /// synchronously; later failures arrive through OnConnectCompleted and HandleError.
        /// </summary>
        internal bool ConnectInternal(TcpClientJoinArgs args, out ErrorInfo error)
        {
            lock (syncLock)
            {
                if (state == ConnectionState.ConnectionState.Open)
                {
                    throw new Exception("TCP Client is working.");
                }

                // An existing reconnectInfo, left by HandleError's reconnect branch, is kept so
                // that its OldSessionId goes out with this Connect.
                if (reconnectInfo == null)
                {
                    reconnectInfo = new ReconnectInfo();
                    reconnectInfo.IsReconnect = args.IsReconnect;
                }
            }

            // The lock is not held here: PrepareConnect may sleep in a loop, and socket callbacks
            // on other threads must be able to take the lock meanwhile.
            connectStartedAt = DateTime.UtcNow;
            PrepareConnect(args.IsReconnect);

            lock (syncLock)
            {
                error = new ErrorInfo();
                bool success = true;
                try
                {
                    IPAddress[] addresses = Dns.GetHostAddresses(args.ServerAddress);
                    if (addresses.Length == 0)
                    {
                        throw new Exception("Invalid server address.");
                    }

                    EndPoint endPoint = null;
                    // Each IPv4 address overwrites the previous one, so the last IPv4 address in
                    // the DNS answer is used; a host with only IPv6 addresses ends in an
                    // exception.
                    foreach (IPAddress address in addresses)
                    {
                        if (address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            endPoint = new IPEndPoint(address, args.ServerPort);
                        }
                    }

                    if (endPoint == null)
                    {
                        throw new Exception("Chat server has ipv4 not supported.");
                    }

                    joinArgs = args.Clone() as TcpClientJoinArgs;

                    SocketError socketError = SocketError.Success;
                    tcpClient = new TcpClient(AddressFamily.InterNetwork);
                    tcpClient.Client.SendBufferSize =
                        Config.ProtocolLimits.SendBufferSize;
                    tcpClient.Client.ReceiveBufferSize =
                        Config.ProtocolLimits.ReceiveBufferSize;

                    // Keep alive.
                    tcpClient.Client.SetSocketOption(
                        SocketOptionLevel.Socket,
                        SocketOptionName.KeepAlive,
                        true
                    );

                    SocketAsyncEventArgs connectArgs = new SocketAsyncEventArgs();
                    connectArgs.UserToken = this;
                    connectArgs.Completed += OnConnectCompleted;
                    connectArgs.RemoteEndPoint = endPoint;

                    // Pending is set before ConnectAsync, so a completion on another thread never
                    // sees the earlier None state.
                    SetState(ConnectionState.ConnectionState.Pending);

                    // ConnectAsync returns false when the connect finished synchronously. In that
                    // case the Completed event is not raised, so OnConnectCompleted has to be
                    // called here for a success, and a synchronous failure is turned into the
                    // returned error.
                    if (!tcpClient.Client.ConnectAsync(connectArgs))
                    {
                        if (connectArgs.SocketError == SocketError.Success)
                        {
                            OnConnectCompleted(this, connectArgs);
                        }
                        else
                        {
                            socketError = connectArgs.SocketError;
                        }
                    }

                    if (socketError != SocketError.Success)
                    {
                        error = ErrorInfo.From(socketError, ErrorCodeMatch.Failed, String.Empty);
                        success = false;
                    }
                }
                catch (SocketException socketException)
                {
                    error = ErrorInfo.From(socketException.SocketErrorCode, ErrorCodeMatch.Close, socketException.Message);
                    success = false;
                }
                catch (Exception ex)
                {
                    error = ErrorInfo.From(SocketError.SocketError, ErrorCodeMatch.Close, ex.Message);
                    success = false;
                }
                finally
                {
                    // A failure tears down what was built, keeping the session when reconnecting
                    // so the retry can still resume it.
                    if (!success)
                    {
                        Disconnect();
                        ResetConnection(args.IsReconnect);
                        connectFailed = true;
                    }

                    // Set on every attempt, successful or not; CheckConnectTimeout measures its
                    // ten seconds from here.
                    isConnectPending = true;
                    connectDeadline = DateTime.Now.AddSeconds(10);
                }

                return success;
            }
        }

        /// <summary>
        /// A reconnect only resets locally while keeping the session. A fresh connect closes the
        /// old connection and runs Poll every 10 ms until the state is None. On a first connect
        /// this still takes two passes: Disconnect moves None to Closing, one Poll moves Closing to
        /// Closed, and the next moves Closed to None. These Polls also deliver queued callbacks on
        /// the caller's thread.
        /// </summary>
        private void PrepareConnect(bool isReconnect = false)
        {
            if (isReconnect)
            {
                ResetConnection(isReconnect);
            }
            else
            {
                Disconnect();
                for (;;)
                {
                    lock (syncLock)
                    {
                        if (state == ConnectionState.ConnectionState.None)
                        {
                            return;
                        }
                    }

                    Poll();
                    Thread.Sleep(10);
                }
            }
        }

        private int GetSessionCount()
        {
            lock (syncLock)
            {
                return sessions.Count;
            }
        }

        /// <summary>
        /// Returns a new list, so callers can iterate it while socket callbacks change the table.
        /// </summary>
        private List<SessionInfo> GetSessionList()
        {
            lock (syncLock)
            {
                return new List<SessionInfo>(sessions.Values);
            }
        }

        /// <summary>
        /// Checks the enum values as bytes: Null and anything above Point or TeamOnTeam is refused,
        /// and every value in between is sent as given.
        /// </summary>
        private void DoRequestMatch(MatchType matchType, MatchModeType modeType, string matchCardIndate)
        {
            lock (syncLock)
            {
                if (state != ConnectionState.ConnectionState.Open)
                {
                    throw new Exception("Not connected.");
                }

                if (
                    (byte)matchType == (byte)MatchType.Null ||
                    (byte)matchType > (byte)MatchType.Point
                )
                {
                    throw new Exception(String.Format("Invalid MatchType. MatchType: {0}", matchType));
                }

                if (
                    (byte)modeType == (byte)MatchModeType.Null ||
                    (byte)modeType > (byte)MatchModeType.TeamOnTeam
                )
                {
                    throw new Exception(String.Format("Invalid MatchModeType. MatchModeType: {0}", modeType));
                }

                SendMatchRequestPacket(matchType, modeType, matchCardIndate);
            }
        }

        private void DoCancelMatch()
        {
            lock (syncLock)
            {
                if (state != ConnectionState.ConnectionState.Open)
                {
                    throw new Exception("Not connected.");
                }

                SendCancelMatchPacket();
            }
        }

        private void DoCreateRoom()
        {
            lock (syncLock)
            {
                if (state != ConnectionState.ConnectionState.Open)
                {
                    throw new Exception("Not connected");
                }

                SendCreateRoomPacket();
            }
        }

        private void DoLeaveRoom()
        {
            lock (syncLock)
            {
                if (state != ConnectionState.ConnectionState.Open)
                {
                    throw new Exception("Not connected");
                }

                SendLeaveRoomPacket();
            }
        }

        private void DoInviteUser(string nickName)
        {
            lock (syncLock)
            {
                if (state != ConnectionState.ConnectionState.Open)
                {
                    throw new Exception("Not connected");
                }

                SendInviteUserPacket(nickName);
            }
        }

        private void DoAcceptInvitation(SessionId roomId, string roomToken)
        {
            lock (syncLock)
            {
                if (state != ConnectionState.ConnectionState.Open)
                {
                    throw new Exception("Not connected");
                }

                SendAcceptInvitationPacket(roomId, roomToken);
            }
        }

        private void DoDeclineInvitation(SessionId roomId, string roomToken)
        {
            lock (syncLock)
            {
                if (state != ConnectionState.ConnectionState.Open)
                {
                    throw new Exception("Not connected");
                }

                SendDeclineInvitationPacket(roomId, roomToken);
            }
        }

        private void DoKickUser(string nickName)
        {
            lock (syncLock)
            {
                if (state != ConnectionState.ConnectionState.Open)
                {
                    throw new Exception("Not connected");
                }

                SendKickUserPacket(nickName);
            }
        }

        private void DoJoinGameRoom(string roomToken)
        {
            lock (syncLock)
            {
                if (state != ConnectionState.ConnectionState.Open)
                {
                    throw new Exception("Not connected.");
                }

                // The token is limited to twice MaxChatLength in UTF-8 bytes, while the error
                // message reports MaxChatLength.
                if (Encoding.UTF8.GetBytes(roomToken).Length >
                    Config.ProtocolLimits.MaxChatLength * 2)
                {
                    throw new Exception(
                        String.Format(
                            "Maximum chat size is {0} byte.",
                            Config.ProtocolLimits.MaxChatLength
                        )
                    );
                }

                SendJoinGameRoomPacket(roomToken);
            }
        }

        private void DoSendGameResult(MatchGameResult result)
        {
            lock (syncLock)
            {
                if (state != ConnectionState.ConnectionState.Open)
                {
                    throw new Exception("Not connected.");
                }

                SendGameResultPacket(result);
            }
        }

        /// <summary>
        /// The relay quota is reserved before the packet is queued. On refusal the error message
        /// shows the limit for the current role, normal or super gamer.
        /// </summary>
        private void DoSendRelayData(byte[] data, int offset, int count)
        {
            lock (syncLock)
            {
                if (state != ConnectionState.ConnectionState.Open)
                {
                    throw new Exception("Not connected.");
                }

                // A refused request is rolled back inside TryReserveRelayBytes, so it uses none of
                // the window.
                if (!TryReserveRelayBytes(count))
                {
                    if (!isSuperGamer)
                    {
                        throw new Exception(
                            String.Format(
                                "The Size of user data can't exceed {0} Bytes In {1} sec",
                                Config.ProtocolLimits.MaxRelayBytes,
                                Config.ProtocolLimits.RelayWindowMs / 1000L
                            )
                        );
                    }

                    throw new Exception(
                        String.Format(
                            "The Size of user data can't exceed {0} Bytes In {1} sec",
                            Config.ProtocolLimits.MaxSuperGamerRelayBytes,
                            Config.ProtocolLimits.RelayWindowMs / 1000L
                        )
                    );
                }

                SendRelayPacket(data, offset, count);
            }
        }

        private void DoSendMatchChat(MatchChatModeType modeType, string message)
        {
            lock (syncLock)
            {
                if (state != ConnectionState.ConnectionState.Open)
                {
                    throw new Exception("Not connected.");
                }

                // Same UTF-8 byte limit as room tokens: twice MaxChatLength.
                if (Encoding.UTF8.GetBytes(message).Length >
                    Config.ProtocolLimits.MaxChatLength * 2)
                {
                    throw new Exception(
                        String.Format(
                            "Maximum chat size is {0} byte.",
                            Config.ProtocolLimits.MaxChatLength
                        )
                    );
                }

                SendMatchChatPacket(modeType, message);
            }
        }

        /// <summary>
        /// An unknown id yields the local user's nickname, through FindSession.
        /// </summary>
        private string LookupNickName(SessionId sessionId)
        {
            return FindSession(sessionId).NickName;
        }

        /// <summary>
        /// Clearing hasServerTime after queuing the heartbeat stops IsHeartbeatDue from sending
        /// another one until an ack or ConnectResult syncs the clock again.
        /// </summary>
        private void SendPing()
        {
            lock (syncLock)
            {
                latency.MarkSent();
                SendHeartbeat();
                hasServerTime = false;
            }
        }

        /// <summary>
        /// Reads the match sub-id that follows PacketKind.Match and dispatches on it. The sender is
        /// resolved once, and only chat and relay use it. Unknown sub-ids are ignored and still
        /// return true, so the caller advances the sequence anyway.
        /// </summary>
        private bool HandleMatchPacket(SessionId sessionId, MessageBuffer buffer)
        {
            MatchPacketId packetId = buffer.ReadMatchPacketId();
            SessionInfo sender = FindSession(sessionId);

            switch (packetId)
            {
                case MatchPacketId.CreateRoomResult:
                    OnCreateRoom(buffer);
                    break;
                case MatchPacketId.InviteUserResult:
                    OnInviteUser(buffer);
                    break;
                case MatchPacketId.ResponseInviteResult:
                    OnResponseInvite(buffer);
                    break;
                case MatchPacketId.KickUserResult:
                    OnKickUser(buffer);
                    break;
                case MatchPacketId.UserListInRoom:
                    OnUserListInRoom(buffer);
                    break;
                case MatchPacketId.JoinUserInRoom:
                    OnJoinUserInRoom(buffer);
                    break;
                case MatchPacketId.LeaveUserInRoom:
                    OnLeaveUserInRoom(buffer);
                    break;
                case MatchPacketId.DestroyRoom:
                    OnDestroyRoom(buffer);
                    break;
                case MatchPacketId.InvitedRoom:
                    OnInvitedRoom(buffer);
                    break;
                case MatchPacketId.MatchMakingResponse:
                    OnMatchMakingResponse(buffer);
                    break;
                case MatchPacketId.InGameSessionList:
                    OnInGameSessionList(buffer);
                    break;
                case MatchPacketId.InGameAccess:
                    OnInGameAccess(buffer);
                    break;
                case MatchPacketId.InGameLeaveSession:
                    OnInGameLeaveSession(buffer);
                    break;
                case MatchPacketId.InGameOnlineSession:
                    OnInGameOnlineSession(buffer);
                    break;
                case MatchPacketId.InGameOfflineSession:
                    OnInGameOfflineSession(buffer);
                    break;
                case MatchPacketId.ChangeSuperGamer:
                    OnChangeSuperGamer(buffer);
                    break;
                case MatchPacketId.GameStart:
                    OnGameStart();
                    break;
                case MatchPacketId.MatchResult:
                    OnMatchResult(buffer);
                    break;
                case MatchPacketId.MatchChat:
                    OnMatchChat(sender, buffer);
                    break;
                case MatchPacketId.MatchRelay:
                    OnMatchRelay(sender, buffer);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Every match result packet begins with an error code and a reason string. Any further
        /// fields are present only for the success codes checked in each handler, so the read order
        /// here must match what the server writes.
        /// </summary>
        private bool OnCreateRoom(MessageBuffer buffer)
        {
            ErrorCodeMatch code = buffer.ReadErrorCode();
            string reason = buffer.ReadString();

            QueueCreateRoom(
                new MatchMakingInteractionEventArgs
                {
                    ErrInfo = code,
                    Reason = reason
                }
            );

            return true;
        }

        private bool OnInviteUser(MessageBuffer buffer)
        {
            ErrorCodeMatch code = buffer.ReadErrorCode();
            string reason = buffer.ReadString();

            QueueInviteUser(
                new MatchMakingInteractionEventArgs
                {
                    ErrInfo = code,
                    Reason = reason
                }
            );

            return true;
        }

        private bool OnResponseInvite(MessageBuffer buffer)
        {
            ErrorCodeMatch code = buffer.ReadErrorCode();
            string reason = buffer.ReadString();

            QueueResponseInvite(
                new MatchMakingInteractionEventArgs
                {
                    ErrInfo = code,
                    Reason = reason
                }
            );

            return true;
        }

        private bool OnKickUser(MessageBuffer buffer)
        {
            ErrorCodeMatch code = buffer.ReadErrorCode();
            string reason = buffer.ReadString();

            QueueKickUser(
                new MatchMakingInteractionEventArgs
                {
                    ErrInfo = code,
                    Reason = reason
                }
            );

            return true;
        }

        private bool OnUserListInRoom(MessageBuffer buffer)
        {
            ErrorCodeMatch code = buffer.ReadErrorCode();
            string reason = buffer.ReadString();
            List<MatchMakingUserInfo> userInfos = null;
            // The user list follows only on success; otherwise UserInfos stays null.
            if (code.Equals(ErrorCodeMatch.Success))
            {
                userInfos = buffer.ReadMatchMakingUserInfoList();
            }

            QueueUserListInRoom(
                new MatchMakingGamerInfoListInRoomEventArgs
                {
                    ErrInfo = code,
                    Reason = reason,
                    UserInfos = userInfos
                }
            );

            return true;
        }

        private bool OnJoinUserInRoom(MessageBuffer buffer)
        {
            ErrorCodeMatch code = buffer.ReadErrorCode();
            string reason = buffer.ReadString();
            MatchMakingUserInfo userInfo = null;
            if (code.Equals(ErrorCodeMatch.Success))
            {
                userInfo = buffer.ReadMatchMakingUserInfo();
            }

            QueueJoinUserInRoom(
                new MatchMakingGamerInfoInRoomEventArgs
                {
                    ErrInfo = code,
                    Reason = reason,
                    UserInfo = userInfo
                }
            );

            return true;
        }

        private bool OnLeaveUserInRoom(MessageBuffer buffer)
        {
            ErrorCodeMatch code = buffer.ReadErrorCode();
            string reason = buffer.ReadString();
            MatchMakingUserInfo userInfo = null;
            // A kick by the room owner also carries the departing user's info, just like a normal
            // leave.
            if (code.Equals(ErrorCodeMatch.Success) ||
                code.Equals(ErrorCodeMatch.Match_Making_KickedByOwner))
            {
                userInfo = buffer.ReadMatchMakingUserInfo();
            }

            QueueLeaveUserInRoom(
                new MatchMakingGamerInfoInRoomEventArgs
                {
                    ErrInfo = code,
                    Reason = reason,
                    UserInfo = userInfo
                }
            );

            return true;
        }

        private bool OnDestroyRoom(MessageBuffer buffer)
        {
            ErrorCodeMatch code = buffer.ReadErrorCode();
            string reason = buffer.ReadString();

            QueueDestroyRoom(
                new MatchMakingInteractionEventArgs
                {
                    ErrInfo = code,
                    Reason = reason
                }
            );

            return true;
        }

        private bool OnInvitedRoom(MessageBuffer buffer)
        {
            ErrorCodeMatch code = buffer.ReadErrorCode();
            string reason = buffer.ReadString();
            SessionId roomId = SessionId.None;
            string roomToken = String.Empty;
            MatchMakingUserInfo inviter = null;
            // On failure the room id stays SessionId.None, the token stays empty and the inviter
            // stays null.
            if (code.Equals(ErrorCodeMatch.Success))
            {
                roomId = buffer.ReadSessionId();
                roomToken = buffer.ReadString();
                inviter = buffer.ReadMatchMakingUserInfo();
            }

            QueueInvitedRoom(
                new MatchMakingInvitedRoomEventArgs
                {
                    ErrInfo = code,
                    Reason = reason,
                    RoomId = roomId,
                    RoomToken = roomToken,
                    InviteUserInfo = inviter
                }
            );

            return true;
        }

        private bool OnMatchMakingResponse(MessageBuffer buffer)
        {
            ErrorCodeMatch code = buffer.ReadErrorCode();
            string reason = buffer.ReadString();
            string matchCardIndate = String.Empty;
            MatchInGameRoomInfo roomInfo = null;
            // On success the match card value comes before the room info, in this order.
            if (code == ErrorCodeMatch.Success)
            {
                matchCardIndate = buffer.ReadString();
                roomInfo = buffer.ReadMatchInGameRoomInfo();
            }

            QueueMatchMakingResponse(
                new MatchMakingResponseEventArgs
                {
                    ErrInfo = code,
                    Reason = reason,
                    MatchCardIndate = matchCardIndate,
                    RoomInfo = roomInfo
                }
            );

            return true;
        }

        /// <summary>
        /// On success, records each listed player in the session table, marking every entry except
        /// the local one as remote. If a reconnect is in progress and the connection is Open, this
        /// is where the reconnect is completed: a JoinChannel event with a reconnect success code
        /// is queued and reconnectInfo is cleared.
        /// </summary>
        private bool OnInGameSessionList(MessageBuffer buffer)
        {
            ErrorCodeMatch code = buffer.ReadErrorCode();
            string reason = buffer.ReadString();
            MatchInGameRoomInfo roomInfo = null;
            List<MatchUserGameRecord> records = null;
            if (code == ErrorCodeMatch.Success)
            {
                roomInfo = buffer.ReadMatchInGameRoomInfo();
                records = buffer.ReadMatchUserGameRecordList();
                foreach (MatchUserGameRecord record in records)
                {
                    // AddSession replaces duplicates, so receiving the same list again after a
                    // reconnect queues a LeaveChannel event for each replaced entry.
                    AddSession(
                        new SessionInfo(
                            record.m_sessionId,
                            record.m_nickname,
                            localSession.SessionId != record.m_sessionId
                        )
                    );
                }
            }

            QueueInGameSessionList(
                new MatchInGameSessionListEventArgs
                {
                    ErrInfo = code,
                    Reason = reason,
                    RoomInfo = roomInfo,
                    GameRecords = records
                }
            );

            if (reconnectInfo == null)
            {
                return true;
            }

            if (reconnectInfo.IsReconnect && IsConnected())
            {
                lock (syncLock)
                {
                    QueueJoinChannel(
                        new JoinChannelEventArgs
                        {
                            ErrInfo = ErrorInfo.From(
                                ErrorCodeMatch.Success,
                                ErrorCodeMatch.SessionReconnectOrigin,
                                "Reconnect Success"
                            ),
                            Session = localSession
                        }
                    );

                    ClearReconnectInfo();
                }
            }

            return true;
        }

        /// <summary>
        /// A remote player who enters is added to the session table; for the local user, only the
        /// super-gamer flag is taken from the record.
        /// </summary>
        private bool OnInGameAccess(MessageBuffer buffer)
        {
            ErrorCodeMatch code = buffer.ReadErrorCode();
            string reason = buffer.ReadString();
            MatchUserGameRecord record = null;
            if (code.Equals(ErrorCodeMatch.Success))
            {
                record = buffer.ReadMatchUserGameRecord();

                lock (syncLock)
                {
                    bool isRemote = (localSession.SessionId != record.m_sessionId);
                    if (isRemote)
                    {
                        SessionInfo session = new SessionInfo(record.m_sessionId, record.m_nickname, isRemote);
                        AddSession(session);
                    }
                    else
                    {
                        isSuperGamer = record.m_isSuperGamer;
                    }
                }
            }

            QueueInGameAccess(
                new MatchInGameSessionEventArgs
                {
                    ErrInfo = code,
                    Reason = reason,
                    GameRecord = record
                }
            );

            return true;
        }

        /// <summary>
        /// Removes the leaver from the session table on success; an unknown id is ignored.
        /// </summary>
        private bool OnInGameLeaveSession(MessageBuffer buffer)
        {
            ErrorCodeMatch code = buffer.ReadErrorCode();
            string reason = buffer.ReadString();
            MatchUserGameRecord record = null;
            if (code.Equals(ErrorCodeMatch.Success))
            {
                record = buffer.ReadMatchUserGameRecord();
                RemoveSession(record.m_sessionId);
            }

            QueueInGameLeaveSession(
                new MatchInGameSessionEventArgs
                {
                    ErrInfo = code,
                    Reason = reason,
                    GameRecord = record
                }
            );

            return true;
        }

        /// <summary>
        /// Online and offline notices only report the record; the session table is not changed.
        /// </summary>
        private bool OnInGameOnlineSession(MessageBuffer buffer)
        {
            ErrorCodeMatch code = buffer.ReadErrorCode();
            string reason = buffer.ReadString();
            MatchUserGameRecord record = null;
            if (code.Equals(ErrorCodeMatch.Success))
            {
                record = buffer.ReadMatchUserGameRecord();
            }

            QueueInGameOnlineSession(
                new MatchInGameSessionEventArgs
                {
                    ErrInfo = code,
                    Reason = reason,
                    GameRecord = record
                }
            );

            return true;
        }

        private bool OnInGameOfflineSession(MessageBuffer buffer)
        {
            ErrorCodeMatch code = buffer.ReadErrorCode();
            string reason = buffer.ReadString();
            MatchUserGameRecord record = null;
            if (code.Equals(ErrorCodeMatch.Success))
            {
                record = buffer.ReadMatchUserGameRecord();
            }

            QueueInGameOfflineSession(
                new MatchInGameSessionEventArgs
                {
                    ErrInfo = code,
                    Reason = reason,
                    GameRecord = record
                }
            );

            return true;
        }

        /// <summary>
        /// The local flag follows whichever record becomes the new super gamer, so it is cleared
        /// when another player takes over.
        /// </summary>
        private bool OnChangeSuperGamer(MessageBuffer buffer)
        {
            ErrorCodeMatch code = buffer.ReadErrorCode();
            string reason = buffer.ReadString();
            MatchUserGameRecord oldRecord = null;
            MatchUserGameRecord newRecord = null;
            if (code.Equals(ErrorCodeMatch.Success))
            {
                oldRecord = buffer.ReadMatchUserGameRecord();
                newRecord = buffer.ReadMatchUserGameRecord();

                if (newRecord.m_sessionId.Equals(localSession.SessionId))
                {
                    isSuperGamer = true;
                }
                else
                {
                    isSuperGamer = false;
                }
            }

            QueueChangeSuperGamer(
                new MatchInGameChangeSuperGamerEventArgs
                {
                    ErrInfo = code,
                    Reason = reason,
                    OldSuperUserRecord = oldRecord,
                    NewSuperUserRecord = newRecord
                }
            );

            return true;
        }

        private bool OnGameStart()
        {
            QueueGameStart();
            return true;
        }

        private bool OnMatchResult(MessageBuffer buffer)
        {
            ErrorCodeMatch code = buffer.ReadErrorCode();
            string reason = buffer.ReadString();

            QueueMatchResult(
                new MatchResultEventArgs
                {
                    ErrInfo = code,
                    Reason = reason,
                }
            );

            return true;
        }

        private bool OnMatchChat(SessionInfo sender, MessageBuffer buffer)
        {
            ErrorCodeMatch code = buffer.ReadErrorCode();
            string reason = buffer.ReadString();
            MatchChatModeType modeType = MatchChatModeType.All;
            string message = String.Empty;
            if (code == ErrorCodeMatch.Success)
            {
                modeType = buffer.ReadMatchChatModeType();
                message = buffer.ReadString();
            }

            QueueMatchChat(
                new MatchChatEventArgs
                {
                    ErrInfo = code,
                    Reason = reason,
                    From = sender,
                    ChatModeType = modeType,
                    Message = message
                }
            );

            return true;
        }

        /// <summary>
        /// On success, an int32 length is followed by that many bytes, the same layout
        /// SendRelayPacket writes. On failure data stays null.
        /// </summary>
        private bool OnMatchRelay(SessionInfo sender, MessageBuffer buffer)
        {
            ErrorCodeMatch code = buffer.ReadErrorCode();
            string reason = buffer.ReadString();
            int length = int.MinValue;
            byte[] data = null;
            if (code == ErrorCodeMatch.Success)
            {
                length = buffer.ReadInt32();
                data = buffer.Read(length);
            }

            QueueMatchRelay(
                new MatchRelayEventArgs
                {
                    ErrInfo = code,
                    Reason = reason,
                    From = sender,
                    BinaryUserData = data
                }
            );

            return true;
        }

        /// <summary>
        /// Runs handlers under the lock in arrival order. An unknown id or a throwing handler
        /// queues an exception for ExceptionOccurred, and the remaining packets are still handled.
        /// Handler return values are ignored.
        /// </summary>
        private void DispatchPackets(List<PacketMessage> packets)
        {
            lock (syncLock)
            {
                foreach (PacketMessage packet in packets)
                {
                    try
                    {
                        PacketHandler handler;
                        if (!packetHandlers.TryGetValue(packet.Header, out handler))
                        {
                            throw new Exception(String.Format("Unknown protocol. id: {0}", packet.Header));
                        }

                        if (handler != null)
                        {
                            handler(packet.Payload);
                        }
                    }
                    catch (Exception ex)
                    {
                        QueueException(ex);
                    }
                }
            }
        }

        private delegate bool PacketHandler(MessageBuffer msg);

        /// <summary>
        /// Adopts the server-assigned identity, clock and both sequence counters. A reconnect stops
        /// here, since OnInGameSessionList later signals that it is complete. A fresh connect then
        /// goes on by mode: Chat sends a join request, MatchMaking and MatchInGame report the join
        /// at once, and MatchInGame also pings straight away.
        /// </summary>
        private bool OnConnectResult(MessageBuffer buffer)
        {
            lock (syncLock)
            {
                string nickName = buffer.ReadString();
                SessionId sessionId = buffer.ReadSessionId();
                uint receivedSeq = buffer.ReadUInt32();
                uint sentSeq = buffer.ReadUInt32();
                long timestamp = buffer.ReadInt64();

                localSession = new SessionInfo(sessionId, nickName, false);

                // SyncServerTime sets hasServerTime, so heartbeats start in every mode once the
                // interval passes.
                SyncServerTime(timestamp);
                // The server's counters replace the local ones; on a reconnect this resumes
                // numbering where the server left off.
                SetSequences(receivedSeq, sentSeq);

                if (reconnectInfo == null)
                {
                    return false;
                }

                if (reconnectInfo.IsReconnect)
                {
                    return true;
                }

                switch (joinArgs.connectionMode)
                {
                    case ServiceTypes
                        .ServiceType.Chat:
                        //chat
                        SendJoinChannel(joinArgs.GroupName, joinArgs.ChannelInDate);
                        break;
                    case ServiceTypes
                        .ServiceType.MatchMaking:
                        //match making
                        QueueJoinChannel(
                            new JoinChannelEventArgs
                            {
                                Session = localSession,
                                ErrInfo = ErrorInfo.Success
                            }
                        );
                        break;
                    case ServiceTypes
                        .ServiceType.MatchInGame:
                        //match room
                        QueueJoinChannel(
                            new JoinChannelEventArgs
                            {
                                Session = localSession,
                                ErrInfo = ErrorInfo.Success
                            }
                        );
                        SendPing();
                        break;
                    // An unknown mode clears the session first, so HandleError reports a failed
                    // join rather than a leave.
                    default:
                        localSession = SessionInfo.None;
                        HandleError(
                            ErrorInfo.From(
                                ErrorCodeMatch.Close,
                                String.Format("Internal critical error: {0}", joinArgs.connectionMode)
                            )
                        );
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// In chat mode a Success close is torn down silently (notify is false); every other close
        /// is reported with a Disconnect detail and without reconnect.
        /// </summary>
        private bool OnClose(MessageBuffer buffer)
        {
            ErrorCodeMatch code = buffer.ReadErrorCode();
            string reason = buffer.ReadString();

            if (serviceType == ServiceTypes.ServiceType.Chat)
            {
                //chat
                if (code == ErrorCodeMatch.Success)
                {
                    HandleError(ErrorInfo.Success, false);
                }
                else
                {
                    HandleError(ErrorInfo.From(code, ErrorCodeMatch.Disconnect, reason));
                }
            }
            else
            {
                //match room, match making
                HandleError(ErrorInfo.From(code, ErrorCodeMatch.Disconnect, reason));
            }

            return true;
        }

        private bool OnReserved4(MessageBuffer buffer)
        {
            return false;
        }

        private bool OnReserved5(MessageBuffer buffer)
        {
            return false;
        }

        private bool OnReserved6(MessageBuffer buffer)
        {
            return false;
        }

        /// <summary>
        /// Reads the sequence number, sender and kind. Anything older than the next expected number
        /// is dropped, so packets replayed after a reconnect are ignored. For example, with
        /// lastReceivedSeq at 7, seq 6 is dropped, seq 7 moves it to 8, and seq 10 moves it to 11,
        /// because gaps are accepted. System and Chat kinds are not parsed here but still advance
        /// the counter.
        /// </summary>
        internal virtual bool HandleSequencedPacket(MessageBuffer buffer)
        {
            uint seq = buffer.ReadUInt32();
            SessionId sessionId = buffer.ReadSessionId();
            PacketKind kind = buffer.ReadPacketKind();

            if (seq < lastReceivedSeq)
            {
                return true;
            }

            switch (kind)
            {
                case PacketKind.System:
                    break;
                case PacketKind.Chat:
                    break;
                case PacketKind.Match:
                    HandleMatchPacket(sessionId, buffer);
                    break;
            }

            SetLastReceivedSeq(seq);
            return true;
        }

        /// <summary>
        /// Only queues the event; the connection state is not changed.
        /// </summary>
        private bool OnSystemNotification(MessageBuffer buffer)
        {
            SystemNotificationType type = buffer.ReadSystemNotificationType();
            string message = buffer.ReadString();

            QueueSystemNotification(
                new SystemNotificationEventArgs
                {
                    Type = type,
                    Message = message
                }
            );

            return true;
        }

        /// <summary>
        /// Any ack resets the idle timer and the heartbeat gate through SyncServerTime.
        /// </summary>
        private bool OnHeartbeatAck(MessageBuffer buffer)
        {
            uint
                serverTick =
                    buffer
                        .ReadUInt32();
            long timestamp = buffer.ReadInt64();
            SyncServerTime(timestamp);
            return true;
        }

        private bool OnReserved8(MessageBuffer buffer)
        {
            return false;
        }

        private bool OnReserved7(MessageBuffer buffer)
        {
            return false;
        }


        /// <summary>
        /// Must be called regularly by the owner; it is the only path that advances the state
        /// machine, flushes sends and raises events. Returns the number of callbacks run, or -1
        /// after a reported exception.
        /// </summary>
        public int
            Update
            ()
        {
            return Poll();
        }

        /// <summary>
        /// May block during PrepareConnect while an earlier connection winds down.
        /// </summary>
        public
            virtual bool
            Connect(
                TcpClientJoinArgs
                    args,
                out ErrorInfo
                    error
            )
        {
            return ConnectInternal(args, out error);
        }

        /// <summary>
        /// Leaving goes through HandleError with notify on and reconnect off. Listeners get
        /// LeaveChannel, or InGameLeaveSession in game mode (which also drops reconnect state), or
        /// a failed JoinChannel if no join had happened.
        /// </summary>
        public void Leave()
        {
            HandleError(ErrorInfo.From(ErrorCodeMatch.Success, ErrorCodeMatch.Internal_Critical));
        }

        public int GetSessionCountPublic()
        {
            return GetSessionCount();
        }

        public List<SessionInfo> GetSessionListPublic()
        {
            return GetSessionList();
        }


        public void RequestMatch(
            MatchType matchType,
            MatchModeType modeType,
            string matchCardIndate
        )
        {
            DoRequestMatch(matchType, modeType, matchCardIndate);
        }

        public void CancelMatch()
        {
            DoCancelMatch();
        }

        public void CreateRoom()
        {
            DoCreateRoom();
        }

        public void LeaveRoom()
        {
            DoLeaveRoom();
        }

        public void InviteUser(string nickName)
        {
            DoInviteUser(nickName);
        }

        public void AcceptInvitation(SessionId roomId, string roomToken)
        {
            DoAcceptInvitation(roomId, roomToken);
        }

        public void DeclineInvitation(SessionId roomId, string roomToken)
        {
            DoDeclineInvitation(roomId, roomToken);
        }

        public void KickUser(string nickName)
        {
            DoKickUser(nickName);
        }

        public void JoinGameRoom(string roomToken)
        {
            DoJoinGameRoom(roomToken);
        }

        public void SendGameResult(MatchGameResult result)
        {
            DoSendGameResult(result);
        }

        public void SendRelayData(byte[] data, int offset, int count)
        {
            DoSendRelayData(data, offset, count);
        }

        public void SendMatchChat(
            MatchChatModeType
                modeType,
            string message
        )
        {
            DoSendMatchChat(modeType, message);
        }

        public string GetSessionNickName(SessionId sessionId)
        {
            return LookupNickName(sessionId);
        }


        /// <summary>
        /// Reads state without the lock; the value may change right after it returns.
        /// </summary>
        public bool IsConnected()
        {
            return state == ConnectionState.ConnectionState.Open;
        }

        public SessionInfo GetLocalSession()
        {
            return localSession;
        }

        public bool IsSuperGamer()
        {
            return isSuperGamer;
        }

        public Latency GetLatency()
        {
            return latency;
        }

        /// <summary>
        /// Milliseconds since the last server time sync, or since the last ResetSequence.
        /// </summary>
        private long ElapsedSinceSync()
        {
            return Convert.ToInt64((DateTime.UtcNow - lastSyncUtc).TotalMilliseconds);
        }

        private void SyncServerTime(long timestamp)
        {
            lock (syncLock)
            {
                latency.RecordReceive();
                hasServerTime = true;
                serverTimestamp = timestamp;
                lastSyncUtc = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Moves the last server timestamp forward by the local time since it arrived, in the same
        /// units as the added milliseconds. A timestamp of 1,000,000 received 250 ms ago gives
        /// 1,000,250.
        /// </summary>
        private long EstimatedServerTime()
        {
            lock (syncLock)
            {
                return serverTimestamp + ElapsedSinceSync();
            }
        }

        /// <summary>
        /// Requires an answered ping or a ConnectResult since the last ping, and at least
        /// HeartbeatIntervalMs since that sync.
        /// </summary>
        private bool IsHeartbeatDue()
        {
            lock (syncLock)
            {
                if (!hasServerTime)
                {
                    return false;
                }

                if (ElapsedSinceSync() < Config.ProtocolLimits.HeartbeatIntervalMs)
                {
                    return false;
                }
            }

            //여기까지 온건 서버로부터 start time, timestamp 가 한번은 받아진 상태
            return true;
        }

        /// <summary>
        /// True when nothing has synced the clock for longer than IdleTimeoutMs; since only
        /// ConnectResult and heartbeat acks sync it, unanswered heartbeats lead here.
        /// </summary>
        private bool IsServerIdle()//서버의 상태확인
        {
            if (ElapsedSinceSync() > Config.ProtocolLimits.IdleTimeoutMs)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Also restarts lastSyncUtc, so the next connection's idle timer does not count time spent
        /// disconnected.
        /// </summary>
        private void ResetSequence()
        {
            lock (syncLock)
            {
                hasServerTime = false;
                lastReceivedSeq = 0;
                sendSeq = 0;

                lastSyncUtc = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Called by UpdateState in the Closed state. It returns false when no reconnect is
        /// pending. Once ReconnectTimeoutMs has passed since the window opened, it reports "Fail To
        /// Reconnect" and returns false, so UpdateState resets. Otherwise it starts the delay timer
        /// if it is stopped and returns true.
        /// </summary>
        private bool ShouldReconnect()
        {
            lock (syncLock)
            {
                if (reconnectInfo == null)
                {
                    return false;
                }

                if (!reconnectInfo.IsReconnect)
                {
                    return false;
                }

                //여기서부턴 reconnect mode

                long now = DateTime.Now.Ticks;
                if (((now - reconnectStartTicks) / TimeSpan.TicksPerMillisecond) >=
                    Config.ProtocolLimits.ReconnectTimeoutMs)
                {
                    HandleError(ErrorInfo.From(ErrorCodeMatch.Close, "Fail To Reconnect"));
                    return false;
                }

                if (!reconnectTimer.IsRunning)
                {
                    reconnectTimer.Start();
                }
            }

            return true;
        }

        private void SetSequences(uint receivedSeq, uint sentSeq)
        {
            lock (syncLock)
            {
                lastReceivedSeq = receivedSeq;
                sendSeq = sentSeq;
            }
        }


        /// <summary>
        /// Stores the next expected number, not the last one received. In C#'s default unchecked
        /// context, uint.MaxValue wraps to 0.
        /// </summary>
        internal void
            SetLastReceivedSeq(uint seq)
        {
            lock (syncLock)
            {
                lastReceivedSeq = seq + 1;
            }
        }

        /// <summary>
        /// Returns true once per delay period and grows the delay each time; with a factor of 2,
        /// the waits run 1000, 2000, then 4000 ms. The timer is reset here and restarted by the
        /// next ShouldReconnect call.
        /// </summary>
        private bool IsReconnectDelayElapsed()
        {
            lock (syncLock)
            {
                if (reconnectTimer.ElapsedMilliseconds > reconnectDelayMs)
                {
                    reconnectDelayMs *= Config.ProtocolLimits.ReconnectBackoffFactor;
                    reconnectTimer.Stop();
                    reconnectTimer.Reset();
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Rebuilds the join arguments with a fresh access token and client date, and for
        /// MatchInGame a new signature. It then connects again, keeping the session. Chat leaves
        /// the rest of the auth data as it was, and other modes end in an error.
        /// </summary>
        private void Reconnect()
        {
            ErrorInfo error = null;
            if (!IsReconnectDelayElapsed())
            {
                return;
            }

            joinArgs.IsReconnect = true;
            TcpClientJoinArgs args = joinArgs.Clone() as TcpClientJoinArgs;

            // The same client date goes into both AuthInfo and the signature input, so the two
            // match.
            string clientDate = RequestHelper.UtcTimestamp();

            args.AuthInfo.AccessToken = TokenStore.accessToken;
            args.AuthInfo.ClientDate = clientDate;
            if (args.connectionMode == ServiceTypes.ServiceType.Chat)
            {
            }
            else if (args.connectionMode == ServiceTypes.ServiceType.MatchInGame)
            {
                args.AuthInfo.Signature = RequestSigner.BuildKeyedQuery(
                    RequestHelper.GetSecretKey(),
                    HttpMethod2.STREAM,
                    ApiEndpoints.RelayServerUrl,
                    clientDate
                );
            }
            else
            {
                HandleError(
                    ErrorInfo.From(
                        ErrorCodeMatch.Internal_Critical,
                        "unknown reconnect type : " + args.connectionMode.ToString()
                    )
                );
                return;
            }

            // A failed attempt has already cleared joinArgs through ResetConnection, so the
            // arguments are put back for the Closed state to find. HandleError then takes the
            // reconnect branch again, and the next Closed state tries once more after a longer
            // delay.
            if (!ConnectInternal(args, out error))
            {
                joinArgs = args;
                error.Detail = ErrorCodeMatch.NetworkOffline;
                HandleError(error, true, true);
            }
        }

        /// <summary>
        /// Returns the backoff to its first 1000 ms delay and closes the reconnect window.
        /// </summary>
        internal void ClearReconnectInfo()
        {
            lock (syncLock)
            {
                reconnectInfo = null;

                reconnectTimer.Reset();
                reconnectDelayMs = 1000;
                reconnectStartTicks = Int64.MaxValue;
            }
        }

        /// <summary>
        /// Every request builder below writes a kind byte, a sub-id and its fields, then goes
        /// through SendPacket. All are sequenced and silently dropped unless the state is Open.
        /// </summary>
        internal void SendJoinChannel(string groupName, string channelInDate)
        {
            MessageBuffer buffer = new MessageBuffer();
            buffer.Write(PacketKind.Chat);
            buffer.Write(ChannelKind.Group);
            buffer.Write(groupName);
            buffer.Write(channelInDate);
            SendPacket(buffer);
        }

        private void SendMatchRequestPacket(MatchType matchType, MatchModeType modeType, string matchCardIndate)
        {
            MessageBuffer buffer = new MessageBuffer();
            buffer.Write(PacketKind.Match);
            buffer.Write(MatchPacketId.MatchRequest);
            buffer.Write(matchCardIndate);
            buffer.Write(matchType);
            buffer.Write(modeType);
            SendPacket(buffer);
        }

        private void SendCancelMatchPacket()
        {
            MessageBuffer buffer = new MessageBuffer();
            buffer.Write(PacketKind.Match);
            buffer.Write(MatchPacketId.CancelMatchRequest);
            SendPacket(buffer);
        }

        private void SendCreateRoomPacket()
        {
            MessageBuffer buffer = new MessageBuffer();
            buffer.Write(PacketKind.Match);
            buffer.Write(MatchPacketId.CreateRoomRequest);
            SendPacket(buffer);
        }

        private void SendLeaveRoomPacket()
        {
            MessageBuffer buffer = new MessageBuffer();
            buffer.Write(PacketKind.Match);
            buffer.Write(MatchPacketId.LeaveRoomRequest);
            SendPacket(buffer);
        }

        private void SendInviteUserPacket(string nickName)
        {
            MessageBuffer buffer = new MessageBuffer();
            buffer.Write(PacketKind.Match);
            buffer.Write(MatchPacketId.InviteUserRequest);
            buffer.Write(nickName);
            SendPacket(buffer);
        }

        private void SendAcceptInvitationPacket(SessionId roomId, string roomToken)
        {
            MessageBuffer buffer = new MessageBuffer();
            buffer.Write(PacketKind.Match);
            buffer.Write(MatchPacketId.AcceptInvitationRequest);
            buffer.Write(roomId);
            buffer.Write(roomToken);
            SendPacket(buffer);
        }

        private void SendDeclineInvitationPacket(SessionId roomId, string roomToken)
        {
            MessageBuffer buffer = new MessageBuffer();
            buffer.Write(PacketKind.Match);
            buffer.Write(MatchPacketId.DeclineInvitationRequest);
            buffer.Write(roomId);
            buffer.Write(roomToken);
            SendPacket(buffer);
        }

        private void SendKickUserPacket(string nickName)
        {
            MessageBuffer buffer = new MessageBuffer();
            buffer.Write(PacketKind.Match);
            buffer.Write(MatchPacketId.KickUserRequest);
            buffer.Write(nickName);
            SendPacket(buffer);
        }

        private void SendJoinGameRoomPacket(string roomToken)
        {
            MessageBuffer buffer = new MessageBuffer();
            buffer.Write(PacketKind.Match);
            buffer.Write(MatchPacketId.JoinGameRoomRequest);
            buffer.Write(roomToken);
            SendPacket(buffer);
        }

        private void SendGameResultPacket(MatchGameResult result)
        {
            MessageBuffer buffer = new MessageBuffer();
            buffer.Write(PacketKind.Match);
            buffer.Write(MatchPacketId.GameResultRequest);
            buffer.Write(result);
            SendPacket(buffer);
        }

        /// <summary>
        /// The byte count comes before the raw bytes, mirroring the layout OnMatchRelay reads.
        /// </summary>
        private void SendRelayPacket(byte[] data, int offset, int count)
        {
            MessageBuffer buffer = new MessageBuffer();
            buffer.Write(PacketKind.Match);
            buffer.Write(MatchPacketId.RelayDataRequest);
            buffer.Write(count);
            buffer.Write(data, offset, count, false);
            SendPacket(buffer);
        }

        private void SendMatchChatPacket(MatchChatModeType modeType, string message)
        {
            MessageBuffer buffer = new MessageBuffer();
            buffer.Write(PacketKind.Match);
            buffer.Write(MatchPacketId.MatchChatRequest);
            buffer.Write(modeType);
            buffer.Write(message);
            SendPacket(buffer);
        }

        /// <summary>
        /// Accepts the server certificate only when the platform reports no policy errors.
        /// </summary>
        private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Runs on a socket thread, or synchronously from ConnectInternal. It returns if Disconnect
        /// ran meanwhile, reports a failed connect through HandleError, runs the TLS handshake
        /// synchronously under the lock, then queues the Connect packet and starts the read loop.
        /// </summary>
        private void OnConnectCompleted(object sender, SocketAsyncEventArgs args)
        {
            lock (syncLock)
            {
                try
                {
                    if (isClosing)
                    {
                        return;
                    }

                    if (
                        args
                            .SocketError !=
                        SocketError
                            .Success
                        ||
                        !tcpClient
                            .Connected
                    )
                    {
                        HandleError(
                            ErrorInfo.From(args.SocketError, ErrorCodeMatch.Internal_Critical, ErrorCodeMatch.Failed,
                                "Connect failed."));
                        return;
                    }

                    sslStream = new SslStream(
                        tcpClient.GetStream(), false, ValidateServerCertificate
                    );
                    sslStream.AuthenticateAsClient("realtime.example");

                    // Open must be set before SendConnect, because EnqueueSend drops anything
                    // queued in other states; the packet is actually written by the next
                    // BeginSend.
                    SetState(ConnectionState.ConnectionState.Open);

                    SendConnect(
                        joinArgs.versionMajor,
                        joinArgs.versionMinor,
                        joinArgs.AuthInfo,
                        reconnectInfo
                    );

                    BeginReceive();
                }
                catch (Exception ex)
                {
                    QueueException(ex);
                    HandleError(ErrorInfo.From(ex));
                }
            }
        }

        /// <summary>
        /// Clears the flag first, so teardown and the next BeginSend see no write in flight. It
        /// consumes exactly the byte count passed as the async state, then starts the next chunk.
        /// When closing, the unsent bytes are left for ResetConnection to discard.
        /// </summary>
        private void OnWriteCompleted(IAsyncResult result)
        {
            lock (syncLock)
            {
                try
                {
                    isWriting = false;

                    int written = (int)result.AsyncState;
                    sslStream.EndWrite(result);

                    if (isClosing)
                    {
                        return;
                    }

                    sendBuffer.Consume(written);

                    BeginSend();
                }
                catch (Exception ex)
                {
                    QueueException(ex);
                    HandleError(ErrorInfo.From(ex));
                }
            }
        }

        /// <summary>
        /// Zero bytes means the server closed the stream; this is reported with reconnect
        /// requested, though HandleError drops the request in MatchMaking and only MatchInGame acts
        /// on it when Closed. Otherwise the data is appended, complete frames are parsed and
        /// dispatched, and the next read starts. A bad length prefix ends the connection without
        /// reconnect.
        /// </summary>
        private void OnReadCompleted(IAsyncResult result)
        {
            lock (syncLock)
            {
                try
                {
                    isReading = false;
                    if (isClosing)
                    {
                        return;
                    }

                    int read = sslStream.EndRead(result);
                    if (read <= 0)
                    {
                        HandleError(ErrorInfo.From(ErrorCodeMatch.Close, ErrorCodeMatch.Disconnect,
                            "Disconnected from server."), true, true);
                        return;
                    }

                    receiveBuffer.Append(readChunk, 0, read);

                    List<PacketMessage> packets;
                    if (!TryReadPackets(out packets))
                    {
                        HandleError(ErrorInfo.From(ErrorCodeMatch.Internal_Critical, ErrorCodeMatch.Broken,
                            "Local receive stream is broken."));
                        return;
                    }

                    DispatchPackets(packets);

                    BeginReceive();
                }
                catch (AuthenticationException authException)
                {
                    QueueException(authException);
                    HandleError(ErrorInfo.From(authException));
                }
                catch (Exception ex)
                {
                    QueueException(ex);
                    HandleError(ErrorInfo.From(ex));
                }
            }
        }

        /// <summary>
        /// Fixed-window quota: the window restarts once RelayWindowMs has passed since its start,
        /// then the request is added and rolled back if it exceeds the role's limit. With a
        /// hypothetical limit of 1000 and 600 already used, a 500-byte request brings the total to
        /// 1100, is refused, and the total returns to 600.
        /// </summary>
        private bool TryReserveRelayBytes(int
            count
        )
        {
            long now =
                DateTime
                    .Now.Ticks;

            long
                elapsedMs =
                    (now -
                     relayWindowStartTicks) /
                    TimeSpan
                        .TicksPerMillisecond;

            if (elapsedMs >=
                Config
                    .ProtocolLimits
                    .RelayWindowMs)
            {
                relayWindowStartTicks = now;
                relayBytesInWindow = 0;
            }

            relayBytesInWindow += count;

            if (!isSuperGamer)
            {
                if (relayBytesInWindow > Config.ProtocolLimits.MaxRelayBytes)
                {
                    relayBytesInWindow -= count;
                    return false;
                }
            }
            else
            {
                if (relayBytesInWindow > Config.ProtocolLimits.MaxSuperGamerRelayBytes)
                {
                    relayBytesInWindow -= count;
                    return false;
                }
            }

            return
                true;
        }

        #region Handler Dispatcher

        /// <summary>
        /// Only appends; nothing runs until the next Update.
        /// </summary>
        internal void EnqueueAction(Action action)
        {
            lock (syncLock)
            {
                pendingActions.Add(action);
            }
        }

        /// <summary>
        /// Each Queue method below captures its args and reads the subscriber field only when the
        /// action runs, so a handler subscribed before that Update still receives the event.
        /// </summary>
        internal void QueueSessionListInChannel(SessionListInChannelEventArgs args)
        {
            EnqueueAction(
                delegate
                {
                    if (SessionListInChannel != null)
                    {
                        SessionListInChannel(args);
                    }
                }
            );
        }

        /// <summary>
        /// Queued for a successful join, a failed join, and a completed reconnect.
        /// </summary>
        internal void QueueJoinChannel(JoinChannelEventArgs args)
        {
            EnqueueAction(
                delegate
                {
                    if (JoinChannel != null)
                    {
                        JoinChannel(args);
                    }
                }
            );
        }

        /// <summary>
        /// Also queued by AddSession when an entry with the same id is replaced.
        /// </summary>
        internal void QueueLeaveChannel(LeaveChannelEventArgs args)
        {
            EnqueueAction(
                delegate
                {
                    if (LeaveChannel != null)
                    {
                        LeaveChannel(args);
                    }
                }
            );
        }

        internal void QueueSessionOnline(SessionOnlineEventArgs args)
        {
            EnqueueAction(
                delegate
                {
                    if (SessionOnline != null)
                    {
                        SessionOnline(args);
                    }
                }
            );
        }

        internal void QueueSessionOffline(SessionOfflineEventArgs args)
        {
            EnqueueAction(
                delegate
                {
                    if (SessionOffline != null)
                    {
                        SessionOffline(args);
                    }
                }
            );
        }

        internal void QueueSystemNotification(SystemNotificationEventArgs args)
        {
            EnqueueAction(
                delegate
                {
                    if (SystemNotification != null)
                    {
                        SystemNotification(args);
                    }
                }
            );
        }

        private void QueueCreateRoom(MatchMakingInteractionEventArgs args)
        {
            EnqueueAction(
                delegate
                {
                    if (MatchMakingCreateRoom != null)
                    {
                        MatchMakingCreateRoom(args);
                    }
                }
            );
        }

        private void QueueInviteUser(MatchMakingInteractionEventArgs args)
        {
            EnqueueAction(
                delegate
                {
                    if (MatchMakingInviteUser != null)
                    {
                        MatchMakingInviteUser(args);
                    }
                }
            );
        }

        private void QueueResponseInvite(MatchMakingInteractionEventArgs args)
        {
            EnqueueAction(
                delegate
                {
                    if (MatchMakingResponseInvite != null)
                    {
                        MatchMakingResponseInvite(args);
                    }
                }
            );
        }

        private void QueueKickUser(MatchMakingInteractionEventArgs args)
        {
            EnqueueAction(
                delegate
                {
                    if (MatchMakingKickUser != null)
                    {
                        MatchMakingKickUser(args);
                    }
                }
            );
        }

        private void QueueUserListInRoom(MatchMakingGamerInfoListInRoomEventArgs args)
        {
            EnqueueAction(
                delegate
                {
                    if (MatchMakingUserListInRoom != null)
                    {
                        MatchMakingUserListInRoom(args);
                    }
                }
            );
        }

        private void QueueJoinUserInRoom(MatchMakingGamerInfoInRoomEventArgs args)
        {
            EnqueueAction(
                delegate
                {
                    if (MatchMakingJoinUserInRoom != null)
                    {
                        MatchMakingJoinUserInRoom(args);
                    }
                }
            );
        }

        private void QueueLeaveUserInRoom(MatchMakingGamerInfoInRoomEventArgs args)
        {
            EnqueueAction(
                delegate
                {
                    if (MatchMakingLeaveUserInRoom != null)
                    {
                        MatchMakingLeaveUserInRoom(args);
                    }
                }
            );
        }

        private void QueueDestroyRoom(MatchMakingInteractionEventArgs args)
        {
            EnqueueAction(
                delegate
                {
                    if (MatchMakingDestroyRoom != null)
                    {
                        MatchMakingDestroyRoom(args);
                    }
                }
            );
        }

        private void
            QueueInvitedRoom
            (
                MatchMakingInvitedRoomEventArgs
                    args
            )
        {
            EnqueueAction(
                delegate
                {
                    if (MatchMakingInvitedRoom != null)
                    {
                        MatchMakingInvitedRoom(args);
                    }
                }
            );
        }

        private void QueueMatchMakingResponse(MatchMakingResponseEventArgs args)
        {
            EnqueueAction(
                delegate
                {
                    if (MatchMakingResponse != null)
                    {
                        MatchMakingResponse(args);
                    }
                }
            );
        }

        private void QueueInGameSessionList(MatchInGameSessionListEventArgs args)
        {
            EnqueueAction(
                delegate
                {
                    if (MatchInGameSessionList != null)
                    {
                        MatchInGameSessionList(args);
                    }
                }
            );
        }

        private void QueueInGameAccess(MatchInGameSessionEventArgs args)
        {
            EnqueueAction(
                delegate
                {
                    if (MatchInGameAccess != null)
                    {
                        MatchInGameAccess(args);
                    }
                }
            );
        }

        private void QueueInGameLeaveSession(MatchInGameSessionEventArgs args)
        {
            EnqueueAction(
                delegate
                {
                    if (MatchInGameLeaveSession != null)
                    {
                        MatchInGameLeaveSession(args);
                    }
                }
            );
        }

        private void QueueInGameOnlineSession(MatchInGameSessionEventArgs args)
        {
            EnqueueAction(
                delegate
                {
                    if (MatchInGameOnlineSession != null)
                    {
                        MatchInGameOnlineSession(args);
                    }
                }
            );
        }

        /// <summary>
        /// Also queued by HandleError for the local user when a MatchInGame connection drops and a
        /// reconnect starts.
        /// </summary>
        private void QueueInGameOfflineSession(MatchInGameSessionEventArgs args)
        {
            EnqueueAction(
                delegate
                {
                    if (MatchInGameOfflineSession != null)
                    {
                        MatchInGameOfflineSession(args);
                    }
                }
            );
        }

        private void QueueChangeSuperGamer(MatchInGameChangeSuperGamerEventArgs args)
        {
            EnqueueAction(
                delegate
                {
                    if (MatchInGameChangeSuperGamer != null)
                    {
                        MatchInGameChangeSuperGamer(args);
                    }
                }
            );
        }

        /// <summary>
        /// The only event here that takes no arguments.
        /// </summary>
        private void QueueGameStart()
        {
            EnqueueAction(
                delegate
                {
                    if (MatchInGameStart != null)
                    {
                        MatchInGameStart();
                    }
                }
            );
        }

        private void QueueMatchResult(MatchResultEventArgs args)
        {
            EnqueueAction(
                delegate
                {
                    if (MatchResult != null)
                    {
                        MatchResult(args);
                    }
                }
            );
        }

        private void QueueMatchRelay(MatchRelayEventArgs args)
        {
            EnqueueAction(
                delegate
                {
                    if (MatchRelay != null)
                    {
                        MatchRelay(args);
                    }
                }
            );
        }

        private void QueueMatchChat(MatchChatEventArgs args)
        {
            EnqueueAction(
                delegate
                {
                    if (MatchChat != null)
                    {
                        MatchChat(args);
                    }
                }
            );
        }

        /// <summary>
        /// Lets exceptions caught on socket threads reach ExceptionOccurred on the thread that
        /// calls Update.
        /// </summary>
        private void QueueException(Exception exception)
        {
            EnqueueAction(
                delegate
                {
                    if (ExceptionOccurred != null)
                    {
                        ExceptionOccurred(exception);
                    }
                }
            );
        }
        #endregion

    }
}
