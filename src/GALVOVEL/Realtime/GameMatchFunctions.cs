/*
 * Wraps two realtime connections, one for matchmaking and one for the in-game server, and adds
 * HTTP calls that fetch the match list, a player's match records and game-room activity. The
 * constructor creates both connections, fills the shared auth record from settings, and subscribes
 * private handlers to every connection event. Each handler forwards to a public delegate field
 * only when that field is set. Both join methods refresh the shared auth record with the current
 * token, timestamp and signature before connecting. Poll updates the matchmaking connection and
 * then the in-game one, and returns the sum of their results.
 */
using System;
using GALVOVEL.Utils;
using ChatClient;
using RequestHelpers;
using Auth;
using App.Signing;
using RequestFactories;
using Messages;
using ApiRoutes;
using ServiceTypes;

namespace GALVOVEL.Realtime
{
    /// <summary>
    /// Callers receive events by assigning the public delegate fields below. The private handlers
    /// at the end of the class check each field for null before invoking it, so events for an
    /// unassigned field are dropped without error.
    /// </summary>
    public class GameMatchFunctions : Singleton<GameMatchFunctions>
    {
        #region EventHandler

        /// <summary>
        /// These eight fields receive events from the in-game connection. OnLeaveInGameServer is
        /// fed from two sources: the connection's LeaveChannel event and its
        /// MatchInGameLeaveSession event.
        /// </summary>
        public JoinChannelEventHandler OnSessionJoinInServer;
        public MatchInGameSessionListEventHandler OnSessionListInServer;
        public MatchInGameAccessEventHandler OnMatchInGameAccess;
        public MatchInGameLeaveSessionEventHandler OnLeaveInGameServer;
        public MatchInGameOnlineSessionEventHandler OnSessionOnline;
        public MatchInGameOfflineSessionEventHandler OnSessionOffline;
        public MatchInGameChangeSuperGamerEventHandler OnChangeSuperGamer;
        public MatchInGameStartEventHandler OnMatchInGameStart;

        /// <summary>
        /// Result, relay and chat events also come from the in-game connection. Matchmaking room
        /// chat goes to OnMatchMakingRoomChat instead.
        /// </summary>
        public MatchResultEventHandler OnMatchResult;
        public MatchRelayEventHandler OnMatchRelay;
        public MatchChatEventHandler OnMatchChat;

        /// <summary>
        /// These fields receive events from the matchmaking connection only, including its own chat
        /// stream.
        /// </summary>
        public JoinChannelEventHandler OnJoinMatchMakingServer;
        public LeaveChannelEventHandler OnLeaveMatchMakingServer;
        public MatchMakingResponseEventHandler OnMatchMakingResponse;
        public MatchMakingCreateRoomEventHandler OnMatchMakingRoomCreate;
        public MatchMakingInviteUserEventHandler OnMatchMakingRoomInvite;
        public MatchMakingResponseInviteEventHandler OnMatchMakingRoomInviteResponse;
        public MatchMakingKickUserEventHandler OnMatchMakingRoomKick;
        public MatchMakingUserListInRoomEventHandler OnMatchMakingRoomUserList;
        public MatchMakingJoinUserInRoomEventHandler OnMatchMakingRoomJoin;
        public MatchMakingLeaveUserInRoomEventHandler OnMatchMakingRoomLeave;
        public MatchMakingDestoryRoomEventHandler OnMatchMakingRoomDestory;
        public MatchMakingInvitedRoomEventHandler OnMatchMakingRoomSomeoneInvited;
        public MatchChatEventHandler OnMatchMakingRoomChat;

        #endregion

        /// <summary>
        /// One record is shared by both join methods. Each join overwrites AccessToken, ClientDate
        /// and Signature, then puts the result of Clone() into the join args instead of the field
        /// itself.
        /// </summary>
        private AuthClientInfo _authInfo;
        /// <summary>
        /// Created once in the constructor with ServiceType.MatchMaking. The constructor subscribes
        /// to its events right after creating it.
        /// </summary>
        private readonly RealtimeConnection _matchMakingConnection;
        /// <summary>
        /// Created once in the constructor with ServiceType.MatchInGame. Most in-game calls in this
        /// class delegate straight to it.
        /// </summary>
        private readonly RealtimeConnection _inGameConnection;

