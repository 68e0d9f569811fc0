namespace GALVOVEL.Realtime
{
    /// <summary>
    /// Chat 채널 이탈 이벤트
    /// </summary>
    public class LeaveChannelEventArgs
    {
        /// <summary>
        /// Error 정보
        /// </summary>
        public ErrorInfo ErrInfo;
        internal ChannelType channelType;
        /// <summary>
        /// 이탈 유저정보
        /// </summary>
        public SessionInfo Session;

        /// <summary>
        /// Constructor
        /// </summary>
        public LeaveChannelEventArgs()
        {
            this.ErrInfo = ErrorInfo.Success;
            this.channelType = ChannelType.None;
            this.Session = SessionInfo.None;
        }
    }
}
