using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using ChatClient;
using GALVOVEL;
using GALVOVEL.CustomScriptableObject;
using GALVOVEL.Realtime;
using MatchType = GALVOVEL.Realtime.MatchType;
using GALVOVEL.Utils;
using StandIn;
using UnityEngine;

/// <summary>The game's part: Galvovel.Match.Poll() each frame.</summary>
public class MatchPoll : MonoBehaviour
{
    private void Update()
    {
        Galvovel.Match.Poll();
    }
}

public class RealtimeTests : HostTest, IDisposable
{
    private readonly RealtimeServer realtime = new RealtimeServer(ApiRoutes.ApiEndpoints.MatchMakingPort);
    private readonly GameObject game = new GameObject();

    public RealtimeTests()
    {
        // a new game start: a new Galvovel.Match, made after Initialize as a game makes it
        typeof(Singleton<GameMatchFunctions>).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        SignIn(CustomNetworkType.HTTP_CLIENT);
        game.AddComponent<MatchPoll>();
    }

    public new void Dispose()
    {
        UnityEngine.Object.Destroy(game);
        realtime.Dispose();
        base.Dispose();
    }

    private static GameMatchFunctions Match => Galvovel.Match;

    private JoinChannelEventArgs JoinMatchMaking()
    {
        return Wait<JoinChannelEventArgs>(done =>
        {
            Match.OnJoinMatchMakingServer = a => done(a);
            Assert.True(Match.JoinMatchMakingServer(out _));
        });
    }

    private MatchMakingResponseEventArgs RequestMatch()
    {
        return Wait<MatchMakingResponseEventArgs>(done =>
        {
            Match.OnMatchMakingResponse = a => done(a);
            Match.RequestMatchMaking(MatchType.Random, MatchModeType.OneOnOne, "card-1");
        });
    }

    /// <summary>Match-making, then the in-game server at the address it gave, then its game room until the game starts.</summary>
    private MatchInGameSessionListEventArgs JoinGameRoom()
    {
        JoinMatchMaking();
        var room = RequestMatch().RoomInfo;
        var joined = Wait<JoinChannelEventArgs>(done =>
        {
            Match.OnSessionJoinInServer = a => done(a);
            Assert.True(Match.JoinGameServer(room.m_inGameServerEndPoint.m_address, room.m_inGameServerEndPoint.m_port, false, out _));
        });
        Assert.Equal(ErrorCodeMatch.Success, joined.ErrInfo.Category);

        MatchInGameSessionListEventArgs list = null;
        Match.OnSessionListInServer = a => list = a;
        Wait<bool>(done =>
        {
            Match.OnMatchInGameStart = () => done(true);
            Match.JoinGameRoom(room.m_inGameRoomToken);
        });
        return list;
    }

    [Fact]
    public void JoinMatchMakingServer_SignsInWithTheAccessTokenAndTheSecretKey()
    {
        var joined = JoinMatchMaking();

        Assert.Equal(ErrorCodeMatch.Success, joined.ErrInfo.Category);
        Assert.Equal("at-1", joined.Session.NickName);
        Assert.True(Match.IsMatchServerConnect());
        var login = realtime.Logins.Single();
        Assert.Equal(("app-1", "at-1"), (login.ClientAppId, login.AccessToken));
        var text = string.Join("&", new[] { login.ClientDate, login.OsVersion, login.SDKVersion, login.Device, "STREAM", "https://match.playcloud.example", "" }
            .Select(Uri.EscapeDataString));
        var expected = Convert.ToHexString(new HMACSHA256(Encoding.ASCII.GetBytes("at-1")).ComputeHash(Encoding.ASCII.GetBytes(text))).ToLower();
        Assert.Equal(expected, login.Signature);
    }

