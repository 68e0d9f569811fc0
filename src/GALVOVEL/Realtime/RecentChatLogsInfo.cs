/*
 * Holds one chat entry as a nickname and message pair, both starting as empty strings, and formats
 * them for display.
 */
using System.Diagnostics;

namespace GALVOVEL.Realtime
{
	public class RecentChatLogsInfo
	{
		/// <summary>
		/// Hidden from debugger views so only the properties appear there.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private string _nickname;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private string _message;

		public string NickName { get => _nickname; private set => _nickname = value; }
		/// <summary>
		/// Unlike NickName, the message can be replaced from within the assembly after
		/// construction.
		/// </summary>
		public string Message { get => _message; internal set => _message = value; }
		
		internal RecentChatLogsInfo()
		{
			_nickname = string.Empty;
			_message = string.Empty;
		}

		internal RecentChatLogsInfo(string nickName, string message)
		{
			this._nickname = string.Empty;
			this._message = string.Empty;
			
			this.NickName = nickName;
			this.Message = message;
		}

		public override string ToString()
		{
			return string.Format("NickName: {0}, Message: {1}", NickName, Message);
		}
	}
}
