using System.Collections.Generic;

namespace GALVOVEL.Realtime
{
    /// <summary>
    /// Channel에 속해있는 전체 유저 리스트 이벤트
    /// </summary>
    public class SessionListInChannelEventArgs
    {
        /// <summary>
        /// Error 정보
        /// </summary>
        public ErrorInfo ErrInfo;
        internal ChannelType channelType;
        /// <summary>
        /// 유저정보 리스트
        /// </summary>
        public List<SessionInfo> SessionList;

        /// <summary>
        /// Constructor
        /// </summary>
        public SessionListInChannelEventArgs()
        {
            this.ErrInfo = ErrorInfo.Success;
            this.channelType = ChannelType.None;
            this.SessionList = new List<SessionInfo>();
        }
    }
}
