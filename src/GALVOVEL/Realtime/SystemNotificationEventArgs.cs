using System;

namespace GALVOVEL.Realtime
{
    /// <summary>
    ///시스템 메시지 수신 이벤트
    /// </summary>
    public class SystemNotificationEventArgs
    {
        /// <summary>
        /// 시스템 메시지 분류
        /// </summary>
        public SystemNotificationType Type;

        /// <summary>
        /// 서버가 발행한 메시지
        /// </summary>
        public string Message;

        /// <summary>
        /// Constructor
        /// </summary>
        public SystemNotificationEventArgs()
        {
            // This class does not derive from MatchMakingInteractionEventArgs, so it carries no
            // error code; only type and message default here.
            this.Type = SystemNotificationType.TheGalvovel;
            this.Message = String.Empty;
        }
    }
}