        #region InGame

        /// <summary>
        /// Both connections raise ExceptionOccurred into the same OnExceptionHandler, so this one
        /// delegate sees exceptions from matchmaking and from in-game traffic.
        /// </summary>
        public ExceptionEventHandler OnException;
        /// <summary>
        /// Signs against RelayServerUrl instead of MatchServerUrl. The host and port come from the
        /// caller, not from ApiEndpoints. Returns whatever Connect returns, and errorInfo is filled
        /// by Connect.
        /// </summary>
        public bool JoinGameServer(string serverAddress, ushort serverPort, bool isReconnect, out ErrorInfo errorInfo)
        {
            // The timestamp is taken once and used both as ClientDate and as an input to the
            // signature, so the two values sent always agree.
            string clientDate = RequestHelper.UtcTimestamp();
            // The token is read from TokenStore on every call, so a join made after the token
            // changes sends the new one.
            _authInfo.AccessToken = TokenStore.accessToken;
            _authInfo.ClientDate = clientDate;
            _authInfo.Signature =
                RequestSigner.BuildKeyedQuery(RequestHelper.GetSecretKey(), HttpMethod2.STREAM, ApiEndpoints.RelayServerUrl, clientDate);

            // The channel UUID is empty and the channel type is Public. Only IsReconnect and the
            // address change from one call to the next.
            TcpClientJoinArgs joinArgs = new TcpClientJoinArgs
            {
                ServerAddress = serverAddress,
                ServerPort = serverPort,
                ChannelUUID = string.Empty,
                AuthInfo = _authInfo.Clone() as AuthClientInfo,
                ChannelType = ChannelType.Public,
                connectionMode = ServiceType.MatchInGame,
                IsReconnect = isReconnect
            };

            return _inGameConnection.Connect(joinArgs, out errorInfo);
        }

        /// <summary>
        /// Passes the room token to the in-game connection unchanged. No result is returned here.
        /// </summary>
        public void JoinGameRoom(string roomToken) { _inGameConnection.JoinGameRoom(roomToken); }
        public void LeaveGameServer() { _inGameConnection.Leave(); }
        public void MatchEnd(MatchGameResult matchGameResult) { _inGameConnection.SendGameResult(matchGameResult); }
        /// <summary>
        /// Sends the whole array as relay data: offset 0, length data.Length. A null array throws a
        /// NullReferenceException when data.Length is read, before anything is sent.
        /// </summary>
        public void SendDataToInGameRoom(byte[] data) { _inGameConnection.SendRelayData(data, 0, data.Length); }
        /// <summary>
        /// Sends only a slice: with offset 4 and length 10, bytes 4 through 13 are passed on.
        /// Bounds are not checked here.
        /// </summary>
        public void SendDataToInGameRoom(byte[] data, int offset, int length) { _inGameConnection.SendRelayData(data, offset, length); }
        public void ChatToGameRoom(MatchChatModeType matchChatModeType, string message) { _inGameConnection.SendMatchChat(matchChatModeType, message); }
        public bool IsInGameServerConnect() { return _inGameConnection.IsConnected(); }
        public bool IsSuperGamer() { return _inGameConnection.IsSuperGamer(); }
        /// <summary>
        /// Delegates to the in-game connection only. The matchmaking connection's latency is not
        /// exposed by this class.
        /// </summary>
        public Latency Latency() { return  _inGameConnection.GetLatency(); }

        #endregion

        #region MatchMaking

        /// <summary>
        /// Uses the same auth steps as JoinGameServer but signs against MatchServerUrl. The host
        /// and port come from ApiEndpoints, and IsReconnect is always false.
        /// </summary>
        public bool JoinMatchMakingServer(out ErrorInfo errorInfo)
        {
            string clientDate = RequestHelper.UtcTimestamp();
            _authInfo.AccessToken = TokenStore.accessToken;
            _authInfo.ClientDate = clientDate;
            _authInfo.Signature =
                RequestSigner.BuildKeyedQuery(RequestHelper.GetSecretKey(), HttpMethod2.STREAM, ApiEndpoints.MatchServerUrl, clientDate);

            TcpClientJoinArgs joinArgs = new TcpClientJoinArgs
            {
                ServerAddress = ApiEndpoints.MatchMakingHost,
                ServerPort = ApiEndpoints.Environment.StartsWith("alpha") ? ApiEndpoints.AlphaMatchMakingPort : ApiEndpoints.MatchMakingPort,
                ChannelUUID = string.Empty,
                AuthInfo = _authInfo.Clone() as AuthClientInfo,
                ChannelType = ChannelType.Public,
                connectionMode = ServiceType.MatchMaking,
                IsReconnect = false
            };

            return _matchMakingConnection.Connect(joinArgs, out errorInfo);
        }

