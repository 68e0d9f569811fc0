using ChatFilterEngine;

namespace GALVOVEL.Realtime
{
    /// <summary>
    /// 차단 유저 목록 Class
    /// </summary>
    public class GlobalBlockedUserList
    {
        /// <summary>
        /// One static filter shared by every caller, so blocks persist for the life of the type.
        /// </summary>
        private static WordFilter blockedUsers = new WordFilter();

        /// <summary>
        /// 차단 유저 등록
        /// </summary>
        /// <param name="nickName">닉네임</param>
        public static void AddUser(string nickName)
        {
            // Adding, removing and lookup all go through this same filter instance.
            blockedUsers.AddWord(nickName);
        }

        /// <summary>
        /// 차단 유저 삭제
        /// </summary>
        /// <param name="nickName">닉네임</param>
        /// <returns>삭제 여부</returns>
        public static bool RemoveUser(string nickName)
        {
            return blockedUsers.RemoveWord(nickName);
        }

        /// <summary>
        /// 차단 유저 존재여부
        /// </summary>
        /// <param name="nickName">닉네임</param>
        /// <returns>존재여부</returns>
        public static bool IsExists(string nickName)
        {
            return blockedUsers.ContainsWord(nickName);
        }
    }
}
