/*
 * Pairs a session id with a nickname for a matchmaking participant.
 */
namespace GALVOVEL.Realtime
{
	public class MatchMakingUserInfo
	{
		public SessionId m_sessionId;
		public string m_nickName;

		/// <summary>
		/// Prints the nickname first, then the session id.
		/// </summary>
		public override string ToString()
		{
			return string.Format("NickName: {0}, SessionId: {1}", m_nickName, m_sessionId);
		}

		public MatchMakingUserInfo()
		{
			m_sessionId = SessionId.None;
			m_nickName = string.Empty;
		}
	}
}
