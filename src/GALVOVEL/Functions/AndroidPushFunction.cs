/*
 * Wraps three push-notification server calls: registering a device token, removing the
 * registration, and setting the night-time push agreement. Each has a blocking form and a callback
 * form. Both forms share a private builder that turns the arguments into an API request, and the
 * public methods only hand that request to the network manager, so request-building rules live in
 * one place. When building the parameters throws, the builder returns an error request with status
 * 400 instead, so the failure reaches the caller through the normal result object.
 */
using PlatformConfig;
using GALVOVEL.Utils;
using System; 
using System.Collections; 
using System.Collections.Generic; 

namespace GALVOVEL.Functions
{
   public class AndroidPushFunction : Singleton<AndroidPushFunction>
   {
      /// <summary>
      /// Sends the token with the configured platform enum as text and the package name; for
      /// example, on Android the os field carries the member name "android".
      /// </summary>
      private Messages.ApiRequest ActiveNotificationRequest(string deviceToken)
      {
	      var methodType = ApiRoutes.ApiEndpoints.RegisterPushNotification;
	      try
	      {
		      var param = new Param();
		      param.Add("deviceToken", deviceToken);
		      param.Add("os", Galvovel.settings.platform.ToString());
		      param.Add("packageName", Galvovel.settings.packageName);
		      return RequestFactories.RequestBuilder.CreateTypedRequest<SortedList>(methodType, param.GetValue(), null);
	      }
	      catch (Exception e)
	      {
		      return RequestFactories.RequestBuilder.CreateErrorRequest(methodType, 400, "BadRequestException", e.Message);
	      }
      }

      
      /// <summary>
      /// Registers the device token so that push messages can be received.
      /// </summary>
      public void ActiveNotification(string deviceToken, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
      {
	      Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(ActiveNotificationRequest(deviceToken), callback, true);
      }

      /// <summary>
      /// Registers the device token so that push messages can be received.
      /// </summary>
      public GalvovelReturnObject ActiveNotification(string deviceToken)
      {
	      return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(ActiveNotificationRequest(deviceToken), true);
      }

      /// <summary>
      /// No parameters are added; the endpoint is sent as an authenticated request with a null
      /// payload, so no try/catch is needed.
      /// </summary>
      private Messages.ApiRequest DeleteNotificationRequest()
      {
	      return RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.DeletePushNotification, null);
      }

      /// <summary>
      /// Remove information about push notifications.
      /// </summary>
      public void DeleteNotification(Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
      {
	      Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(DeleteNotificationRequest(), callback, true);
      }
      
      /// <summary>
      /// Remove information about push notifications.
      /// </summary>
      public GalvovelReturnObject DeleteNotification()
      {
	      return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(DeleteNotificationRequest(), true);
      }

      /// <summary>
      /// Same shape as ActiveNotificationRequest: a one-entry parameter map, with any exception
      /// turned into a 400 error request.
      /// </summary>
      private Messages.ApiRequest EnableNightPushNotificationRequest(bool isActive)
      {
	      var methodType = ApiRoutes.ApiEndpoints.EnableNightPushNotification;
	      try
	      {
		      var param = new Param();
		      // The flag goes out as a boolean under the key "agreement".
		      param.Add("agreement", isActive);
		      return RequestFactories.RequestBuilder.CreateTypedRequest<SortedList>(methodType, param.GetValue(), null);
	      }
	      catch (Exception e)
	      {
		      return RequestFactories.RequestBuilder.CreateErrorRequest(methodType, 400, "BadRequestException", e.Message);
	      }
      }

      /// <summary>
      /// Set up whether the user can receive push messages at night.
      /// </summary>
      public void EnableNightPushNotification(bool isActive, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
      {
	      Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(EnableNightPushNotificationRequest(isActive), callback, true);
      }
      
      /// <summary>
      /// Set up whether the user can receive push messages at night.
      /// </summary>
      public GalvovelReturnObject EnableNightPushNotification(bool isActive)
      {
	      return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(EnableNightPushNotificationRequest(isActive), true);
      }
   }
}
