/*
 * Carries one server reply (status code, body text, message and headers) as plain fields filled in
 * by other code. GetHeader and ToString both tolerate a null Headers. IsSuccess treats only 200,
 * 201, 204 and 208 as success.
 */
using System.Collections.Generic;
using System.Text;

namespace ResponseModels
{
    /// <summary>서버로 부터 받은 데이터를 담는 인스턴스</summary>
    internal class HttpResponse
    {
        #region ResponseData
        internal int StatusCode;

        internal string JsonValue = string.Empty;

        internal string Message = string.Empty;

        internal Dictionary<string, string> Headers;

        #region Header
        public string GetHeader(string key)
        {
            if (Headers == null)
                return string.Empty;

            // Matching uses whatever comparer the dictionary was built with. A missing key returns
            // string.Empty, the same result as absent headers, so callers cannot tell the two
            // cases apart.
            if (Headers.ContainsKey(key))
                return Headers[key];
            else
                return string.Empty;
        }

        #endregion

        #endregion

        internal bool IsSuccess()
        {
            switch (StatusCode)
            {
                case 200: // OK
                case 201: // Created
                case 204: // No Content
                case 208: // Already Reported. WebDAV; RFC 5842
                    return true;
                // Other 2xx codes, such as 202 or 206, also count as failure here.
                default:
                    return false;
            }
        }

        public override string ToString()
        {
            var r = new StringBuilder();
            r.Append("StatusCode : ").Append(StatusCode).AppendLine();

            if (!string.IsNullOrEmpty(JsonValue))
                r.Append("JsonValue : ").Append(JsonValue).AppendLine();
            if (!string.IsNullOrEmpty(Message))
                r.Append("Message : ").Append(Message).AppendLine();

            if (Headers != null)
                foreach (var header in Headers.Keys)
                    r.Append("Header : ").Append(header).Append(" : ").Append(Headers[header]).AppendLine();

            return r.ToString();
        }
    }
}
