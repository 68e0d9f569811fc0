/*
 * Shared helpers for building requests. They keep the secret key used for V3 signatures, produce
 * UTC timestamps for client dates, and turn parameters into query strings, JSON, URL-encoded text
 * and HMAC-SHA256 hex digests. The secret key is static and process-wide, so every request reads
 * whatever SetSecretKey last stored. Timestamp creation is serialized through syncRoot.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using GALVOVEL;
using Messages;
using LitJson = GALVOVEL.LitJson;

namespace RequestHelpers
{
    internal static class RequestHelper
    {
        private static object syncRoot = new object();
        private static byte[] secretKey;

        internal static byte[] GetSecretKey()
        {
            // Until SetSecretKey is called there is no key, so any V3 signing fails here with an
            // exception.
            if (secretKey == null)
                throw new System.Exception("Login is yet");

            return secretKey;
        }

        internal static void SetSecretKey(byte[] key)
        {
            secretKey = key;
        }

        /// <summary>
        /// RESTful API 리턴 정보 생성
        /// </summary>
        internal static T CreateReturnObject<T>(ApiRequest request, int statusCode, string errorCode, string message)
            where T : GalvovelReturnObject, new()
        {
            var returnObject = new T();

            returnObject.StatusCode = statusCode;
            returnObject.ErrorCode = errorCode;
            returnObject.Message = message;

            return returnObject;
        }

        /// <summary>
        /// UTC 현재 시각을 반환합니다.
        /// </summary>
        internal static string UtcTimestamp()
        {
            // The lock makes concurrent callers take turns, each sleeping 1 ms before reading the
            // clock; the FFF specifier drops trailing zeros, so .120 seconds prints as .12.
            lock (syncRoot)
            {
                //현재 시간 조회에는 제한이 없지만, 밀리초를 가져오네는 1ms이상의 sleep은 지난 값을 리턴할 수 있음.
                Thread.Sleep(1);
                var utcNow = DateTime.UtcNow;
                return utcNow.ToString("yyyy-MM-ddTHH:mm:ss.FFFZ", CultureInfo.InvariantCulture);
            }
        }

		internal static string UnescapeUnicode(string escaped)
		{
			StringBuilder unescaped = new StringBuilder();

			char tempChar;
            char[] tempCharArray = escaped.ToCharArray();
			for (int i = 0; i < escaped.Length; i++)
			{
                tempChar = tempCharArray[i];
				if (tempChar == '\\' && i + 5 < escaped.Length && tempCharArray[i + 1] == 'u'
					&& int.TryParse(escaped.Substring(i + 2, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out int char1))
				{
					unescaped.Append((char)char1);
					i += 5;
					continue;
				}
				unescaped.Append(tempChar);
			}

			return unescaped.ToString();
		}

		private static string ToHexString(byte[] bytes)
        {
            string hex = string.Empty;
            for (int i = 0; i < bytes.Length; i++)
            {
                hex += bytes[i].ToString("X2");
            }

            return hex;
        }

        /// <summary>
        /// Key and message both go through ASCII encoding, so any non-ASCII character turns into
        /// '?' before hashing; the result is 64 uppercase hex characters.
        /// </summary>
        internal static string ComputeHmacSha256(string key, string message)
        {
            ASCIIEncoding encoding = new ASCIIEncoding();
            byte[] keyBytes = encoding.GetBytes(key);
            byte[] messageBytes = encoding.GetBytes(message);

            using (HMACSHA256 hmac = new HMACSHA256(keyBytes))
            {
                byte[] hash = hmac.ComputeHash(messageBytes);
                return ToHexString(hash);
            }
        }

		internal static string AppendListToQuery(string query, System.Collections.IList list)
		{
			StringBuilder builder = new StringBuilder(query);

			if (builder.Length > 0)
			{
				builder.Append("&");
			}

			// Each item is keyed by its index and JSON-encoded, so the query "a=1" with items 5
			// and "x" gives a=1&0=5&1="x".
			for (var i = 0; i < list.Count; i++)
			{
				if (i > 0)
					builder.Append("&");
				builder.Append(i).Append("=").Append(LitJson.JsonMapper.ToJson(list[i]));
			}

			return builder.ToString();
		}

		internal static string SerializeParams<TParams>(TParams parameters)
		{
			System.Type type = typeof(TParams);

			// The check is on the declared type argument, not on the runtime object, so a List
			// passed as List<T> is rejected even though it implements IList.
			if (type == typeof(System.Collections.SortedList) || type == typeof(System.Collections.IList))
			{
				return LitJson.JsonMapper.ToJson(parameters);
			}
			else
			{
				throw new System.Exception(string.Format("param interaction fail : {0}", type));
			}
		}

		internal static string BuildQueryString(System.Collections.SortedList parameters)
		{
			StringBuilder sb = new StringBuilder();

			System.Collections.ICollection key = parameters.Keys;
			// Keys come out in SortedList order and must be strings. Bools print as true or false,
			// strings are appended without encoding, and other values are written as JSON.
			foreach (string k in key)
			{
				if (sb.Length > 0)
				{
					sb.Append("&");
				}

				if (parameters[k] is bool)
				{
					sb.Append(k).Append("=").Append(parameters[k].ToString().ToLower());
				}
				else if (parameters[k] is string)
				{
					sb.Append(k).Append("=").Append(parameters[k].ToString());
				}
				else
				{
					sb.Append(k).Append("=").Append(LitJson.JsonMapper.ToJson(parameters[k]));
				}

			}

			return sb.ToString();
		}


		internal static string UrlEncode(string value)
		{
			var result = new StringBuilder();
			byte[] utf8Bytes = System.Text.Encoding.UTF8.GetBytes(value);
			foreach (byte b in utf8Bytes)
			{
				char tempChar = (char) b;
				// Each UTF-8 byte is handled on its own, so a space becomes %20 and é becomes
				// %C3%A9; only letters, digits and - _ . ~ pass through unchanged.
				if (NeedsEscaping(tempChar))
				{
					result.Append('%');
					result.Append(ToHexByte(b));
				}
				else result.Append(tempChar);
			}

			return result.ToString();
		}

		private static bool NeedsEscaping(char tmpChar)
		{
			return !((tmpChar >= 'a' && tmpChar <= 'z') ||
					 (tmpChar >= 'A' && tmpChar <= 'Z') ||
					 (tmpChar >= '0' && tmpChar <= '9') ||
					 tmpChar == '-' ||
					 tmpChar == '_' ||
					 tmpChar == '.' ||
					 tmpChar == '~');
		}

		private static string ToHexByte(byte value)
		{
			return value.ToString("x2").ToUpper();
		}
	}

}
