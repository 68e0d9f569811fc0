using System;

namespace GALVOVEL.Realtime
{
    /// <summary>
    /// 인게임 채팅 메시지 수신 이벤트 인자
    /// </summary>
    public class MatchChatEventArgs : MatchMakingInteractionEventArgs
    {
        /// <summary>
        /// 메시지를 보낸 유저
        /// </summary>
        public SessionInfo From;

        /// <summary>
        /// 받아야 하는 채팅 대상
        /// </summary>
        public MatchChatModeType ChatModeType;

        /// <summary>
        /// 채팅 메시지
        /// </summary>
        public string Message;

        /// <summary>
        /// Constructor
        /// </summary>
        public MatchChatEventArgs()
        {
            // Defaults let handlers read every field without a null check: no sender, all-chat
            // mode, empty message.
            this.From = SessionInfo.None;
            this.ChatModeType = MatchChatModeType.All;
            this.Message = String.Empty;
        }
    }
}
