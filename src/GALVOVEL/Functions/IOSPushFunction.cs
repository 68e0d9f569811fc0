using System;
using System.Collections;
using App.Sessions;

namespace GALVOVEL.Functions
{
    /// <summary>
    /// The iOS push environment the device token belongs to (sent as "os").
    /// </summary>
    public enum isDevelopment
    {
        development,
        production
    }

    public class IOSPushFunction : GALVOVEL.Utils.Singleton<IOSPushFunction>
    {
        private Messages.ApiRequest CreateRegisterRequest(string deviceToken, isDevelopment os)
        {
            SessionKey serverEndPoint = ApiRoutes.ApiEndpoints.RegisterPushNotification;

            try
            {
                if (string.IsNullOrEmpty(deviceToken))
                {
                    throw new Exception("deviceToken is null or empty");
                }

                Param param = new Param();
                param.Add("deviceToken", deviceToken);
                param.Add("os", os.ToString());
                param.Add("packageName", Galvovel.settings.packageName);

                return RequestFactories.RequestBuilder.CreateTypedRequest<SortedList>(serverEndPoint, param.GetValue(), null);
            }
            catch (Exception e)
            {
                return RequestFactories.RequestBuilder.CreateErrorRequest(serverEndPoint, 400, "BadRequestException", e.Message);
            }
        }

        /// <summary>
        /// Backend 서버에 Push를 수신할 deviceToken을 저장합니다.단말기의 OS 정보를 함께 전달합니다.
        /// </summary>
        /// <param name="deviceToken"></param>
        /// <param name="isDevelopment"></param>
        public void ActiveNotification(string deviceToken, isDevelopment isDevelopment, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(CreateRegisterRequest(deviceToken, isDevelopment), callback, true);
        }
        /// <summary>
        /// Backend 서버에 Push를 수신할 deviceToken을 저장합니다.단말기의 OS 정보를 함께 전달합니다.
        /// </summary>
        /// <param name="deviceToken"></param>
        /// <param name="isDevelopment"></param>
        public GalvovelReturnObject ActiveNotification(string deviceToken, isDevelopment isDevelopment)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(CreateRegisterRequest(deviceToken, isDevelopment), true);
        }

        /// <summary>
        /// DeviceToken을 삭제하여 Backend 서버에서 Push를 수신 거부합니다.
        /// </summary>
        public void DeleteNotification(Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.DeletePushNotification, null), callback, true);
        }
        /// <summary>
        /// DeviceToken을 삭제하여 Backend 서버에서 Push를 수신 거부합니다.
        /// </summary>
        public GalvovelReturnObject DeleteNotification()
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.DeletePushNotification, null), true);
        }

        private Messages.ApiRequest CreateNightPushRequest(bool agreement)
        {
            SessionKey serverEndPoint = ApiRoutes.ApiEndpoints.EnableNightPushNotification;

            try
            {
                Param param = new Param();
                param.Add("agreement", agreement);

                return RequestFactories.RequestBuilder.CreateTypedRequest<SortedList>(serverEndPoint, param.GetValue(), null);
            }
            catch (Exception e)
            {
                return RequestFactories.RequestBuilder.CreateErrorRequest(serverEndPoint, 400, "BadRequestException", e.Message);
            }
        }

        /// <summary>
        /// 야간 푸시 수신 설정 value 변경.isActive에 true를 전달하면 야간 푸시 수신 true, false를 전달하면 야간 푸시 수신 false로 설정됩니다.
        /// </summary>
        /// <param name="isActive"></param>
        public void EnableNightPushNotification(bool isActive, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(CreateNightPushRequest(isActive), callback, true);
        }
        /// <summary>
        /// 야간 푸시 수신 설정 value 변경.isActive에 true를 전달하면 야간 푸시 수신 true, false를 전달하면 야간 푸시 수신 false로 설정됩니다.
        /// </summary>
        /// <param name="isActive"></param>
        public GalvovelReturnObject EnableNightPushNotification(bool isActive)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(CreateNightPushRequest(isActive), true);
        }
    }
}
