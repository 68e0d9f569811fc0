namespace Config
{
	internal class ProtocolLimits
	{
		#region Values 

		#region Buffer
		public static readonly ushort MaxRetries = 6;
		public static readonly ushort MinRetries = 0;

		public static readonly ushort MaxReconnectAttempts = MaxRetries;
		public static readonly ushort MinReconnectAttempts = MinRetries;
		#endregion

		#region Server
        #region WSA 
		public static readonly int ReceiveBufferSize = 16384;
		public static readonly int SendBufferSize = ReceiveBufferSize;
		#endregion

		#region HeartBeat
		public static readonly long ConnectTimeoutMs = 3000;
		public static readonly long IdleTimeoutMs = 95000; // about 1.5 minutes
		#endregion

		#region Date, Time
		public static readonly int MaxPendingRequests = 2;
		public static readonly int MaxMessageBytes = 175000;
		#endregion

		#region Timer
		public static readonly int MaxChannelsPerSession = 1;
		#endregion

		#region Ping
		public static readonly int MaxPacketBytes = ReceiveBufferSize * 2;
		#endregion
		#endregion

		#region Common
		public static readonly int ThreadCount = 4;
		#endregion

		#region Internal		
		public static readonly int SmallPoolSize = 256;

		public static readonly int MediumPoolSize = 512;
		public static readonly int LargePoolSize = 512;

		public static readonly int XLargePoolSize = 1024;

		public static readonly int HugePoolSize = 10 * 1024;
		public static readonly int BulkPoolSize = HugePoolSize * 3;
		#endregion

		#region Etc
		public static readonly long HeartbeatIntervalMs = 1000;		
		#endregion
		#endregion
	}
}