    [Fact]
    public void JoinMatchMakingServer_BeforeSignInFailsLocally()
    {
        typeof(Galvovel).Assembly.GetType("RequestHelpers.RequestHelper")
            .GetField("secretKey", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Assert.True(Galvovel.Initialize(Settings(CustomNetworkType.HTTP_CLIENT)).IsSuccess());

        var error = Assert.Throws<Exception>(() => Match.JoinMatchMakingServer(out _));

        Assert.Equal("Login is yet", error.Message);
        Assert.Empty(realtime.Logins);
    }

    [Fact]
    public void JoinMatchMakingServer_WithNoServerRaisesTheConnectError()
    {
        realtime.Dispose();
        JoinChannelEventArgs joined = null;
        Match.OnJoinMatchMakingServer = a => joined = a;

        // the refusal comes at once or later, as the socket reports it
        if (Match.JoinMatchMakingServer(out var error))
        {
            Assert.True(HostLoop.RunUntil(() => joined != null));
            error = joined.ErrInfo;
        }

        Assert.Equal(System.Net.Sockets.SocketError.ConnectionRefused, error.SocketErrorCode);
        Assert.False(Match.IsMatchServerConnect());
    }

    [Theory]
    [InlineData(ErrorCodeMatch.Success)]
    [InlineData(ErrorCodeMatch.InvalidOperation)]
    public void RequestMatchMaking_RaisesTheResponseWithTheGameRoom(ErrorCodeMatch code)
    {
        JoinMatchMaking();
        realtime.Code = code;

        var response = RequestMatch();

        Assert.Equal(code, response.ErrInfo);
        if (code == ErrorCodeMatch.Success)
        {
            Assert.Equal("card-1", response.MatchCardIndate);
            Assert.Equal(("127.0.0.1", realtime.Port), (response.RoomInfo.m_inGameServerEndPoint.m_address, (int)response.RoomInfo.m_inGameServerEndPoint.m_port));
            Assert.Equal("game-card-1", response.RoomInfo.m_inGameRoomToken);
        }
        else
        {
            Assert.Null(response.RoomInfo);
        }
    }

    [Fact]
    public void CancelMatchMaking_RaisesAResponseWithoutARoom()
    {
        JoinMatchMaking();

        var response = Wait<MatchMakingResponseEventArgs>(done =>
        {
            Match.OnMatchMakingResponse = a => done(a);
            Match.CancelMatchMaking();
        });

        Assert.Equal(ErrorCodeMatch.Close, response.ErrInfo);
        Assert.Null(response.RoomInfo);
    }

    [Fact]
    public void CreateMatchRoom_RaisesCreateAndTheUserList()
    {
        var me = JoinMatchMaking().Session;
        MatchMakingGamerInfoListInRoomEventArgs list = null;
        Match.OnMatchMakingRoomUserList = a => list = a;

        var created = Wait<MatchMakingInteractionEventArgs>(done =>
        {
            Match.OnMatchMakingRoomCreate = a => done(a);
            Match.CreateMatchRoom();
        });

        Assert.Equal(ErrorCodeMatch.Success, created.ErrInfo);
        Assert.True(HostLoop.RunUntil(() => list != null));
        Assert.Equal((me.SessionId, "at-1"), (list.UserInfos.Single().m_sessionId, list.UserInfos.Single().m_nickName));
    }

    [Fact]
    public void LeaveMatchRoom_RaisesLeaveAndDestroyForTheOwner()
    {
        JoinMatchMaking();
        Match.CreateMatchRoom();
        MatchMakingGamerInfoInRoomEventArgs left = null;
        Match.OnMatchMakingRoomLeave = a => left = a;

        var destroyed = Wait<MatchMakingInteractionEventArgs>(done =>
        {
            Match.OnMatchMakingRoomDestory = a => done(a);
            Match.LeaveMatchRoom();
        });

        Assert.Equal(ErrorCodeMatch.Success, destroyed.ErrInfo);
        Assert.Equal("at-1", left.UserInfo.m_nickName);
    }

    [Fact]
    public void InviteUser_RaisesTheResultAndTheInviteesInvitation()
    {
        var me = JoinMatchMaking().Session;
        Match.CreateMatchRoom();
        MatchMakingInteractionEventArgs invited = null;
        Match.OnMatchMakingRoomInvite = a => invited = a;

        var invitation = Wait<MatchMakingInvitedRoomEventArgs>(done =>
        {
            Match.OnMatchMakingRoomSomeoneInvited = a => done(a);
            Match.InviteUser("at-1");
        });

        Assert.Equal(ErrorCodeMatch.Success, invited.ErrInfo);
        Assert.Equal((me.SessionId, "room-" + (uint)me.SessionId, "at-1"),
            (invitation.RoomId, invitation.RoomToken, invitation.InviteUserInfo.m_nickName));
    }

    [Fact]
    public void AcceptInvitation_JoinsTheRoom()
    {
        var me = JoinMatchMaking().Session;
        MatchMakingInteractionEventArgs response = null;
        Match.OnMatchMakingRoomInviteResponse = a => response = a;

        var join = Wait<MatchMakingGamerInfoInRoomEventArgs>(done =>
        {
            Match.OnMatchMakingRoomJoin = a => done(a);
            Match.AcceptInvitation((SessionId)7u, "room-7");
        });

        Assert.Equal(ErrorCodeMatch.Success, response.ErrInfo);
        Assert.Equal(me.SessionId, join.UserInfo.m_sessionId);
    }

    [Fact]
    public void DeclineInvitation_RaisesTheResponse()
    {
        JoinMatchMaking();
        realtime.Code = ErrorCodeMatch.InvalidSession;

        var response = Wait<MatchMakingInteractionEventArgs>(done =>
        {
            Match.OnMatchMakingRoomInviteResponse = a => done(a);
            Match.DeclineInvitation((SessionId)7u, "room-7");
        });

        Assert.Equal(ErrorCodeMatch.InvalidSession, response.ErrInfo);
    }

    [Fact]
    public void KickUser_RaisesTheResultAndTheKickedUsersLeave()
    {
        JoinMatchMaking();
        Match.CreateMatchRoom();
        MatchMakingInteractionEventArgs kick = null;
        Match.OnMatchMakingRoomKick = a => kick = a;

        var left = Wait<MatchMakingGamerInfoInRoomEventArgs>(done =>
        {
            Match.OnMatchMakingRoomLeave = a => done(a);
            Match.KickUser("at-1");
        });

        Assert.Equal(ErrorCodeMatch.Success, kick.ErrInfo);
        Assert.Equal((ErrorCodeMatch.Match_Making_KickedByOwner, "at-1"), (left.ErrInfo, left.UserInfo.m_nickName));
    }

    [Fact]
    public void ChatToMatchRoom_RaisesTheRoomsChat()
    {
        JoinMatchMaking();

        var chat = Wait<MatchChatEventArgs>(done =>
        {
            Match.OnMatchMakingRoomChat = a => done(a);
            Match.ChatToMatchRoom("hello room");
        });

        Assert.Equal(("hello room", "at-1"), (chat.Message, chat.From.NickName));
    }

    [Fact]
    public void LeaveMatchMakingServer_RaisesLeaveAndCloses()
    {
        JoinMatchMaking();

        var left = Wait<LeaveChannelEventArgs>(done =>
        {
            Match.OnLeaveMatchMakingServer = a => done(a);
            Match.LeaveMatchMakingServer();
        });

        Assert.Equal("at-1", left.Session.NickName);
        Assert.False(Match.IsMatchServerConnect());
    }

    [Fact]
    public void JoinGameRoom_GetsTheSessionListAccessAndSuperGamer()
    {
        MatchInGameSessionEventArgs access = null;
        Match.OnMatchInGameAccess = a => access = a;

        var list = JoinGameRoom();

        var me = Match.GetMySessionId();
        Assert.Equal("game-card-1", list.RoomInfo.m_inGameRoomToken);
        Assert.Equal(me, list.GameRecords.Single().m_sessionId);
        Assert.Equal((me, true), (access.GameRecord.m_sessionId, access.GameRecord.m_isSuperGamer));
        Assert.True(Match.IsSuperGamer());
        Assert.True(Match.IsInGameServerConnect());
        Assert.Equal("at-1", Match.GetNickNameBySessionId(me));
    }

    [Fact]
    public void SendDataToInGameRoom_RelaysTheDataToTheRoom()
    {
        JoinGameRoom();

        var relay = Wait<MatchRelayEventArgs>(done =>
        {
            Match.OnMatchRelay = a => done(a);
            Match.SendDataToInGameRoom(new byte[] { 9, 8, 7, 6 }, 1, 2);
        });

        Assert.Equal(new byte[] { 8, 7 }, relay.BinaryUserData);
        Assert.Equal(Match.GetMySessionId(), relay.From.SessionId);
        Assert.Throws<Exception>(() => Match.SendDataToInGameRoom(new byte[40 * 1024]));
    }

    [Fact]
    public void ChatToGameRoom_RaisesTheRoomsChat()
    {
        JoinGameRoom();

        var chat = Wait<MatchChatEventArgs>(done =>
        {
            Match.OnMatchChat = a => done(a);
            Match.ChatToGameRoom(MatchChatModeType.All, "gg");
        });

        Assert.Equal(("gg", Match.GetMySessionId()), (chat.Message, chat.From.SessionId));
    }

    [Fact]
    public void MatchEnd_RaisesTheMatchResult()
    {
        JoinGameRoom();
        realtime.Code = ErrorCodeMatch.Failed;

        var result = Wait<MatchResultEventArgs>(done =>
        {
            Match.OnMatchResult = a => done(a);
            Match.MatchEnd(new MatchGameResult { m_winners = new List<SessionId> { Match.GetMySessionId() } });
        });

        Assert.Equal(ErrorCodeMatch.Failed, result.ErrInfo);
    }

    [Fact]
    public void Latency_IsMeasuredFromTheHeartbeat()
    {
        JoinGameRoom();

        Assert.True(HostLoop.RunUntil(() => Match.Latency().MinLatency != long.MaxValue));
        var latency = Match.Latency();
        Assert.InRange(latency.NowLatency, 0, latency.MaxLatency);
    }

    [Fact]
    public void LeaveGameServer_RaisesLeave()
    {
        JoinGameRoom();

        var left = Wait<MatchInGameSessionEventArgs>(done =>
        {
            Match.OnLeaveInGameServer = a => done(a);
            Match.LeaveGameServer();
        });

        Assert.Equal("at-1", left.GameRecord.m_nickname);
        Assert.False(Match.IsInGameServerConnect());
    }

    [Fact]
    public void InGame_ReconnectsAfterTheServerDropsTheSocket()
    {
        JoinGameRoom();
        var me = Match.GetMySessionId();
        MatchInGameSessionEventArgs offline = null;
        Match.OnSessionOffline = a => offline = a;

        var rejoined = Wait<JoinChannelEventArgs>(done =>
        {
            Match.OnSessionJoinInServer = a => done(a);
            realtime.Drop();
        });

        Assert.Equal(me, offline.GameRecord.m_sessionId);
        Assert.Equal((ErrorCodeMatch.Success, ErrorCodeMatch.SessionReconnectOrigin), (rejoined.ErrInfo.Category, rejoined.ErrInfo.Detail));
        Assert.Equal(me, Match.GetMySessionId());
        Assert.True(Match.IsInGameServerConnect());
    }

    [Fact]
    public void GetMatchList_ReadsTheMatchCards()
    {
        server.Set("GET", "/matchmake/v2", 200, "{\"rows\":[{\"inDate\":\"card-1\"}]}");

        var bro = Wait<GalvovelReturnObject>(done => Match.GetMatchList(b => done(b)));

        Assert.Equal("card-1", bro.GetReturnValuetoJSON()["rows"][0]["inDate"].ToString());
        Assert.Equal("at-1", server.Last("GET", "/matchmake/v2").Headers["access_token"]);
    }

    [Theory]
    [InlineData(MatchType.Point, MatchModeType.TeamOnTeam, "/matchmake/v2/g-1/point/TeamOnTeam/card-1/?limit=5&offset=m-9")]
    [InlineData(MatchType.MMR, MatchModeType.Melee, null)]
    [InlineData(MatchType.End, MatchModeType.OneOnOne, null)]
    public void GetMatchRecord_AsksForTheGamersRecordsOrRefusesBadTypes(MatchType type, MatchModeType mode, string path)
    {
        server.Set("GET", "/matchmake/v2/g-1/point/TeamOnTeam/card-1/", 200, "{\"rows\":[]}");

        var bro = Match.GetMatchRecord("g-1", type, mode, "card-1", 5, "m-9");

        Assert.Equal(path, server.Last("GET", "/matchmake/v2/")?.Path);
        Assert.Equal(path == null ? "BadRequestException" : null, bro.ErrorCode);
    }

    [Fact]
    public void IsGameRoomActivate_ReadsTheRoomState()
    {
        server.Set("GET", "/matchmake/v1.1/room", 200, "{\"activate\":true}");

        var bro = Match.IsGameRoomActivate();

        Assert.Equal("True", bro.GetReturnValuetoJSON()["activate"].ToString());
    }

    [Fact]
    public void ChatClient_JoinsChatsWhispersAndLeavesAChannel()
    {
        var chat = new ChannelChatClient();
        JoinChannelEventArgs joined = null;
        ChatEventArgs message = null;
        WhisperEventArgs whisper = null;
        GlobalChatEventArgs global = null;
        LeaveChannelEventArgs left = null;
        chat.JoinChannel = a => joined = a;
        chat.ChatMessageReceived = a => message = a;
        chat.WhisperReceived = a => whisper = a;
        chat.GlobalChatReceived = a => global = a;
        chat.LeaveChannel = a => left = a;
        bool Until(Func<bool> done) => HostLoop.RunUntil(() => { chat.Update(); return done(); });

        Assert.True(chat.Connect(new TcpClientJoinArgs
        {
            ServerAddress = "127.0.0.1", ServerPort = (ushort)realtime.Port, ChannelType = ChannelType.Public, GroupName = "lobby",
            ChannelInDate = "c-1", AuthInfo = new AuthClientInfo { AccessToken = "kim" }
        }, out _));
        Assert.True(Until(() => joined != null));
        Assert.Equal((ErrorCodeMatch.Success, "kim"), (joined.ErrInfo.Category, joined.Session.NickName));

        chat.SendChat("hi", ChannelType.Public);
        chat.SendWhisper("kim", "psst");
        chat.SendGlobalChat("all");
        Assert.True(Until(() => message != null && whisper != null && global != null));
        Assert.Equal(("kim", "hi"), (message.From.NickName, message.Message));
        Assert.Equal(("kim", "kim", "psst"), (whisper.From.NickName, whisper.To.NickName, whisper.Message));
        Assert.Equal(("kim", "all"), (global.From.NickName, global.Message));

        // a refused chat keeps the sender's session as it is
        message = null;
        realtime.Code = ErrorCodeMatch.BannedChat;
        chat.SendChat("hi", ChannelType.Public);
        Assert.True(Until(() => message != null));
        Assert.Equal(ErrorCodeMatch.BannedChat, message.ErrInfo.Category);
        Assert.Equal("kim", chat.GetSessionList(ChannelType.Public).Single().NickName);
        Assert.Null(left);

        chat.Leave(ChannelType.Public);
        Assert.True(Until(() => left != null));
        Assert.Equal(0, chat.GetSessionCount(ChannelType.Public));
    }
}

public class ChatFilterTests
{
    [Fact]
    public void GlobalChatFilter_MasksWordsIgnoringCaseAndSpaces()
    {
        GlobalChatFilter.AddChatFilter("bad");
        GlobalChatFilter.SetChatFilterReplacementChar('#');

        Assert.False(GlobalChatFilter.IsEmpty);
        Assert.Equal("so ### # # # fine", GlobalChatFilter.Filtering("so BaD b a d fine"));

        // a word at the start of, or inside, a longer word's path that then breaks off
        GlobalChatFilter.AddChatFilter("badge");
        GlobalChatFilter.AddChatFilter("kill");
        GlobalChatFilter.AddChatFilter("skull");
        Assert.Equal("a ### guy, no s####", GlobalChatFilter.Filtering("a bad guy, no skill"));
        Assert.Equal("so ### g", GlobalChatFilter.Filtering("so bad g"));

        GlobalChatFilter.Clear();
        Assert.True(GlobalChatFilter.IsEmpty);
        Assert.Equal("so bad", GlobalChatFilter.Filtering("so bad"));
    }

    [Fact]
    public void GlobalBlockedUserList_AddsFindsAndRemovesUsers()
    {
        GlobalBlockedUserList.AddUser("Kim");

        Assert.True(GlobalBlockedUserList.IsExists("KIM"));
        Assert.True(GlobalBlockedUserList.RemoveUser("kim"));
        Assert.False(GlobalBlockedUserList.IsExists("Kim"));
        Assert.False(GlobalBlockedUserList.RemoveUser("Kim"));
    }

    [Theory]
    [InlineData("lee", "leeds")]
    [InlineData("leeds", "lee")]
    public void GlobalBlockedUserList_RemovingOneUserKeepsAnotherOnTheSameBranch(string removed, string kept)
    {
        GlobalBlockedUserList.AddUser("lee");
        GlobalBlockedUserList.AddUser("leeds");

        Assert.True(GlobalBlockedUserList.RemoveUser(removed));

        Assert.False(GlobalBlockedUserList.IsExists(removed));
        Assert.True(GlobalBlockedUserList.IsExists(kept));
        Assert.True(GlobalBlockedUserList.RemoveUser(kept));
    }
}
