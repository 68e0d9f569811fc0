using ChatFilterEngine;

namespace GALVOVEL.Realtime
{
    /// <summary>
    /// 채팅 시 필터링 하는 Word List 정적 공간
    /// </summary>
    public class GlobalChatFilter
    {
        private static WordFilter chatFilter = new WordFilter();

        /// <summary>
        /// 차단 단어 등록
        /// </summary>
        public static void AddChatFilter(string word)
        {
            chatFilter.AddWord(word);
        }

        /// <summary>
        /// 메시지 필터링
        /// </summary>
        public static string Filtering(string message)
        {
            return chatFilter.FilterText(message);
        }

        /// <summary>
        /// 비속어 체크 시 대체할 문자 설정
        /// </summary>
        /// <param name="replacementChar">대체할 문자</param>
        public static void SetChatFilterReplacementChar(char replacementChar)
        {
            chatFilter.SetReplacementChar(replacementChar);
        }

        public static bool IsEmpty
        {
            get
            {
                return chatFilter.IsEmpty();
            }
        }

        /// <summary>
        /// 차단 단어 목록 초기화
        /// </summary>
        public static void Clear()
        {
            chatFilter.ClearWords();
        }
    }
}
