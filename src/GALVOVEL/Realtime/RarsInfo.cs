using System;

namespace GALVOVEL.Realtime
{
	public class RarsInfo : ICloneable
	{
		public bool IsReconnect;
		public SessionId OldSessionId;

		public object Clone()
		{
			return new RarsInfo
			{
				IsReconnect = IsReconnect,
				OldSessionId = OldSessionId
			};
		}
		
		public RarsInfo()
		{
			IsReconnect = false;
			OldSessionId = SessionId.None;
		}
	}
}
