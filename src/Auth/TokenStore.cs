using GALVOVEL;

namespace Auth
{
    /// <summary>
    /// 서비스 내부 동작에 필요한 변수값들을 정의하는 곳입니다.
    /// </summary>
    internal static class TokenStore
    {
        private static string apiKey;
        private static string apiSecret;

        internal static string accessToken { get; set; }
        internal static string refreshToken { get; set; }

        internal static string GetApiKey() { return apiKey; }
        internal static void SetApiKey(string value) { apiKey = value; }

        internal static string GetApiSecret() { return apiSecret; }
        internal static void SetApiSecret(string value) { apiSecret = value; }
    }
}
