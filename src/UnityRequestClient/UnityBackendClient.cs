/*
 * Sends ApiRequest messages through UnityWebRequest and turns the replies into result objects. The
 * typed paths, SendRequest and the coroutine behind SendRequestAsync, share one loop: build a
 * fresh request with CreateWebRequest, send it, map the reply with HandleUnityWebRequest, then
 * retry, re-sign in or stop as ErrorHandler decides, and finally dispatch, log and return or call
 * back. The WithoutBro paths send once and map the reply into an HttpResponse with no retry or
 * re-sign-in. Both typed paths read and write the shared ErrorHandler flags for rate limiting and
 * blocking. SendTask runs a piece of work and then a follow-up, off the calling thread except on
 * WebGL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using GALVOVEL;
using static GALVOVEL.Galvovel;
using GALVOVEL.LitJson;
using Messages;
using RequestBase;
using ResponseModels;
using UnityEngine;
using UnityEngine.Networking;

namespace UnityRequestClient
{
    internal class UnityBackendClient : RequestDispatcherBase
    {
        /// <summary>
        /// Maps a finished request into a T. A Success with status under 300 keeps the raw body as
        /// ReturnValue. Any other reply body is parsed as JSON whose statusCode, errorCode and
        /// message fields overwrite the result. Transport failures get a fixed ErrorCode plus
        /// Unity's error text. Parse failures end in the catch block instead of escaping to the
        /// caller.
        /// </summary>
        private T HandleUnityWebRequest<T>(UnityWebRequest unityWebRequest)
            where T : GalvovelReturnObject, new()
        {
            // While the rate-limit flag is set, the reply is not read at all and the caller gets a
            // locally built 403.
            if (ErrorHandler.IsRateLimited)
            {
                // Once RateLimitUntil has passed, the flag is cleared and the method reruns, which
                // now skips this block and reads the real reply.
                if (ErrorHandler.RateLimitUntil < DateTime.UtcNow)
                {
                    ErrorHandler.IsRateLimited = false;
                    return HandleUnityWebRequest<T>(unityWebRequest);
                }

                T forbidden = new T();

                forbidden.StatusCode = 403;
                forbidden.ErrorCode = "Forbidden";
                forbidden.Message = "403 Forbidden by Local";

                return forbidden; 
            }


            T bro = new T();
            try
            {
                // When no reply arrived this code can be non-positive; only the catch block below
                // replaces such a value.
                int statusCode = (int)unityWebRequest.responseCode;
                string responseBody = string.Empty;
                bro.StatusCode = statusCode;

                if (unityWebRequest.downloadHandler != null)
                {
                    responseBody = unityWebRequest.downloadHandler.text;
                }

                switch (unityWebRequest.result)
                {
                    case UnityWebRequest.Result.Success:
                        {
                            // A Success result with status 300 or above is read as a JSON error
                            // body, the same way as a protocol error.
                            if (statusCode < 300)
                            {
                                bro.Message = "Success";
                                bro.ReturnValue = responseBody;
                            }
                            else
                            {
                                JsonData unityOriginVal = JsonMapper.ToObject(responseBody);

                                // If statusCode is missing or not numeric, parsing throws and the
                                // catch block takes over, keeping the HTTP status already stored.
                                bro.StatusCode = int.Parse(unityOriginVal["statusCode"]?.ToString() ?? string.Empty);
                                bro.ErrorCode = unityOriginVal["errorCode"]?.ToString();
                                bro.Message = unityOriginVal["message"]?.ToString();
                            }
                        }
                        break;
                    case UnityWebRequest.Result.ProtocolError:
                        {
                            JsonData unityOriginVal = JsonMapper.ToObject(responseBody);

                            bro.StatusCode = int.Parse(unityOriginVal["statusCode"]?.ToString() ?? string.Empty);
                            bro.ErrorCode = unityOriginVal["errorCode"]?.ToString();
                            bro.Message = unityOriginVal["message"]?.ToString();

                            // This early return means the Unity error text below is never appended
                            // for protocol errors; the server's message stays as sent.
                            return bro;
                        }
                    case UnityWebRequest.Result.DataProcessingError:
                        bro.ErrorCode = "DataProcessingError";
                        break;
                    case UnityWebRequest.Result.ConnectionError:
                        bro.ErrorCode = "ConnectionError";
                        break;
                    default:
                        bro.ErrorCode = "UnknonwError";
                        break;
                }

                // For transport failures Message becomes Unity's error, followed by the body on a
                // new line when one came back; a connection error with an empty body gives just
                // the error text.
                if (unityWebRequest.error != null)
                {
                    if (string.IsNullOrEmpty(responseBody))
                    {
                        bro.Message = unityWebRequest.error;
                    }
                    else
                    {
                        bro.Message = unityWebRequest.error + "\n" + responseBody;
                    }
                }

            }
            catch (Exception e)
            {
                // A failure before any HTTP code was stored leaves a non-positive StatusCode,
                // which becomes 400.
                if (bro.StatusCode <= 0)
                {
                    bro.StatusCode = 400;
                }

                // Existing codes are kept and tagged, so ConnectionError becomes
                // ConnectionError(ClientException); Message follows the same pattern below.
                if (string.IsNullOrEmpty(bro.ErrorCode))
                {
                    bro.ErrorCode = "ClientException";
                }
                else
                {
                    bro.ErrorCode = bro.ErrorCode + "(ClientException)";
                }

                if (string.IsNullOrEmpty(bro.Message))
                {
                    bro.Message = e.Message;
                }
                else
                {
                    bro.Message = bro.Message + "(ClientException : " + e.Message + ")";
                }
            }

            return bro;
        }

        /// <summary>
        /// Blocks until the server replies, retrying as ErrorHandler allows, and returns the final
        /// result. A message that already carries an Error is answered locally with no network
        /// call, but is still logged.
        /// </summary>
        internal override T SendRequest<T>(ApiRequest message, bool isDebugLog = true)
        {
            if (message.Error != null)
            {
                Diagnostics2.Logger.DebugResponse(message.Label, message.Error, message.RequestPath);

                T bro = new T();

                bro.StatusCode = message.Error.StatusCode;
                bro.ErrorCode = message.Error.ErrorCode;
                bro.Message = message.Error.Message;

                Galvovel.GetLogManager().SendLogRequest(message,DateTime.Now, bro.StatusCode, bro.Message);

                return bro;
            }

            T result = default(T);

            // Each pass builds a new UnityWebRequest because one instance can be sent only once.
            // When RetryLimit passes run out, the loop ends with the last result, even if that
            // result was still retryable.
            for (int i = 0; i < ErrorHandler.RetryLimit; i++)
            {
                UnityWebRequest unityWebRequest = CreateWebRequest(message);

                unityWebRequest.SendWebRequest();
                // Spins on the calling thread until the request completes; this path has no yield
                // point.
                while (!unityWebRequest.isDone) { }
                result = HandleUnityWebRequest<T>(unityWebRequest);

                if (ErrorHandler.IsRetryable(result))
                {
                    continue;
                }

                // On a bad access token, one re-sign-in is tried per pass. Success refreshes the
                // message's headers and resends on the next pass, which still counts against
                // RetryLimit.
                if (result.IsBadAccessTokenError())
                {
                    if (!ErrorHandler.IsBlocked)
                    {
                        GalvovelReturnObject refreshBro = Galvovel.Player.ReSignIn();

                        if (refreshBro.IsSuccess())
                        {
                            message.RefreshHeaders();
                            continue;
                        }
                        else if (refreshBro.Message.Contains("refreshToken"))
                        {
                            // A failed re-sign-in whose message mentions refreshToken sets
                            // IsBlocked, so later bad-token replies break at once, and fires the
                            // other-device-login event.
                            ErrorHandler.IsBlocked = true;
                            ErrorHandler.OnOtherDeviceLoginDetectedError?.Invoke();
                        }

                        // A retryable re-sign-in failure loops again; any other failure falls
                        // through to the break and returns the original bad-token result.
                        if (ErrorHandler.IsRetryable(refreshBro))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                break;
            }

            // Dispatch, the optional debug log and the log request run once, for the final result
            // only, not for each retry.
            ErrorHandler.DispatchError(result);

            if (isDebugLog)
            {
                Diagnostics2.Logger.DebugResponse(message.Label, result, message.RequestPath);
            }

            Galvovel.GetLogManager().SendLogRequest(message, DateTime.Now, result.StatusCode, result.Message);

            return result;
        }

        /// <summary>
        /// Callback form of SendRequest. A preset Error invokes the callback synchronously before
        /// this returns; otherwise the work runs as a coroutine on this MonoBehaviour, and the
        /// callback fires on a later frame.
        /// </summary>
        internal override void SendRequestAsync<T>(ApiRequest message, Galvovel.GalvovelCallback<T> callback, bool isDebugLog = true)
        {
            if (message.Error != null)
            {
                Diagnostics2.Logger.DebugResponse(message.Label, message.Error, message.RequestPath);

                T bro = new T();

                bro.StatusCode = message.Error.StatusCode;
                bro.ErrorCode = message.Error.ErrorCode;
                bro.Message = message.Error.Message;

                Galvovel.GetLogManager().SendLogRequest(message, DateTime.Now, bro.StatusCode, bro.Message);

                callback(bro);
            }
            else
            {
                StartCoroutine(CallSendRequestAsync<T>(message, callback, isDebugLog));
            }
        }

        /// <summary>
        /// Follows the same retry and re-sign-in rules as SendRequest, but each send yields until
        /// the request completes instead of spinning.
        /// </summary>
        private IEnumerator CallSendRequestAsync<T>(ApiRequest message, Galvovel.GalvovelCallback<T> callback, bool isDebugLog)
            where T : GalvovelReturnObject, new()
        {
            T result = default(T);

            for (int i = 0; i < ErrorHandler.RetryLimit; i++)
            {
                UnityWebRequest unityWebRequest = CreateWebRequest(message);

                yield return unityWebRequest.SendWebRequest();

                result = HandleUnityWebRequest<T>(unityWebRequest);

                if (ErrorHandler.IsRetryable(result))
                {
                    continue;
                }

                if (result.IsBadAccessTokenError())
                {
                    if (!ErrorHandler.IsBlocked)
                    {
                        GalvovelReturnObject refreshBro = null;
                        // ReSignIn reports through a callback. refreshBro stays null until that
                        // callback fires, and WaitUntil rechecks it every frame.
                        Galvovel.Player.ReSignIn((reLoginCallback) => refreshBro = reLoginCallback);

                        yield return new UnityEngine.WaitUntil(() => refreshBro != null);

                        if (refreshBro.IsSuccess())
                        {
                            message.RefreshHeaders();
                            continue;
                        }
                        else if (refreshBro.Message.Contains("refreshToken"))
                        {
                            ErrorHandler.IsBlocked = true;
                            ErrorHandler.OnOtherDeviceLoginDetectedError?.Invoke();
                        }

                        if (ErrorHandler.IsRetryable(refreshBro))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                break;
            }

            ErrorHandler.DispatchError(result);

            if (isDebugLog)
            {
                Diagnostics2.Logger.DebugResponse(message.Label, result, message.RequestPath);
            }

            Galvovel.GetLogManager().SendLogRequest(message, DateTime.Now, result.StatusCode, result.Message);

            // The callback runs once per call, after dispatch and logging.
            callback.Invoke(result);
        }

        /// <summary>
        /// Sends once and blocks until done, with no rate-limit check, retry, re-sign-in or error
        /// dispatch. The reply goes to both the Unity console and the log manager.
        /// </summary>
        internal override HttpResponse SendRequestWithoutBro(ApiRequest message, bool isHeaderContains)
        {
            UnityWebRequest unityWebRequest = CreateWebRequest(message);

            unityWebRequest.SendWebRequest();
            while (!unityWebRequest.isDone) { }

            HttpResponse result = HandleUnityWebRequestWithoutBro(unityWebRequest, isHeaderContains);

            Debug.Log(result);

            Galvovel.GetLogManager().SendLogRequest(message, DateTime.Now, result.StatusCode, result.Message);

            return result;
        }

        /// <summary>
        /// Callback form of SendRequestWithoutBro; the callback runs from a coroutine after the
        /// request completes.
        /// </summary>
        internal override void SendRequestWithoutBroAsync(ApiRequest message, bool isHeaderContains, Galvovel.NonGalvovelCallback callback)
        {
            StartCoroutine(CallSendRequestWithoutBroAsync(message, isHeaderContains, callback));
        }

        private IEnumerator CallSendRequestWithoutBroAsync(ApiRequest message, bool isHeaderContains, Galvovel.NonGalvovelCallback callback)
        {
            UnityWebRequest unityWebRequest = CreateWebRequest(message);

            yield return unityWebRequest.SendWebRequest();

            HttpResponse result = HandleUnityWebRequestWithoutBro(unityWebRequest, isHeaderContains);

            Debug.Log(result);

            Galvovel.GetLogManager().SendLogRequest(message, DateTime.Now, result.StatusCode, result.Message);

            callback(result);

        }
        /// <summary>
        /// Fills an HttpResponse from the finished request. Headers are copied only when
        /// isHeaderContains is true. JsonValue is set only for a non-empty body, and Message
        /// carries Unity's error only when the result is not Success.
        /// </summary>
        private HttpResponse HandleUnityWebRequestWithoutBro(UnityWebRequest unityWebRequest, bool isHeaderContains)
        {
            HttpResponse response = new HttpResponse();
            try
            {
                int statusCode = (int)unityWebRequest.responseCode;
                string responseBody = string.Empty;
                response.StatusCode = statusCode;

                if (unityWebRequest.downloadHandler != null)
                {
                    responseBody = unityWebRequest.downloadHandler.text;

                    Debug.Log(responseBody);
                }

                if (isHeaderContains)
                {
                    response.Headers = new Dictionary<string, string>();
                    foreach (var key in unityWebRequest.GetResponseHeaders().Keys)
                    {
                        response.Headers.Add(key, unityWebRequest.GetResponseHeader(key));
                    }
                }

                if (!string.IsNullOrEmpty(responseBody))
                {
                    response.JsonValue = responseBody;
                }

                if (unityWebRequest.result != UnityWebRequest.Result.Success)
                {
                    response.Message = unityWebRequest.error;
                }
            }
            catch (Exception e)
            {
                // A failure before a status was stored gives 400, and the exception text replaces
                // any Message.
                if (response.StatusCode <= 0)
                {
                    response.StatusCode = 400;
                }

                response.Message = e.Message;
            }

            return response;
        }
        /// <summary>
        /// Builds an unsent request from the message's URL, method and headers. The buffered
        /// download handler lets downloadHandler.text be read afterwards. BodyBytes takes
        /// precedence over RawBody, which is UTF-8 encoded, and an upload handler is attached for
        /// every method, GET included.
        /// </summary>
        internal static UnityWebRequest CreateWebRequest(ApiRequest message)
        {
            UnityWebRequest webRequest = new UnityWebRequest(message.RequestPath, message.Method.ToString());

            webRequest.downloadHandler = new DownloadHandlerBuffer();
            if (message.BodyBytes != null)
            {
                webRequest.uploadHandler = new UploadHandlerRaw(message.BodyBytes);
            }
            else
            {
                webRequest.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(message.RawBody));
            }

            foreach (KeyValuePair<string, string> keyValuePair in message.Headers)
            {
                webRequest.SetRequestHeader(keyValuePair.Key, keyValuePair.Value);
            }

            return webRequest;
        }

        /// <summary>
        /// Runs asyncAction and then afterAction. On WebGL both run in turn on the calling thread
        /// before this returns. Elsewhere asyncAction runs on the thread pool, and afterAction runs
        /// later from a coroutine on the main thread.
        /// </summary>
        internal override void SendTask(Action asyncAction, Action afterAction)
        {
            if (Galvovel.settings.platform == Platform.PlatformType.WebGL)
            {
                asyncAction();
                afterAction();
            }
            else
            {
                StartCoroutine(CallTask(asyncAction, afterAction));
            }
        }

        private IEnumerator CallTask(Action asyncAction, Action afterAction)
        {
            // The coroutine polls IsCompleted each frame. A faulted task also counts as completed,
            // so afterAction runs even if asyncAction threw.
            var task = Task.Run(asyncAction);
            yield return new WaitUntil(() => task.IsCompleted);
            // Waits one more frame after the task finishes before running afterAction.
            yield return null;

            afterAction();
        }
    }
}