        public void LeaveMatchMakingServer() { _matchMakingConnection.Leave(); }
        /// <summary>
        /// matchCardIndate identifies the matching card the request applies to. The type and mode
        /// are passed to the connection without the checks that MatchRecordRequestForm applies.
        /// </summary>
        public void RequestMatchMaking(MatchType matchType, MatchModeType matchModeType, string matchCardIndate) { _matchMakingConnection.RequestMatch(matchType, matchModeType, matchCardIndate); }
        public void CancelMatchMaking() { _matchMakingConnection.CancelMatch(); }
        public void CreateMatchRoom() { _matchMakingConnection.CreateRoom(); }
        public void LeaveMatchRoom() { _matchMakingConnection.LeaveRoom(); }
        public void InviteUser(string nickName) { _matchMakingConnection.InviteUser(nickName); }
        /// <summary>
        /// Accepting and declining both need the room id and the room token from the invitation.
        /// </summary>
        public void AcceptInvitation(SessionId roomId, string roomToken) { _matchMakingConnection.AcceptInvitation(roomId, roomToken); }
        public void DeclineInvitation(SessionId roomId, string roomToken) { _matchMakingConnection.DeclineInvitation(roomId, roomToken); }
        public void KickUser(string nickName) { _matchMakingConnection.KickUser(nickName); }
        /// <summary>
        /// Matchmaking room chat is always sent with MatchChatModeType.All. The in-game
        /// ChatToGameRoom lets the caller choose the mode.
        /// </summary>
        public void ChatToMatchRoom(string msg) { _matchMakingConnection.SendMatchChat(MatchChatModeType.All, msg); }
        public bool IsMatchServerConnect() { return _matchMakingConnection.IsConnected(); }

        #endregion

