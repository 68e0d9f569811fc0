/*
 * Carries whether a connection is a reconnect and which session it replaces.
 */
using System;

namespace GALVOVEL.Realtime
{
	public class ReconnectInfo : ICloneable
	{
		public bool IsReconnect;
		public SessionId OldSessionId;

		/// <summary>
		/// Returns a new instance holding the same flag and old session id.
		/// </summary>
		public object Clone()
		{
			return new ReconnectInfo
			{
				IsReconnect = IsReconnect,
				OldSessionId = OldSessionId
			};
		}
		
		public ReconnectInfo()
		{
			IsReconnect = false;
			OldSessionId = SessionId.None;
		}
	}
}
