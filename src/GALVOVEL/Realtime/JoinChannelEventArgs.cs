namespace GALVOVEL.Realtime
{
    /// <summary>
    /// Channel에 접속하였을 때 이벤트
    /// 접속에 성공하였을 시 내 대해 유저정보가 전달됨
    /// 내 유저정보는 SessionInfo.None와 같지 않음
    /// </summary>
    public class JoinChannelEventArgs
    {
        /// <summary>
        /// Error 정보
        /// </summary>
        public ErrorInfo ErrInfo;

        /// <summary>
        /// 채널 타입
        /// </summary>
        internal ChannelType channelType;

        /// <summary>
        /// 채널에 접속한 유저 정보
        /// </summary>
        public SessionInfo Session;

        /// <summary>
        /// Constructor
        /// </summary>
        public JoinChannelEventArgs()
        {
            this.ErrInfo = ErrorInfo.Success;
            this.channelType = ChannelType.None;
            this.Session = SessionInfo.None;
        }
    }
}
