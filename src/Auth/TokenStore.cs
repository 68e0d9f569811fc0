/*
 * Keeps two pairs of token strings as static state shared across the process; each setter simply
 * overwrites the stored value, and nothing here validates or clears it.
 */
using GALVOVEL;

namespace Auth
{
    /// <summary>
    /// 서비스 내부 동작에 필요한 변수값들을 정의하는 곳입니다.
    /// </summary>
    internal static class TokenStore
    {
        /// <summary>
        /// Unlike the auto-properties below, these fields are reached only through the Get/Set
        /// method pairs.
        /// </summary>
        private static string accountAccessToken;
        private static string accountRefreshToken;

        internal static string accessToken { get; set; }
        internal static string refreshToken { get; set; }

        internal static string GetAccountAccessToken() { return accountAccessToken; }
        internal static void SetAccountAccessToken(string value) { accountAccessToken = value; }

        internal static string GetAccountRefreshToken() { return accountRefreshToken; }
        internal static void SetAccountRefreshToken(string value) { accountRefreshToken = value; }
    }
}
