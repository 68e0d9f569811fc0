/*
 * Describes one chat channel: its type, identity, the server host and port, and how many users it
 * holds.
 */
namespace GALVOVEL.Realtime
{
	public class ChatChannelInfo
	{
		public ChannelType m_channelType;

		public string m_uuid;
		public string m_alias;
		public string m_registrationDate;

		public string m_serverHostName;
		public int m_serverPort;

		public int m_joinedUserCount;
		public int m_maxUserCount;
		
		public ChatChannelInfo()
		{
			m_channelType = ChannelType.None;
			
			m_uuid = string.Empty;
			m_alias = string.Empty;
			m_registrationDate = string.Empty;
			
			m_serverHostName = string.Empty;
			// A port of -1 marks a channel whose server is not yet known.
			m_serverPort = -1;

			m_joinedUserCount = 0;
			// The default capacity is 100 users.
			m_maxUserCount = 100;
		}
	}
}
