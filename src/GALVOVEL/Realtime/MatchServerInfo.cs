/*
 * Plain data holders for match results: the in-game server endpoint and room token, each user's
 * record, and the winner, loser and draw lists. None of these classes defines a constructor, so
 * reference fields stay null until a caller sets them.
 */
using System.Collections.Generic;

namespace GALVOVEL.Realtime
{
    public class TcpEndPoint
    {
        public string m_address;
        public ushort m_port;
    }

    public class MatchInGameRoomInfo
    {
        public TcpEndPoint m_inGameServerEndPoint;
        public string m_inGameRoomToken;
        public bool m_enableSandbox;
    }

    public class MatchUserGameRecord
    {
        public SessionId m_sessionId;
        public string m_nickname;
        public bool m_isSuperGamer;
        /// <summary>
        /// A byte, so team numbers range from 0 to 255.
        /// </summary>
        public byte m_teamNumber;

        public int m_numberOfMatches;
        public int m_numberOfWin;
        public int m_numberOfDraw;
        public int m_numberOfDefeats;
        public int m_numberOfChampionship;

        public int m_points;
        public int m_mmr;
    }

    public class MatchGameResult
    {
        /// <summary>
        /// These lists are null until assigned; a session id appears in whichever list matches its
        /// outcome.
        /// </summary>
        public List<SessionId> m_winners;
        public List<SessionId> m_losers;
        public List<SessionId> m_draws;
    }
}
