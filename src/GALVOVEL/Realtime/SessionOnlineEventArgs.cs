namespace GALVOVEL.Realtime
{
    /// <summary>
    /// 채널에 유저가 접속한 경우 전달되는 이벤트 정보
    /// </summary>
    public class SessionOnlineEventArgs
    {
        /// <summary>
        /// Error 정보
        /// </summary>
        public ErrorInfo ErrInfo;
        internal ChannelType channelType;
        /// <summary>
        /// 접속한 유저 정보
        /// </summary>
        public SessionInfo Session;

        /// <summary>
        /// Constructor
        /// </summary>
        public SessionOnlineEventArgs()
        {
            this.ErrInfo = ErrorInfo.Success;
            this.channelType = ChannelType.None;
            this.Session = SessionInfo.None;
        }
    }
}
