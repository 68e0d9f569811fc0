namespace GALVOVEL.Realtime
{
    /// <summary>
    /// 게임 세션 하나가 갱신 되었을 때 이벤트 인자
    /// </summary>
    public class MatchInGameSessionEventArgs : MatchMakingInteractionEventArgs
    {
        /// <summary>
        /// 게임 레코드
        /// </summary>
        public MatchUserGameRecord GameRecord;

        /// <summary>
        /// Constructor
        /// </summary>
        public MatchInGameSessionEventArgs()
        {
            // GameRecord stays null until it is filled; check before dereferencing.
            this.GameRecord = null;
        }
    }
}
