namespace GALVOVEL.Realtime
{
    /// <summary>
    /// Chat 채널에서 유저가 Connect를 단절한 경우 전달되는 이벤트 정보
    /// </summary>
    public class SessionOfflineEventArgs
    {
        /// <summary>
        /// Error 정보
        /// </summary>
        public ErrorInfo ErrInfo;
        internal ChannelType channelType;
        /// <summary>
        /// 단절한 유저 정보
        /// </summary>
        public SessionInfo Session;

        /// <summary>
        /// Constructor
        /// </summary>
        public SessionOfflineEventArgs()
        {
            this.ErrInfo = ErrorInfo.Success;
            this.channelType = ChannelType.None;
            this.Session = SessionInfo.None;
        }
    }
}
