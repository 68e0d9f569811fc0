#if !UNITY_WEBGL
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GALVOVEL;
using PlatformConfig;
using GALVOVEL.LitJson;
using Messages;
using Platform;
using RequestBase;
using ApiRoutes;
using ResponseModels;
using UnityEngine;
using Logger = Diagnostics2.Logger;

namespace GalvovelHttp
{
    internal class HttpRequestSender : RequestDispatcherBase
    {
        private static HttpClient _client;

        private static bool ValidateServerCertificate(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        private void StaticInit()
        {
            try
            {
                if (_client != null)
                    return;

                ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertificate;
                ServicePointManager.UseNagleAlgorithm = false;
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.SetTcpKeepAlive(false, 0, 0);
                ServicePointManager.DefaultConnectionLimit = 8;

                int minWorkerThreads = 0, minCompletionPortThreads = 0;
                ThreadPool.GetMinThreads(out minWorkerThreads, out minCompletionPortThreads);
                if (minWorkerThreads < 16) minWorkerThreads = 16;
                if (minCompletionPortThreads < 16) minCompletionPortThreads = 16;
                ThreadPool.SetMinThreads(minWorkerThreads, minCompletionPortThreads);
                
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls
                                                       | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                _client = new HttpClient();
                _client.DefaultRequestHeaders.ExpectContinue = false;
                _client.DefaultRequestHeaders.Accept.Add(
                    new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
            }
            catch (Exception e)
            {
                Logger.Log("SDKLog Initialize " + e);
            }
        }

        internal override void SendRequestAsync<T>(ApiRequest message, Galvovel.GalvovelCallback<T> callback, bool isDebugLog = true)
        {
            StaticInit();
            if (message.Error != null)
            {
                Logger.DebugResponse(message.Label, message.Error, message.RequestPath);
                T error = new T()
                {
                    StatusCode = message.Error.StatusCode,
                    ErrorCode = message.Error.ErrorCode,
                    Message = message.Error.Message
                };

                Galvovel.GetLogManager().SendLogRequest(message, DateTime.Now, error.StatusCode, error.Message);
                Galvovel.GetMainThreadDispatcher().Post(() => callback(error));
            }
            else
            {
                Task.Run(() =>
                {
                    T returnBRO = default;
                    for (int i = 0; i < Galvovel.ErrorHandler.RetryLimit; i++)
                    {
                        returnBRO = RequestTask<T>(message, isDebugLog).Result;
                        if (Galvovel.ErrorHandler.IsRetryable(returnBRO))
                            continue;
                        if (returnBRO.IsBadAccessTokenError() && !Galvovel.ErrorHandler.IsBlocked)
                        {
                            var signInRes = Galvovel.Player.ReSignIn();
                            if (signInRes.IsSuccess())
                            {
                                message.RefreshHeaders();
                                continue;
                            }

                            if (signInRes.Message.Contains("refreshToken"))
                            {
                                Galvovel.ErrorHandler.IsBlocked = true;
                                Galvovel.ErrorHandler.OnOtherDeviceLoginDetectedError?.Invoke();
                            }

                            if (Galvovel.ErrorHandler.IsRetryable(signInRes))
                                continue;
                        }

                        break;
                    }

                    Galvovel.ErrorHandler.DispatchError(returnBRO);

                    Galvovel.GetLogManager()
                        .SendLogRequest(message, DateTime.Now, returnBRO.StatusCode, returnBRO.Message);
                    Galvovel.GetMainThreadDispatcher().Post(() => callback(returnBRO));
                });
            }
        }

        internal override T SendRequest<T>(ApiRequest message, bool isDebugLog = true)
        {
            StaticInit();
            if (message.Error != null)
            {
                Logger.DebugResponse(message.Label, message.Error, message.RequestPath);
                T error = new T()
                {
                    StatusCode = message.Error.StatusCode,
                    ErrorCode = message.Error.ErrorCode,
                    Message = message.Error.Message
                };

                Galvovel.GetLogManager().SendLogRequest(message, DateTime.Now, error.StatusCode, error.Message);
                return error;
            }

            T returnBRO = default;
            for (int i = 0; i < Galvovel.ErrorHandler.RetryLimit; i++)
            {
                returnBRO = RequestTask<T>(message, isDebugLog).Result;
                if (Galvovel.ErrorHandler.IsRetryable(returnBRO))
                    continue;
                if (returnBRO.IsBadAccessTokenError() && !Galvovel.ErrorHandler.IsBlocked)
                {
                    var signInRes = Galvovel.Player.ReSignIn();
                    if (signInRes.IsSuccess())
                    {
                        message.RefreshHeaders();
                        continue;
                    }

                    if (signInRes.Message.Contains("refreshToken"))
                    {
                        Galvovel.ErrorHandler.IsBlocked = true;
                        Galvovel.ErrorHandler.OnOtherDeviceLoginDetectedError?.Invoke();
                    }

                    if (Galvovel.ErrorHandler.IsRetryable(signInRes))
                        continue;
                }

                break;
            }

            Galvovel.ErrorHandler.DispatchError(returnBRO);

            Galvovel.GetLogManager()
                .SendLogRequest(message, DateTime.Now, returnBRO.StatusCode, returnBRO.Message);

            
            return returnBRO;
        }

        private async Task<T> RequestTask<T>(ApiRequest message, bool isDebugLog) where T : GalvovelReturnObject, new()
        {
            T returnBRO = new T();
            try
            {
                var httpRequestMessage = GetMessage(message);
                using (var response = await _client.SendAsync(httpRequestMessage).ConfigureAwait(false))
                {
                    int statusCode = (int)response.StatusCode;
                    var responseBody = string.Empty;

                    if (response.Content != null)
                    {
                        using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                        {
                            using (var sr = new StreamReader(stream))
                            {
                                responseBody = sr.ReadToEnd();
                                sr.Close();
                            }

                            stream.Close();
                        }
                    }

                    if (response.IsSuccessStatusCode)
                    {
                        returnBRO.StatusCode = statusCode;
                        returnBRO.Message = "Success";
                        returnBRO.ReturnValue = responseBody;
                    }
                    else
                    {
                        try
                        {
                            JsonData errorJsonData = JsonMapper.ToObject(responseBody);
                            returnBRO.StatusCode = statusCode;
                            returnBRO.ErrorCode = errorJsonData["errorCode"].ToString();
                            returnBRO.Message = errorJsonData["message"].ToString();
                        }
                        catch (Exception e)
                        {
                            returnBRO.Clear();
                            returnBRO.StatusCode = 400;
                            returnBRO.ErrorCode = response.StatusCode.ToString();
                            returnBRO.Message = !responseBody.Equals(string.Empty) ? responseBody : response.ReasonPhrase;
                            returnBRO.Message += "\n" + e.Message;
                        }
                    }
                }
            }
            catch (TaskCanceledException e)
            {
                returnBRO.Clear();
                returnBRO.StatusCode = 408;
                returnBRO.Message = "timeout error (1). " + e.Message;
                returnBRO.ErrorCode = "TaskCanceledException";
            }
            catch (HttpRequestException e)
            {
                returnBRO.Clear();
                returnBRO.StatusCode = 400;
                returnBRO.ErrorCode = "HttpRequestException";
                returnBRO.Message = e.Message;
            }
            catch (AggregateException e)
            {
                returnBRO.Clear();
                if (e.InnerException == null)
                {
                    returnBRO.StatusCode = 400;
                    returnBRO.ErrorCode = "UnknonwError";
                    returnBRO.Message = e.Message;
                }
                else if (e.InnerException is TaskCanceledException)
                {
                    returnBRO.StatusCode = 408;
                    returnBRO.ErrorCode = "TaskCanceledException";
                    returnBRO.Message = e.Message;
                }
                else if (e.InnerException is HttpRequestException)
                {
                    returnBRO.StatusCode = 400;
                    returnBRO.ErrorCode = "HttpRequestException";
                    returnBRO.Message = e.Message;
                }
                else
                {
                    returnBRO.StatusCode = 400;
                    returnBRO.ErrorCode = e.InnerException.GetType().ToString();
                    returnBRO.Message = e.Message;
                }
            }
            catch (Exception e)
            {
                returnBRO.Clear();
                returnBRO.StatusCode = 400;
                returnBRO.Message = e.Message;
                returnBRO.ErrorCode = "ClientException";
            }
            finally
            {
                if (isDebugLog)
                    Logger.DebugResponse(message.Label, returnBRO, message.RequestPath);
            }
            
            return returnBRO;
        }
        
        private async Task<HttpResponse> RequestTaskWithoutBro(ApiRequest message, bool isHeaderContains)
        {
            var responseMessage = new HttpResponse();
            try
            {
                var httpRequestMessage = GetMessage(message);

                using (var response = await _client.SendAsync(httpRequestMessage).ConfigureAwait(false))
                {
                    int statusCode = (int)response.StatusCode;
                    var responseBody = string.Empty;

                    if (response.Content != null)
                    {
                        using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                        {
                            using (var sr = new StreamReader(stream))
                            {
                                responseBody = sr.ReadToEnd();
                                sr.Close();
                            }

                            stream.Close();
                        }
                    }

                    if (isHeaderContains)
                    {
                        if (response.Headers != null)
                        {
                            responseMessage.Headers = new();
                            foreach (var kvp in response.Headers)
                            {
                                responseMessage.Headers.Add(kvp.Key, kvp.Value.FirstOrDefault());
                            }
                        }
                    }
                    
                    responseMessage.StatusCode = statusCode;
                    responseMessage.JsonValue = responseBody;
                }
            }
            catch (Exception e)
            {
                responseMessage.StatusCode = 400;
                responseMessage.Message = e.Message;
            }
            
            return responseMessage;
        }

        internal override void SendRequestWithoutBroAsync(ApiRequest message, bool isHeaderContains, Galvovel.NonGalvovelCallback act)
        {
            StaticInit();
            RequestTaskWithoutBro(message, isHeaderContains).ContinueWith(task =>
            {
                var result = task.Result;
                Galvovel.GetLogManager()
                    .SendLogRequest(message, DateTime.Now, result.StatusCode, result.Message);
                Galvovel.GetMainThreadDispatcher().Post(() => act(result));
            });
        }

        internal override HttpResponse SendRequestWithoutBro(ApiRequest message, bool isHeaderContains)
        {
            StaticInit();
            var result = RequestTaskWithoutBro(message, isHeaderContains).Result;
            Galvovel.GetLogManager()
                .SendLogRequest(message, DateTime.Now, result.StatusCode, result.Message);
            return result;
        }

        private HttpRequestMessage GetMessage(ApiRequest message)
        {
            HttpMethod m = null;
            switch (message.Method)
            {
                case HttpMethod2.GET:
                    m = HttpMethod.Get;
                    break;
                case HttpMethod2.POST:
                    m = HttpMethod.Post;
                    break;
                case HttpMethod2.PUT:
                    m = HttpMethod.Put;
                    break;
                case HttpMethod2.DELETE:
                    m = HttpMethod.Delete;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            var request = new HttpRequestMessage(m, message.RequestPath);

            foreach (var kvp in message.Headers)
            {
                if (kvp.Key == "Content-Type")
                {
                    request.Content = new StringContent(message.RawBody, Encoding.UTF8, kvp.Value);
                }
                else
                {
                    request.Headers.Add(kvp.Key, kvp.Value);
                }
            }

            return request;
        }

        internal override void SendTask(Action action, Action done)
        {
            if (Galvovel.settings.platform == PlatformType.WebGL)
            {
                action();
                done();
            }
            else
            {
                Task.Run(() =>
                {
                    action();
                    Galvovel.GetMainThreadDispatcher().Post(done);
                });
            }
        }

    }
}
#endif
