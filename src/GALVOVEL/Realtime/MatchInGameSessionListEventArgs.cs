using System.Collections.Generic;

namespace GALVOVEL.Realtime
{
    /// <summary>
    /// 게임 세션 목록 상태가 갱신 되었을 때 이벤트 인자
    /// </summary>
    public class MatchInGameSessionListEventArgs : MatchMakingInteractionEventArgs
    {
        /// <summary>
        /// 방 정보
        /// </summary>
        public MatchInGameRoomInfo RoomInfo;

        /// <summary>
        /// 게임 레코드 목록
        /// </summary>
        public List<MatchUserGameRecord> GameRecords;

        /// <summary>
        /// Constructor
        /// </summary>
        public MatchInGameSessionListEventArgs()
        {
            // Both start null, not empty, so a handler must null-check them before reading
            // RoomInfo or GameRecords.Count.
            this.RoomInfo = null;
            this.GameRecords = null;
        }
    }
}
