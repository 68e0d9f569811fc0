namespace GALVOVEL.Realtime
{
    /// <summary>
    /// 방장 변경 이벤트 인자
    /// </summary>
    public class MatchInGameChangeSuperGamerEventArgs : MatchMakingInteractionEventArgs
    {
        /// <summary>
        /// 인게임 중 방장이던 유저
        /// </summary>
        public MatchUserGameRecord OldSuperUserRecord;

        /// <summary>
        /// 새로 방장이 된 유저
        /// </summary>
        public MatchUserGameRecord NewSuperUserRecord;

        /// <summary>
        /// Constructor
        /// </summary>
        public MatchInGameChangeSuperGamerEventArgs()
        {
            // Both records start null; a handler must check each before use.
            this.OldSuperUserRecord = null;
            this.NewSuperUserRecord = null;
        }
    }
}
