/*
 * Event argument classes for chat, notification, whisper, global chat and recent-log events. Each
 * constructor fills every field with a non-null default: ErrorInfo.Success, SessionInfo.None,
 * ChannelType.None or an empty string. As a result, a handler reading an unset field gets a
 * placeholder rather than null.
 */
using System;

namespace GALVOVEL.Realtime
{
	public class ChatEventArgs
	{
		public ErrorInfo ErrInfo;
		
		/// <summary>
		/// Internal, so code outside the assembly cannot see which channel a chat event came from.
		/// </summary>
		internal ChannelType Channel;

		public SessionInfo From;
		public string Message;

		public ChatEventArgs()
		{
			ErrInfo = ErrorInfo.Success;
			Channel = ChannelType.None;
			
			From = SessionInfo.None;
			Message = string.Empty;
		}
	}

	public class NotificationEventArgs
	{
		public String Subject;
		public String Message;

		public NotificationEventArgs()
		{
			Subject = string.Empty;
			Message = string.Empty;
		}
	}

	public class WhisperEventArgs
	{
		public ErrorInfo ErrInfo;
		public SessionInfo From;
		public SessionInfo To;
		public String Message;

		public WhisperEventArgs()
		{
			ErrInfo = ErrorInfo.Success;
			
			From = SessionInfo.None;
			To = SessionInfo.None;
			
			Message = string.Empty;
		}
	}

	public class GlobalChatEventArgs
	{
		public ErrorInfo ErrInfo;
		
		public SessionInfo From;
		public String Message;

		public GlobalChatEventArgs()
		{
			ErrInfo = ErrorInfo.Success;
			
			From = SessionInfo.None;
			Message = string.Empty;
		}
	}

	public class RecentChatLogsEventArgs
	{
		public ErrorInfo ErrInfo;
		
		public string Reason;
		public ChannelType channelType;

		/// <summary>
		/// Recent chat log entries for the channel named by channelType.
		/// </summary>
		public System.Collections.Generic.List<RecentChatLogsInfo> LogInfos;
		
		public RecentChatLogsEventArgs()
		{
			ErrInfo = ErrorInfo.Success;
			
			Reason = string.Empty;
			channelType = ChannelType.None;
			
			// Starts as an empty list, so handlers can enumerate it without a null check.
			LogInfos = new System.Collections.Generic.List<RecentChatLogsInfo>();
		}
	}
}