        /// <summary>
        /// The connections must be created before the += lines that subscribe to their events. The
        /// event fields are nulled first, so every forwarder stays silent until a caller assigns
        /// it.
        /// </summary>
        public GameMatchFunctions()
        {
            // 변수 초기화
            OnSessionJoinInServer = null;
            OnSessionListInServer = null;
            OnMatchInGameAccess = null;
            OnLeaveInGameServer = null;
            OnSessionOnline = null;
            OnSessionOffline = null;
            OnChangeSuperGamer = null;
            OnMatchInGameStart = null;
            OnMatchResult = null;
            OnMatchRelay = null;
            OnMatchChat = null;
            OnJoinMatchMakingServer = null;
            OnLeaveMatchMakingServer = null;
            OnMatchMakingResponse = null;
            OnMatchMakingRoomCreate = null;
            OnMatchMakingRoomInvite = null;
            OnMatchMakingRoomInviteResponse = null;
            OnMatchMakingRoomKick = null;
            OnMatchMakingRoomUserList = null;
            OnMatchMakingRoomJoin = null;
            OnMatchMakingRoomLeave = null;
            OnMatchMakingRoomDestory = null;
            OnMatchMakingRoomSomeoneInvited = null;
            OnMatchMakingRoomChat = null;

            _matchMakingConnection = new RealtimeConnection(ServiceType.MatchMaking);
            _inGameConnection = new RealtimeConnection(ServiceType.MatchInGame);
            OnException = null;
            // Only the fixed fields are filled here, from Galvovel.settings. The token, date and
            // signature stay unset until a join method fills them.
            _authInfo = new AuthClientInfo
            {
                ClientAppId = Galvovel.settings.Config.clientAppId,
                OsVersion = Galvovel.settings.osVersion,
                Device = Galvovel.settings.deviceModel,
                SDKVersion = Galvovel.settings.sdkVersion
            };

            // Each matchmaking connection event is routed to one private forwarder in the
            // MatchMaking Event Handler region.
            _matchMakingConnection.JoinChannel += OnJoinMatchMakingServerHandler;
            _matchMakingConnection.MatchMakingResponse += OnMatchMakingResponseHandler;
            _matchMakingConnection.LeaveChannel += OnLeaveMatchMakingServerHandler;

            _matchMakingConnection.MatchMakingCreateRoom += OnMatchMakingRoomCreateHandler;
            _matchMakingConnection.MatchMakingInviteUser += OnMatchMakingRoomInviteHandler;
            _matchMakingConnection.MatchMakingResponseInvite += OnMatchMakingRoomInviteResponseHandler;
            _matchMakingConnection.MatchMakingKickUser += OnMatchMakingRoomKickHandler;
            _matchMakingConnection.MatchMakingUserListInRoom += OnMatchMakingRoomUserListHandler;
            _matchMakingConnection.MatchMakingJoinUserInRoom += OnMatchMakingRoomJoinHandler;
            _matchMakingConnection.MatchMakingLeaveUserInRoom += OnMatchMakingRoomLeaveHandler;
            _matchMakingConnection.MatchMakingDestroyRoom += OnMatchMakingRoomDestoryHandler;
            _matchMakingConnection.MatchMakingInvitedRoom += OnMatchMakingRoomSomeoneInvitedHandler;
            _matchMakingConnection.MatchChat += OnMatchMakingRoomChatHandler;

            _matchMakingConnection.ExceptionOccurred += OnExceptionHandler;

            // In Game Server

            _inGameConnection.JoinChannel += OnSessionJoinInServerHandler;
            // LeaveChannel goes to LeaveGameServerHandler, which builds session args and raises
            // OnLeaveInGameServer. MatchInGameLeaveSession, subscribed below, raises the same
            // delegate.
            _inGameConnection.LeaveChannel += LeaveGameServerHandler;

            _inGameConnection.MatchInGameSessionList += OnSessionListInServerHandler;
            _inGameConnection.MatchInGameAccess += OnMatchInGameAccessHandler;
            _inGameConnection.MatchInGameLeaveSession += OnLeaveInGameServerHandler;
            _inGameConnection.MatchInGameOnlineSession += OnSessionOnlineHandler;
            _inGameConnection.MatchInGameOfflineSession += OnSessionOfflineHandler;
            _inGameConnection.MatchInGameChangeSuperGamer += OnChangeSuperGamerHandler;
            _inGameConnection.MatchInGameStart += OnMatchInGameStartHandler;

            _inGameConnection.MatchResult += OnMatchResultHandler;
            _inGameConnection.MatchRelay += OnMatchRelayHandler;
            _inGameConnection.MatchChat += OnMatchChatHandler;
            _inGameConnection.ExceptionOccurred += OnExceptionHandler;
        }

        /// <summary>
        /// Looks the nickname up on the in-game connection only. Sessions known only to the
        /// matchmaking connection are not consulted.
        /// </summary>
        public string GetNickNameBySessionId(SessionId sessionId)
        {
            return _inGameConnection.GetSessionNickName(sessionId);
        }

        public SessionId GetMySessionId()
        {
            // Reads SessionId straight from the GetLocalSession() result without a null check.
            return _inGameConnection.GetLocalSession().SessionId;
        }

        /// <summary>
        /// Updates the matchmaking connection first, then the in-game one.
        /// </summary>
        public int Poll()
        {
            int retval = 0;
            retval = _matchMakingConnection.Update();
            // The two Update results are added. If matchmaking returns 2 and in-game returns 3,
            // Poll returns 5, so the caller cannot tell which connection produced which part.
            retval += _inGameConnection.Update();

            return retval;
        }

