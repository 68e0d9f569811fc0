using System;
using Config;
using ServiceTypes;

namespace GALVOVEL.Realtime
{
    /// <summary>
    /// TCP 접속 인자 class
    /// </summary>
    public class TcpClientJoinArgs : ICloneable
    {
        /// <summary>
        /// 서버 IP 주소
        /// </summary>
        public string ServerAddress { get; set; }

        /// <summary>
        /// 서버 포트
        /// </summary>
        public ushort ServerPort { get; set; }

        /// <summary>
        /// 접속하고자 하는 채널 타입
        /// (채팅의 경우 일반->운영->채팅 순으로 해야 함)
        /// </summary>
        public ChannelType ChannelType { get; set; }

        /// <summary>
        /// 접속하고자 하는 채널 식별자
        /// </summary>
        public string ChannelUUID { get; set; }

        /// <summary>
        /// 접속하고자 하는 채널 유효기간
        /// </summary>
        public string ChannelInDate { get; set; }

        /// <summary>
        /// Meeting Room 을 나누는 기준이 되는 Group구분자
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// 실시간 서버 인증정보
        /// </summary>
        public AuthClientInfo AuthInfo;

        /// <summary>
        /// 재접속하는 것인지 구분 
        /// </summary>
        public bool IsReconnect;


        internal ServiceType connectionMode;

        internal ushort versionMajor;

        internal ushort versionMinor;

        /// <summary>
        /// Clone 하는 function
        /// </summary>
        /// <returns>클론 리턴</returns>
        public object Clone()
        {
            TcpClientJoinArgs clone = new TcpClientJoinArgs()
            {
                ServerAddress = String.Copy(this.ServerAddress),
                ServerPort = this.ServerPort,
                ChannelType = this.ChannelType,
                ChannelUUID = this.ChannelUUID,
                GroupName = this.GroupName,
                ChannelInDate = this.ChannelInDate,
                AuthInfo = this.AuthInfo.Clone() as AuthClientInfo,
                connectionMode = this.connectionMode,
                IsReconnect = this.IsReconnect,
            };

            if (clone.connectionMode == ServiceType.Chat)
            {
                clone.versionMajor = ProtocolLimits.ChatVersionMajor;
                clone.versionMinor = ProtocolLimits.ChatVersionMinor;
            }
            else
            {
                clone.versionMajor = ProtocolLimits.MatchVersionMajor;
                clone.versionMinor = ProtocolLimits.MatchVersionMinor;
            }

            return clone;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TcpClientJoinArgs()
        {
            this.AuthInfo = new AuthClientInfo();
            this.IsReconnect = false;

            this.connectionMode = ServiceType.None;
            this.versionMajor = ProtocolLimits.ChatVersionMajor;
            this.versionMinor = ProtocolLimits.ChatVersionMinor;
        }
    }
}
