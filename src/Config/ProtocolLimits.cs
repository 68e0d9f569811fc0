/*
 * Fixed protocol limits, kept as static readonly values. Several are derived from others, so
 * changing a base value such as the receive buffer size or the relay byte limit also moves the
 * values built on it.
 */
namespace Config
{
	internal class ProtocolLimits
	{
		#region Values 

		#region Version
		public static readonly ushort ChatVersionMajor = 6;
		public static readonly ushort ChatVersionMinor = 0;

		/// <summary>
		/// The match protocol version always equals the chat version, 6.0, so bumping the chat
		/// version bumps both.
		/// </summary>
		public static readonly ushort MatchVersionMajor = ChatVersionMajor;
		public static readonly ushort MatchVersionMinor = ChatVersionMinor;
		#endregion

		#region Server
        #region WSA 
		public static readonly int ReceiveBufferSize = 16384;
		/// <summary>
		/// Send and receive buffers share one size, 16384 bytes.
		/// </summary>
		public static readonly int SendBufferSize = ReceiveBufferSize;
		#endregion

		#region HeartBeat
		public static readonly long HeartbeatIntervalMs = 3000;
		public static readonly long IdleTimeoutMs = 95000; // about 1.5 minutes
		#endregion

		#region Date, Time
		public static readonly int ReconnectBackoffFactor = 2;
		public static readonly int ReconnectTimeoutMs = 175000;
		#endregion

		#region Timer
		public static readonly int MaxChannelsPerSession = 1;
		#endregion

		#region Packet
		/// <summary>
		/// Twice the receive buffer: 16384 * 2 = 32768 bytes.
		/// </summary>
		public static readonly int MaxPacketBytes = ReceiveBufferSize * 2;
		#endregion
		#endregion

		#region Common
		public static readonly int LengthPrefixSize = 4;
		#endregion

		#region Internal		
		public static readonly int MaxWhisperLength = 256;

		public static readonly int MaxGlobalChatLength = 512;
		public static readonly int MaxChatLength = 512;

		public static readonly int XLargePoolSize = 1024;

		public static readonly int MaxRelayBytes = 10 * 1024;
		/// <summary>
		/// Three times the normal relay limit: 10 * 1024 * 3 = 30720 bytes.
		/// </summary>
		public static readonly int MaxSuperGamerRelayBytes = MaxRelayBytes * 3;
		#endregion

		#region Etc
		public static readonly long RelayWindowMs = 1000;		
		#endregion
		#endregion
	}
}