        /// <summary>
        /// 등록된 `매칭` 리스트(필드값)를 조회합니다.
        /// </summary>
        /// <returns> ReturnObj </returns>
        public GalvovelReturnObject GetMatchList()
        {
            // Blocking form. It sends an authenticated GetMatchList request with no parameters and
            // returns the response object.
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiEndpoints.GetMatchList, null), true);
        }
        /// <summary>
        /// 등록된 `매칭` 리스트(필드값)를 조회합니다.
        /// </summary>
        /// <param name="galvovelCallback"> 콜백(string responseInfo)</param>
        public void GetMatchList(Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            // Callback form of the same request. It goes through SendRequestAsync and returns
            // nothing.
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiEndpoints.GetMatchList, null), galvovelCallback, true);
        }

        /// <summary>
        /// 매치 룸에 참가한 유저의 매치 기록을 조회합니다.
        /// </summary>
        /// <param name="gamerIndate"> 매치기록을 조회할 유저의 gamerIndate를 입력해주세요. </param>
        /// <param name="matchType"> 매치 대전 타입을 입력해주세요. </param>
        /// <param name="matchModeType"> 매치 모드타입을 입력해주세요. </param>
        /// <param name="matchCardIndate"> 매칭 카드 indate 입니다. 콘솔의 매칭메뉴에서 생성할 수 있습니다. </param>
        /// <param name="limit"> 매치기록을 몇개를 불러올지 입력해주세요. </param>
        /// <param name="offset"> 다음 기록부터 불러올 인덱스를 입력해주세요. </param>
        /// <returns> ReturnObj </returns>
        public GalvovelReturnObject GetMatchRecord(string gamerIndate, MatchType matchType, MatchModeType matchModeType, string matchCardIndate, int limit, string offset)
        {
            // Full form. Every GetMatchRecord overload builds its request through
            // MatchRecordRequestForm, so invalid arguments come back as an error response rather
            // than an exception.
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(MatchRecordRequestForm(gamerIndate, matchType, matchModeType, matchCardIndate, limit, offset), true);
        }

        /// <summary>
        /// 매치 룸에 참가한 유저의 매치 기록을 조회합니다.
        /// </summary>
        /// <param name="gamerIndate"> 매치기록을 조회할 유저의 gamerIndate를 입력해주세요. </param>
        /// <param name="matchType"> 매치 대전 타입을 입력해주세요. </param>
        /// <param name="matchModeType"> 매치 모드타입을 입력해주세요. </param>
        /// <param name="matchCardIndate"> 매칭 카드 indate 입니다. 콘솔의 매칭메뉴에서 생성할 수 있습니다. </param>
        /// <returns> ReturnObj </returns>
        public GalvovelReturnObject GetMatchRecord(string gamerIndate, MatchType matchType, MatchModeType matchModeType, string matchCardIndate)
        {
            // Defaults to limit 10 and an empty offset. MatchRecordRequestForm turns the empty
            // offset into null.
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(MatchRecordRequestForm(gamerIndate, matchType, matchModeType, matchCardIndate, 10, string.Empty), true);
        }

        /// <summary>
        /// 매치 룸에 참가한 유저의 매치 기록을 조회합니다.
        /// </summary>
        /// <param name="gamerIndate"> 매치기록을 조회할 유저의 gamerIndate를 입력해주세요. </param>
        /// <param name="matchType"> 매치 대전 타입을 입력해주세요. </param>
        /// <param name="matchModeType"> 매치 모드타입을 입력해주세요. </param>
        /// <param name="matchCardIndate"> 매칭 카드 indate 입니다. 콘솔의 매칭메뉴에서 생성할 수 있습니다. </param>
        /// <param name="limit"> 매치기록을 몇개를 불러올지 입력해주세요. </param>
        /// <returns> ReturnObj </returns>
        public GalvovelReturnObject GetMatchRecord(string gamerIndate, MatchType matchType, MatchModeType matchModeType, string matchCardIndate, int limit)
        {
            // Uses the caller's limit with an empty offset, which is later sent as null.
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(MatchRecordRequestForm(gamerIndate, matchType, matchModeType, matchCardIndate, limit, string.Empty), true);
        }

        /// <summary>
        /// 매치 룸에 참가한 유저의 매치 기록을 조회합니다.
        /// </summary>
        /// <param name="gamerIndate"> 매치기록을 조회할 유저의 gamerIndate를 입력해주세요. </param>
        /// <param name="matchType"> 매치 대전 타입을 입력해주세요. </param>
        /// <param name="matchModeType"> 매치 모드타입을 입력해주세요. </param>
        /// <param name="matchCardIndate"> 매칭 카드 indate 입니다. 콘솔의 매칭메뉴에서 생성할 수 있습니다. </param>
        /// <param name="galvovelCallback"> 콜백(string responseInfo)</param>
        public void GetMatchRecord(string gamerIndate, MatchType matchType, MatchModeType matchModeType, string matchCardIndate, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            // Callback form with limit 10 and no offset.
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(MatchRecordRequestForm(gamerIndate, matchType, matchModeType, matchCardIndate, 10, string.Empty), galvovelCallback, true);
        }

        /// <summary>
        /// 매치 룸에 참가한 유저의 매치 기록을 조회합니다.
        /// </summary>
        /// <param name="gamerIndate"> 매치기록을 조회할 유저의 gamerIndate를 입력해주세요. </param>
        /// <param name="matchType"> 매치 대전 타입을 입력해주세요. </param>
        /// <param name="matchModeType"> 매치 모드타입을 입력해주세요. </param>
        /// <param name="matchCardIndate"> 매칭 카드 indate 입니다. 콘솔의 매칭메뉴에서 생성할 수 있습니다. </param>
        /// <param name="limit"> 매치기록을 몇개를 불러올지 입력해주세요. </param>
        /// <param name="galvovelCallback"> 콜백(string responseInfo)</param>
        public void GetMatchRecord(string gamerIndate, MatchType matchType, MatchModeType matchModeType, string matchCardIndate, int limit, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            // Callback form with the caller's limit and no offset.
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(MatchRecordRequestForm(gamerIndate, matchType, matchModeType, matchCardIndate, limit, string.Empty), galvovelCallback, true);
        }

        /// <summary>
        /// 매치 룸에 참가한 유저의 매치 기록을 조회합니다.
        /// </summary>
        /// <param name="gamerIndate"> 매치기록을 조회할 유저의 gamerIndate를 입력해주세요. </param>
        /// <param name="matchType"> 매치 대전 타입을 입력해주세요. </param>
        /// <param name="matchModeType"> 매치 모드타입을 입력해주세요. </param>
        /// <param name="matchCardIndate"> 매칭 카드 indate 입니다. 콘솔의 매칭메뉴에서 생성할 수 있습니다. </param>
        /// <param name="limit"> 매치기록을 몇개를 불러올지 입력해주세요. </param>
        /// <param name="offset"> 다음 기록부터 불러올 인덱스를 입력해주세요. 예를 들어 "2021-8-13_13:23:43.7ae91d1904f84dd9a1349670dbd784ae" 처럼 특정 matchIndate 번호를 넣으면 해당 매치기록부터 이전 기록들을 불러옵니다. </param>
        /// <param name="galvovelCallback"> 콜백(string responseInfo)</param>
        public void GetMatchRecord(string gamerIndate, MatchType matchType, MatchModeType matchModeType, string matchCardIndate, int limit, string offset, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            // Callback form that passes limit and offset through unchanged.
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(MatchRecordRequestForm(gamerIndate, matchType, matchModeType, matchCardIndate, limit, offset), galvovelCallback, true);
        }

        /// <summary>
        /// Validates the type and mode, normalises the offset, maps both enums to the strings the
        /// endpoint expects, and builds an authenticated request. Any exception thrown inside the
        /// try becomes an error request instead of leaving this method.
        /// </summary>
        private ApiRequest MatchRecordRequestForm(string gamerIndate, MatchType matchType, MatchModeType matchModeType, string matchCardIndate, int limit, string offset)
        {
            try
            {
                // Rejects Null and every value at or above End, so only members between those two
                // markers are accepted.
                if(matchType == MatchType.Null || matchType >= MatchType.End)
                    throw new Exception("Invalid match type");

                if(matchModeType == MatchModeType.Null || matchModeType >= MatchModeType.End)
                    throw new Exception("Invalid match mode type");

                // The MMR type combined with the Melee mode is rejected. Both values pass their
                // own range checks, so the combination needs this separate test.
                if(matchType == MatchType.MMR && matchModeType == MatchModeType.Melee)
                    throw new Exception("MMR 매치 타입은 Melee 매치모드타입을 선택할 수 없습니다.");

                // An empty offset is sent as null. The overloads' string.Empty therefore means "no
                // offset". A null offset from the caller also stays null.
                if (offset == string.Empty)
                    offset = null;

                // Any enum value that passes the range checks but matches none of the cases below
                // leaves its string empty.
                string matchTypeStr = "";
                string matchModeStr = "";
                switch (matchType)
                {
                    case MatchType.Random: matchTypeStr = "random"; break;
                    case MatchType.MMR: matchTypeStr = "mmr"; break;
                    case MatchType.Point: matchTypeStr = "point"; break;
                }
                switch (matchModeType)
                {
                    case MatchModeType.Melee: matchModeStr = "melee"; break;
                    case MatchModeType.OneOnOne: matchModeStr = "OneOnOne"; break;
                    case MatchModeType.TeamOnTeam: matchModeStr = "TeamOnTeam"; break;
                }

                // The parameter order is gamerIndate, type string, mode string, card indate,
                // limit, offset. The endpoint definition reads them in this position.
                return
                    RequestBuilder.CreateAuthenticatedRequest(ApiEndpoints.GetMatchResult, new object[] { gamerIndate
                        , matchTypeStr, matchModeStr, matchCardIndate, limit, offset });
            }
            catch (Exception err)
            {
                // Example: MMR with Melee throws at the check above and lands here, giving an
                // error request with status 400, "BadRequestException" and that message.
                return RequestBuilder.CreateErrorRequest(ApiEndpoints.GetMatchResult, 400, "BadRequestException", err.Message);
            }
        }

        /// <summary>
        /// 게임 룸이 방 생성 후 10분 경과 시간을 넘겼는지 여부를 알 수 있습니다.
        /// </summary>
        /// <returns> ReturnObj </returns>
        public GalvovelReturnObject IsGameRoomActivate()
        {
            // Blocking form. It sends an authenticated IsGameRoomActivate request with no
            // parameters.
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiEndpoints.IsGameRoomActivate, null), true);
        }

        /// <summary>
        /// 게임 룸이 방 생성 후 10분 경과 시간을 넘겼는지 여부를 알 수 있습니다.
        /// </summary>
        /// <param name="galvovelCallback"> 콜백(string responseInfo)</param>
        public void IsGameRoomActivate(Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            // Callback form of the same request.
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiEndpoints.IsGameRoomActivate, null), galvovelCallback, true);
        }

        #region MatchMaking Event Handler

        /// <summary>
        /// Every forwarder in this region checks its delegate for null and then invokes it with the
        /// connection's args object unchanged. OnMatchMakingRoomChatHandler is the one exception.
        /// </summary>
        private void OnJoinMatchMakingServerHandler(JoinChannelEventArgs args)
        {
            if (null != OnJoinMatchMakingServer) OnJoinMatchMakingServer(args);
        }

        private void OnMatchMakingResponseHandler(MatchMakingResponseEventArgs args)
        {
            if (null != OnMatchMakingResponse) OnMatchMakingResponse(args);
        }

        private void OnLeaveMatchMakingServerHandler(LeaveChannelEventArgs args)
        {
            if (null != OnLeaveMatchMakingServer) OnLeaveMatchMakingServer(args);
        }

        private void OnMatchMakingRoomCreateHandler(MatchMakingInteractionEventArgs args)
        {
            if (null != OnMatchMakingRoomCreate) OnMatchMakingRoomCreate(args);
        }

        private void OnMatchMakingRoomInviteHandler(MatchMakingInteractionEventArgs args)
        {
            if (null != OnMatchMakingRoomInvite) OnMatchMakingRoomInvite(args);
        }

        private void OnMatchMakingRoomInviteResponseHandler(MatchMakingInteractionEventArgs args)
        {
            if (null != OnMatchMakingRoomInviteResponse) OnMatchMakingRoomInviteResponse(args);
        }

        private void OnMatchMakingRoomKickHandler(MatchMakingInteractionEventArgs args)
        {
            if (null != OnMatchMakingRoomKick) OnMatchMakingRoomKick(args);
        }

        private void OnMatchMakingRoomUserListHandler(MatchMakingGamerInfoListInRoomEventArgs args)
        {
            if (null != OnMatchMakingRoomUserList) OnMatchMakingRoomUserList(args);
        }

        private void OnMatchMakingRoomJoinHandler(MatchMakingGamerInfoInRoomEventArgs args)
        {
            if (null != OnMatchMakingRoomJoin) OnMatchMakingRoomJoin(args);
        }

        private void OnMatchMakingRoomLeaveHandler(MatchMakingGamerInfoInRoomEventArgs args)
        {
            if (null != OnMatchMakingRoomLeave) OnMatchMakingRoomLeave(args);
        }

        private void OnMatchMakingRoomDestoryHandler(MatchMakingInteractionEventArgs args)
        {
            if (null != OnMatchMakingRoomDestory) OnMatchMakingRoomDestory(args);
        }

        private void OnMatchMakingRoomSomeoneInvitedHandler(MatchMakingInvitedRoomEventArgs args)
        {
            if (null != OnMatchMakingRoomSomeoneInvited) OnMatchMakingRoomSomeoneInvited(args);
        }

        /// <summary>
        /// The mode is overwritten with All before forwarding, and only when a subscriber exists.
        /// The change is made on the args object the connection raised.
        /// </summary>
        private void OnMatchMakingRoomChatHandler(MatchChatEventArgs args )
        {
            if (null != OnMatchMakingRoomChat) 
            {
                args.ChatModeType = MatchChatModeType.All;
                OnMatchMakingRoomChat(args);
            }
        }

        /// <summary>
        /// Shared by both connections, so OnException cannot tell from this call which connection
        /// failed.
        /// </summary>
        private void OnExceptionHandler( Exception args )
        {
            if (null != OnException) OnException(args);
        }

        #endregion

        #region InGame

        /// <summary>
        /// Raised by the in-game connection's JoinChannel event. Matchmaking joins go to
        /// OnJoinMatchMakingServer instead.
        /// </summary>
        private void OnSessionJoinInServerHandler(JoinChannelEventArgs args)
        {
            if (null != OnSessionJoinInServer) OnSessionJoinInServer(args);
        }

        /// <summary>
        /// Converts a channel leave into the session-event shape that OnLeaveInGameServer expects.
        /// It copies the error category and reason from args.ErrInfo and attaches a new, empty
        /// MatchUserGameRecord. Nothing is built when there is no subscriber.
        /// </summary>
        private void LeaveGameServerHandler(LeaveChannelEventArgs args)
        {
            if(null != OnLeaveInGameServer)
            {
                var retargs = new MatchInGameSessionEventArgs();
                retargs.ErrInfo = args.ErrInfo.Category;
                retargs.Reason = args.ErrInfo.Reason;
                retargs.GameRecord = new MatchUserGameRecord();
                OnLeaveInGameServer(retargs);
            }
        }

        private void OnSessionListInServerHandler(MatchInGameSessionListEventArgs args)
        {
            if (null != OnSessionListInServer) OnSessionListInServer(args);
        }

        private void OnMatchInGameAccessHandler(MatchInGameSessionEventArgs args)
        {
            if (null != OnMatchInGameAccess) OnMatchInGameAccess(args);
        }

        /// <summary>
        /// Raises the same delegate as LeaveGameServerHandler. Here, though, the args come from the
        /// connection as they are, not rebuilt.
        /// </summary>
        private void OnLeaveInGameServerHandler(MatchInGameSessionEventArgs args)
        {
            if (null != OnLeaveInGameServer) OnLeaveInGameServer(args);
        }

        private void OnSessionOnlineHandler(MatchInGameSessionEventArgs args)
        {
            if (null != OnSessionOnline) OnSessionOnline(args);
        }

        private void OnSessionOfflineHandler(MatchInGameSessionEventArgs args)
        {
            if (null != OnSessionOffline) OnSessionOffline(args);
        }

        private void OnChangeSuperGamerHandler(MatchInGameChangeSuperGamerEventArgs args)
        {
            if (null != OnChangeSuperGamer) OnChangeSuperGamer(args);
        }

        /// <summary>
        /// This event carries no arguments, so subscribers get only the signal.
        /// </summary>
        private void OnMatchInGameStartHandler()
        {
            if (null != OnMatchInGameStart) OnMatchInGameStart();
        }

        private void OnMatchResultHandler( MatchResultEventArgs args )
        {
            if (null != OnMatchResult) OnMatchResult(args);
        }

        private void OnMatchRelayHandler( MatchRelayEventArgs args )
        {
            if (null != OnMatchRelay) OnMatchRelay(args);
        }

        /// <summary>
        /// In-game chat keeps the mode the connection set, unlike the matchmaking chat forwarder,
        /// which forces All.
        /// </summary>
        private void OnMatchChatHandler( MatchChatEventArgs args )
        {
            if (null != OnMatchChat) OnMatchChat(args);
        }

        #endregion
    }
}
