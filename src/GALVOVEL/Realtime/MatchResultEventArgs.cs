namespace GALVOVEL.Realtime
{
    /// <summary>
    /// 로컬 유저가 Result 한 경우 수신하는 이벤트 인자
    /// </summary>
    public class MatchResultEventArgs : MatchMakingInteractionEventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MatchResultEventArgs() { }
    }
}
