using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using ApiRoutes;

namespace App.Signing
{
    static class RequestSigner
    {
        internal static string BuildSignedQuery(string url, HttpMethod2 method, string payload, string clientDate)
        {
            var data = new StringBuilder();
            string str_method = RequestHelpers.RequestHelper.UrlEncode(method.ToString());
            string str_url = RequestHelpers.RequestHelper.UrlEncode(url);
            data.Append(RequestHelpers.RequestHelper.UrlEncode(clientDate)).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(GALVOVEL.Galvovel.settings.osVersion)).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(GALVOVEL.Galvovel.settings.sdkVersion)).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(GALVOVEL.Galvovel.settings.deviceModel)).Append("&")
                .Append(str_method).Append("&")
                .Append(str_url).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(payload));
            return RequestHelpers.RequestHelper.ComputeHmacSha256(GALVOVEL.Galvovel.settings.Config.appSignatureKey, data.ToString()).ToLower();
        }

        internal static string BuildSignature(string url, HttpMethod2 method, string payload)
        {
            var append_code = new StringBuilder();
            string str_method = RequestHelpers.RequestHelper.UrlEncode(method.ToString());
            string str_url = RequestHelpers.RequestHelper.UrlEncode(url);
            append_code.Append(RequestHelpers.RequestHelper.UrlEncode(GALVOVEL.Galvovel.settings.osVersion)).Append("&")
                .Append(str_method).Append("&")
                .Append(str_url).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(payload)).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(GALVOVEL.Galvovel.settings.deviceModel));
            return RequestHelpers.RequestHelper.ComputeHmacSha256(GALVOVEL.Galvovel.settings.Config.appSignatureKey, append_code.ToString()).ToLower();
        }

        internal static string BuildAuthenticatedQuery(string url, HttpMethod2 method, string payload, string clientDate)
        {
            var data = new StringBuilder();
            string str_method = RequestHelpers.RequestHelper.UrlEncode(method.ToString());
            string str_url = RequestHelpers.RequestHelper.UrlEncode(url);
            string user_access_token = string.Empty;
            try
            {
                user_access_token = GALVOVEL.Utils.Singleton<Encryption.AesCipher>.GetInstance.Decrypt(RequestHelpers.RequestHelper.GetSecretKey());
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("The client not login yet. Please login first (0)\n{0}", ex.ToString()));
            }
            data.Append(RequestHelpers.RequestHelper.UrlEncode(clientDate)).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(GALVOVEL.Galvovel.settings.osVersion)).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(GALVOVEL.Galvovel.settings.sdkVersion)).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(GALVOVEL.Galvovel.settings.deviceModel)).Append("&")
                .Append(str_method).Append("&")
                .Append(str_url).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(payload));
            return RequestHelpers.RequestHelper.ComputeHmacSha256(user_access_token, data.ToString()).ToLower();
        }

        internal static string BuildKeyedQuery(byte[] origin_access_token, HttpMethod2 method, string url, string clientDate)
        {
            var data = new StringBuilder();

            var parameters = new SortedList();

            string payload = RequestHelpers.RequestHelper.BuildQueryString(parameters);
            string str_method = RequestHelpers.RequestHelper.UrlEncode(method.ToString());
            string _url = RequestHelpers.RequestHelper.UrlEncode(url);
            string _user_access_token = string.Empty;
            try
            {
                _user_access_token = GALVOVEL.Utils.Singleton<Encryption.AesCipher>.GetInstance.Decrypt(origin_access_token);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("The client not login yet. Please login first (0)\n{0}", ex.ToString()));
            }
            data.Append(RequestHelpers.RequestHelper.UrlEncode(clientDate)).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(GALVOVEL.Galvovel.settings.osVersion)).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(GALVOVEL.Galvovel.settings.sdkVersion)).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(GALVOVEL.Galvovel.settings.deviceModel)).Append("&")
                .Append(str_method).Append("&")
                .Append(_url).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(payload));
            return RequestHelpers.RequestHelper.ComputeHmacSha256(_user_access_token, data.ToString()).ToLower();
        }
        internal static string BuildKeyedQueryWithAction(byte[] origin_access_token, HttpMethod2 method, string url, string payload, string clientDate)
        {
            var data = new StringBuilder();
            string str_method = RequestHelpers.RequestHelper.UrlEncode(method.ToString());
            string _url = RequestHelpers.RequestHelper.UrlEncode(url);
            string _user_access_token = string.Empty;
            try
            {
                _user_access_token = GALVOVEL.Utils.Singleton<Encryption.AesCipher>.GetInstance.Decrypt(origin_access_token);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("The client not login yet. Please login first (0)\n{0}", ex.ToString()));
            }
            data.Append(RequestHelpers.RequestHelper.UrlEncode(clientDate)).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(GALVOVEL.Galvovel.settings.osVersion)).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(GALVOVEL.Galvovel.settings.sdkVersion)).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(GALVOVEL.Galvovel.settings.deviceModel)).Append("&")
                .Append(str_method).Append("&")
                .Append(_url).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(payload));
            return RequestHelpers.RequestHelper.ComputeHmacSha256(_user_access_token, data.ToString()).ToLower();
        }
    }
}
