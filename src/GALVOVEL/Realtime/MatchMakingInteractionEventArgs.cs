using System;
using System.Collections.Generic;

namespace GALVOVEL.Realtime
{
    /// <summary>
    /// 매치메이킹 수신 이벤트 클래스 (베이스 클래스)
    /// </summary>
    public class MatchMakingInteractionEventArgs
    {
        /// <summary>
        /// 에러 코드
        /// </summary>
        public ErrorCodeMatch ErrInfo;

        /// <summary>
        /// 에러 발생 원인
        /// </summary>
        public string Reason;

        /// <summary>
        /// Constructor
        /// </summary>
        public MatchMakingInteractionEventArgs()
        {
            // Every derived args starts as a success with an empty reason; a failure shows only
            // when ErrInfo is set to another value.
            this.ErrInfo = ErrorCodeMatch.Success;
            this.Reason = String.Empty;
        }
    }

    /// <summary>
    /// 방 접속 인원 유저 정보 수신 이벤트 클래스
    /// </summary>
    public class MatchMakingGamerInfoListInRoomEventArgs : MatchMakingInteractionEventArgs
    {
        /// <summary>
        /// 유저 정보 리스트
        /// </summary>
        public List<MatchMakingUserInfo> UserInfos;

        /// <summary>
        /// Constructor
        /// </summary>
        public MatchMakingGamerInfoListInRoomEventArgs()
        {
            // Null, not an empty list, until filled; check before iterating.
            this.UserInfos = null;
        }
    }

    /// <summary>
    /// 방 유저의 접속 정보 수신 이벤트 클래스
    /// (방이 통으로 접속하여 준비 상태가 됨)
    /// </summary>
    public class MatchMakingGamerInfoInRoomEventArgs : MatchMakingInteractionEventArgs
    {
        /// <summary>
        /// 유저 정보
        /// </summary>
        public MatchMakingUserInfo UserInfo;

        /// <summary>
        /// Constructor
        /// </summary>
        public MatchMakingGamerInfoInRoomEventArgs()
        {
            // UserInfo stays null until filled; check before use.
            this.UserInfo = null;
        }
    }

    /// <summary>
    /// 방 초대 수신 이벤트 클래스
    /// </summary>
    public class MatchMakingInvitedRoomEventArgs : MatchMakingInteractionEventArgs
    {
        /// <summary>
        /// 방 식별자
        /// </summary>
        public SessionId RoomId;

        /// <summary>
        /// 방 토큰
        /// </summary>
        public string RoomToken;

        /// <summary>
        /// 방 초대한 유저 정보
        /// </summary>
        public MatchMakingUserInfo InviteUserInfo;

        /// <summary>
        /// Constructor
        /// </summary>
        public MatchMakingInvitedRoomEventArgs()
        {
            // An unfilled invitation carries SessionId.None and an empty token, and no inviting
            // user.
            this.RoomId = SessionId.None;
            this.RoomToken = String.Empty;
            this.InviteUserInfo = null;
        }
    }

    /// <summary>
    /// 입장한 방 정보 통보 이벤트 클래스
    /// </summary>
    public class MatchMakingResponseEventArgs : MatchMakingInteractionEventArgs
    {
        /// <summary>
        /// 방 정보 유효 기간
        /// </summary>
        public string MatchCardIndate;

        /// <summary>
        /// 인게임 방정보
        /// </summary>
        public MatchInGameRoomInfo RoomInfo;

        /// <summary>
        /// Constructor
        /// </summary>
        public MatchMakingResponseEventArgs()
        {
            // The validity period is kept as a string, empty by default; RoomInfo is null until
            // filled.
            this.MatchCardIndate = String.Empty;
            this.RoomInfo = null;
        }
    }
}
