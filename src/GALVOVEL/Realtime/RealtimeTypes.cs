// The realtime protocol's ids and states and the event delegates, as the realtime files name and call them.
// Each enum written on the wire is one byte (ErrorCodeMatch two, SessionId/ChannelId four); the stand-in server uses these same values.
using System;

namespace GALVOVEL.Realtime
{
    public enum SessionId : uint { None = uint.MaxValue }

    public enum ChannelId : uint { None = uint.MaxValue }

    public enum ChannelType { None = 0, Public = 1 }

    public enum ErrorCodeMatch : ushort
    {
        Success = 0, Exception, Failed, Close, Disconnect, Broken, SocketError, Internal_Critical, NetworkOffline,
        SessionReconnect, SessionReconnectOrigin, SessionOffline, InvalidChannel, InvalidOperation, InvalidSession,
        BannedChat, AlreadyOnline, Match_Making_KickedByOwner
    }

    public enum SystemNotificationType { TheGalvovel = 0 }

    public enum MatchType { Null = 0, Random, MMR, Point, End }

    public enum MatchModeType { Null = 0, Melee, OneOnOne, TeamOnTeam, End }

    public enum MatchChatModeType { All = 0 }

    public delegate void SessionListInChannelHandler(SessionListInChannelEventArgs args);
    public delegate void JoinChannelEventHandler(JoinChannelEventArgs args);
    public delegate void LeaveChannelEventHandler(LeaveChannelEventArgs args);
    public delegate void SessionOnlineEventHandler(SessionOnlineEventArgs args);
    public delegate void SessionOfflineEventHandler(SessionOfflineEventArgs args);
    public delegate void SystemNotificationEventHandler(SystemNotificationEventArgs args);

    public delegate void MatchMakingCreateRoomEventHandler(MatchMakingInteractionEventArgs args);
    public delegate void MatchMakingInviteUserEventHandler(MatchMakingInteractionEventArgs args);
    public delegate void MatchMakingResponseInviteEventHandler(MatchMakingInteractionEventArgs args);
    public delegate void MatchMakingKickUserEventHandler(MatchMakingInteractionEventArgs args);
    public delegate void MatchMakingDestoryRoomEventHandler(MatchMakingInteractionEventArgs args);
    public delegate void MatchMakingUserListInRoomEventHandler(MatchMakingGamerInfoListInRoomEventArgs args);
    public delegate void MatchMakingJoinUserInRoomEventHandler(MatchMakingGamerInfoInRoomEventArgs args);
    public delegate void MatchMakingLeaveUserInRoomEventHandler(MatchMakingGamerInfoInRoomEventArgs args);
    public delegate void MatchMakingInvitedRoomEventHandler(MatchMakingInvitedRoomEventArgs args);
    public delegate void MatchMakingResponseEventHandler(MatchMakingResponseEventArgs args);

    public delegate void MatchInGameSessionListEventHandler(MatchInGameSessionListEventArgs args);
    public delegate void MatchInGameAccessEventHandler(MatchInGameSessionEventArgs args);
    public delegate void MatchInGameLeaveSessionEventHandler(MatchInGameSessionEventArgs args);
    public delegate void MatchInGameOnlineSessionEventHandler(MatchInGameSessionEventArgs args);
    public delegate void MatchInGameOfflineSessionEventHandler(MatchInGameSessionEventArgs args);
    public delegate void MatchInGameChangeSuperGamerEventHandler(MatchInGameChangeSuperGamerEventArgs args);
    public delegate void MatchInGameStartEventHandler();
    public delegate void MatchResultEventHandler(MatchResultEventArgs args);
    public delegate void MatchRelayEventHandler(MatchRelayEventArgs args);
    public delegate void MatchChatEventHandler(MatchChatEventArgs args);
    public delegate void ExceptionEventHandler(Exception e);

    public delegate void ChatEventHandler(ChatEventArgs args);
    public delegate void NotificationEventHandler(NotificationEventArgs args);
    public delegate void WhisperEventHandler(WhisperEventArgs args);
    public delegate void GlobalChatEventHandler(GlobalChatEventArgs args);
    public delegate void RecentChatLogsEventHandler(RecentChatLogsEventArgs args);
}

namespace ServiceTypes
{
    internal enum ServiceType { None, Chat, MatchMaking, MatchInGame }
}

namespace ConnectionState
{
    internal enum ConnectionState { None, Pending, Open, Closing, Closed }
}

namespace Protocol
{
    internal enum PacketId
    {
        Connect = 1, ConnectResult, Close, Reserved4, Reserved5, Reserved6, Reserved7, Reserved8,
        Heartbeat, HeartbeatAck, SequencedSend, SequencedReceive, SystemNotification
    }
}

namespace Status
{
    internal enum PacketKind { System = 1, Chat, Match }
}

namespace Results
{
    internal enum MatchPacketId
    {
        // requests (client to server)
        MatchRequest = 1, CancelMatchRequest, CreateRoomRequest, LeaveRoomRequest, InviteUserRequest, AcceptInvitationRequest,
        DeclineInvitationRequest, KickUserRequest, JoinGameRoomRequest, GameResultRequest, RelayDataRequest, MatchChatRequest,
        // results (server to client)
        CreateRoomResult, InviteUserResult, ResponseInviteResult, KickUserResult, UserListInRoom, JoinUserInRoom, LeaveUserInRoom,
        DestroyRoom, InvitedRoom, MatchMakingResponse, InGameSessionList, InGameAccess, InGameLeaveSession, InGameOnlineSession,
        InGameOfflineSession, ChangeSuperGamer, GameStart, MatchResult, MatchChat, MatchRelay
    }
}

namespace Lobby
{
    internal enum ChannelKind
    {
        // requests (client to server)
        Group = 1, LeaveChannel, SendChat, SendWhisper, SendGlobalChat,
        // informs (server to client)
        JoinNew, JoinOther, LeaveOwner, LeaveOther, OnlineOther, Notification, ChatMessage, WhisperMessage, GlobalChatMessage, RecentChatLogs
    }
}
