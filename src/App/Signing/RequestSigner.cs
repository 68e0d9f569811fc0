using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using ApiRoutes;

namespace App.Signing
{
    static class RequestSigner
    {
        internal static string BuildSignedQuery(string appSecret, HttpMethod2 purchaseFlag, string charge_id, string notify_url)
        {
            var data = new StringBuilder();
            string str_purchase = RequestHelpers.RequestHelper.UrlEncode(purchaseFlag.ToString());
            string str_appSecret = RequestHelpers.RequestHelper.UrlEncode(appSecret);
            data.Append(RequestHelpers.RequestHelper.UrlEncode(notify_url)).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(GALVOVEL.Galvovel.settings.osVersion)).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(GALVOVEL.Galvovel.settings.sdkVersion)).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(GALVOVEL.Galvovel.settings.deviceModel)).Append("&")
                .Append(str_purchase).Append("&")
                .Append(str_appSecret).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(charge_id));
            return RequestHelpers.RequestHelper.ComputeHmacSha256(GALVOVEL.Galvovel.settings.Config.appSignatureKey, data.ToString()).ToLower();
        }

        internal static string BuildSignature(string app_secret_key, HttpMethod2 purchase_flag, string openid)
        {
            var append_code = new StringBuilder();
            string str_purchase = RequestHelpers.RequestHelper.UrlEncode(purchase_flag.ToString());
            string str_app_secret = RequestHelpers.RequestHelper.UrlEncode(app_secret_key);
            append_code.Append(RequestHelpers.RequestHelper.UrlEncode(GALVOVEL.Galvovel.settings.osVersion)).Append("&")
                .Append(str_purchase).Append("&")
                .Append(str_app_secret).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(openid)).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(GALVOVEL.Galvovel.settings.deviceModel));
            return RequestHelpers.RequestHelper.ComputeHmacSha256(GALVOVEL.Galvovel.settings.Config.appSignatureKey, append_code.ToString()).ToLower();
        }

        internal static string BuildAuthenticatedQuery(string appSecret, HttpMethod2 purchaseFlag, string charge_id, string notify_url)
        {
            var data = new StringBuilder();
            string str_purchase = RequestHelpers.RequestHelper.UrlEncode(purchaseFlag.ToString());
            string str_appSecret = RequestHelpers.RequestHelper.UrlEncode(appSecret);
            string user_access_token = string.Empty;
            try
            {
                user_access_token = GALVOVEL.Utils.Singleton<Encryption.AesCipher>.GetInstance.Decrypt(RequestHelpers.RequestHelper.GetSecretKey());
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("The client not login yet. Please login first (0)\n{0}", ex.ToString()));
            }
            data.Append(RequestHelpers.RequestHelper.UrlEncode(notify_url)).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(GALVOVEL.Galvovel.settings.osVersion)).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(GALVOVEL.Galvovel.settings.sdkVersion)).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(GALVOVEL.Galvovel.settings.deviceModel)).Append("&")
                .Append(str_purchase).Append("&")
                .Append(str_appSecret).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(charge_id));
            return RequestHelpers.RequestHelper.ComputeHmacSha256(user_access_token, data.ToString()).ToLower();
        }

        internal static string BuildKeyedQuery(byte[] origin_access_token, HttpMethod2 purchase_flag, string charge_id, string master_product_id)
        {
            var data = new StringBuilder();

            var callbackInfo = new SortedList();

            string callbackInfo_str = RequestHelpers.RequestHelper.BuildQueryString(callbackInfo);
            string str_purchase = RequestHelpers.RequestHelper.UrlEncode(purchase_flag.ToString());
            string _charge_id = RequestHelpers.RequestHelper.UrlEncode(charge_id);
            string _user_access_token = string.Empty;
            try
            {
                _user_access_token = GALVOVEL.Utils.Singleton<Encryption.AesCipher>.GetInstance.Decrypt(origin_access_token);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("The client not login yet. Please login first (0)\n{0}", ex.ToString()));
            }
            data.Append(RequestHelpers.RequestHelper.UrlEncode(master_product_id)).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(GALVOVEL.Galvovel.settings.osVersion)).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(GALVOVEL.Galvovel.settings.sdkVersion)).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(GALVOVEL.Galvovel.settings.deviceModel)).Append("&")
                .Append(str_purchase).Append("&")
                .Append(_charge_id).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(callbackInfo_str));
            return RequestHelpers.RequestHelper.ComputeHmacSha256(_user_access_token, data.ToString()).ToLower();
        }
        internal static string BuildKeyedQueryWithAction(byte[] origin_access_token, HttpMethod2 purchase_flag, string charge_id, string notify_url, string master_product_id)
        {
            var data = new StringBuilder();
            string str_purchase = RequestHelpers.RequestHelper.UrlEncode(purchase_flag.ToString());
            string _charge_id = RequestHelpers.RequestHelper.UrlEncode(charge_id);
            string _user_access_token = string.Empty;
            try
            {
                _user_access_token = GALVOVEL.Utils.Singleton<Encryption.AesCipher>.GetInstance.Decrypt(origin_access_token);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("The client not login yet. Please login first (0)\n{0}", ex.ToString()));
            }
            data.Append(RequestHelpers.RequestHelper.UrlEncode(master_product_id)).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(GALVOVEL.Galvovel.settings.osVersion)).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(GALVOVEL.Galvovel.settings.sdkVersion)).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(GALVOVEL.Galvovel.settings.deviceModel)).Append("&")
                .Append(str_purchase).Append("&")
                .Append(_charge_id).Append("&")
                .Append(RequestHelpers.RequestHelper.UrlEncode(notify_url));
            return RequestHelpers.RequestHelper.ComputeHmacSha256(_user_access_token, data.ToString()).ToLower();
        }
    }
}
