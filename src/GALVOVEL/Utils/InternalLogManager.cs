using System;
using System.Collections;
using System.Net.Http;
using System.Text;
using ApiRoutes;
using GALVOVEL.LitJson;
using Messages;
using UnityEngine;
using UnityEngine.Networking;

namespace GALVOVEL.Utils
{
    /// <summary>
    /// Keeps the manager object across scene loads.
    /// </summary>
    internal class DontDestroyOnLoadManager : MonoBehaviour
    {
        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    /// <summary>
    /// Sends one log entry per request to the log server, directly over its own transport.
    /// </summary>
    internal abstract class InternalLogManager : MonoBehaviour
    {
        internal void SendLogRequest(ApiRequest request, DateTime time, int statusCode, string message)
        {
            if (!Galvovel.settings.Config.isSendLogReport)
            {
                return;
            }

            var log = new SortedList
            {
                { "client_app_id", Galvovel.settings.Config.clientAppId },
                { "device_unique_id", Galvovel.settings.deviceId },
                { "sdk_version", Galvovel.settings.sdkVersion },
                { "api", request.Label },
                { "method", request.Method.ToString() },
                { "url", request.RequestPath },
                { "status_code", statusCode },
                { "message", message },
                { "date", time.ToString("o") },
                { "elapsed_ms", (long)(time - request.CreatedAt).TotalMilliseconds }
            };
            Send(ApiEndpoints.ServerUrl(ApiEndpoints.LogUrl), JsonMapper.ToJson(log));
        }

        protected abstract void Send(string url, string body);
    }

    internal class InternalLogUnityManager : InternalLogManager
    {
        protected override void Send(string url, string body)
        {
            var webRequest = new UnityWebRequest(url, "POST");
            webRequest.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(body));
            webRequest.downloadHandler = new DownloadHandlerBuffer();
            webRequest.SetRequestHeader("Content-Type", "application/json");
            webRequest.SendWebRequest();
        }
    }

    internal class InternalLogHttpManager : InternalLogManager
    {
        private static readonly HttpClient client = new HttpClient();

        protected override void Send(string url, string body)
        {
            client.PostAsync(url, new StringContent(body, Encoding.UTF8, "application/json"))
                .ContinueWith(task => task.Exception?.Handle(e => true));
        }
    }
}
