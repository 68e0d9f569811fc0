namespace GALVOVEL.Realtime
{
    /// <summary>
    /// 인게임 중계 메시지 수신 이벤트 인자
    /// </summary>
    public class MatchRelayEventArgs : MatchMakingInteractionEventArgs
    {
        /// <summary>
        /// 메시지를 보낸 유저
        /// </summary>
        public SessionInfo From;

        /// <summary>
        /// 유저가 보낸 메시지의 바이너리 형태
        /// </summary>
        public byte[] BinaryUserData;

        /// <summary>
        /// Constructor
        /// </summary>
        public MatchRelayEventArgs()
        {
            this.From = SessionInfo.None;
            // Null by default, not a zero-length array, so check before reading its length.
            this.BinaryUserData = null;
        }
    }
}
