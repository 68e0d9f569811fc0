#pragma warning disable 1591

using System;
using System.Collections;
using GALVOVEL;
using GALVOVEL.LitJson;
using RequestHelpers;
using App.Sessions;

namespace RequestFactories {

	internal static class RequestBuilder {

		internal static Messages.ApiRequest CreateBaseRequest(SessionKey sessionKey) {
			Messages.ApiRequest returnValue = new Messages.ApiRequest(sessionKey, null);

			try {
				returnValue.AddHeader("client_app_id", Galvovel.AppConfig.AppCredentials.clientAppId);
				returnValue.AddHeader("sdk_version", Galvovel.AppConfig.sdkVersion);
				returnValue.AddHeader("client_signature_key", Galvovel.AppConfig.AppCredentials.appSignatureKey);
				returnValue.AddHeader("device_unique_id", Galvovel.AppConfig.deviceUniqueId);
				returnValue.SetSigning (SignatureKinds.RequestType.None, string.Empty);

			} catch (Exception e) {
				returnValue.Error = new GalvovelReturnObject () { ErrorCode = "BadRequestException", Message = e.Message, StatusCode = 400};	
		
			}
			return returnValue;
		}

		internal static Messages.ApiRequest CreateServerStatusRequest(SessionKey sessionKey, SortedList data) {
			Messages.ApiRequest returnValue = new Messages.ApiRequest(sessionKey, null);

			try {
				string clientDateTime = RequestHelper.UtcTimestamp();
				returnValue.AddHeader("client_app_id", Galvovel.AppConfig.AppCredentials.clientAppId);
				returnValue.AddHeader("sdk_version", Galvovel.AppConfig.sdkVersion);

				if(data == null)
				{
					data = new SortedList ();
				}

				returnValue.RawBody = JsonMapper.ToJson (data);
				returnValue.AddHeader ("Content-Type", "application/json");
				returnValue.AddHeader("client_date", clientDateTime);
				returnValue.AddHeader("device_unique_id", Galvovel.AppConfig.deviceUniqueId);
				returnValue.AddHeader("serverstatus", "t");
				returnValue.SetSigning (SignatureKinds.RequestType.Post, RequestHelper.BuildQueryString (data));
			

			} catch (Exception e) {
				returnValue.Error = new GalvovelReturnObject () { ErrorCode = "BadRequestException", Message = e.Message, StatusCode = 400};	
		
			}
			return returnValue;
		}

		internal static Messages.ApiRequest CreateJsonBodyRequest(SessionKey sessionKey, SortedList inputParams) {
			Messages.ApiRequest returnValue = new Messages.ApiRequest(sessionKey, null);

			try {
				string clientDateTime = RequestHelper.UtcTimestamp();
				returnValue.AddHeader("client_app_id", Galvovel.AppConfig.AppCredentials.clientAppId);
				returnValue.AddHeader("sdk_version", Galvovel.AppConfig.sdkVersion);
				returnValue.AddHeader("client_date", clientDateTime);
				returnValue.AddHeader("device_unique_id", Galvovel.AppConfig.deviceUniqueId);
				returnValue.AddHeader("serverstatus", "t");
				returnValue.RawBody = JsonMapper.ToJson (inputParams);
				returnValue.AddHeader ("Content-Type", "application/json");
				returnValue.SetSigning (SignatureKinds.RequestType.OauthClient, RequestHelper.BuildQueryString (inputParams));

			} catch (Exception e) {
				returnValue.Error = new GalvovelReturnObject () { ErrorCode = "BadRequestException", Message = e.Message, StatusCode = 400};	
		
			}
			return returnValue;
		}

		internal static Messages.ApiRequest CreateDeviceInfoRequest(SessionKey sessionKey, SortedList inputParams) {
			Messages.ApiRequest returnValue = new Messages.ApiRequest(sessionKey, null);

			try {
				string clientDateTime = RequestHelper.UtcTimestamp();
				returnValue.AddHeader("client_app_id", Galvovel.AppConfig.AppCredentials.clientAppId);
				returnValue.AddHeader("sdk_version", Galvovel.AppConfig.sdkVersion);
				returnValue.AddHeader("client_date", clientDateTime);
				returnValue.AddHeader("os_version", Galvovel.AppConfig.osVersion);
				returnValue.AddHeader("device", Galvovel.AppConfig.deviceModel);
				returnValue.AddHeader("device_unique_id", Galvovel.AppConfig.deviceUniqueId);
				returnValue.RawBody = JsonMapper.ToJson (inputParams);
				returnValue.AddHeader("Content-Type", "application/json");
				returnValue.SetSigning (SignatureKinds.RequestType.Updating, RequestHelper.BuildQueryString (inputParams));

			} catch (Exception e) {
				returnValue.Error = new GalvovelReturnObject () { ErrorCode = "BadRequestException", Message = e.Message, StatusCode = 400};	
		
			}
			return returnValue;
		}

		internal static Messages.ApiRequest CreateMethodRequest(SessionKey sessionKey, SortedList inputParams, object[] parameters = null) {
		
			Messages.ApiRequest returnValue = new Messages.ApiRequest(sessionKey, parameters);

			try {

				returnValue.AddHeader("client_app_id", Galvovel.AppConfig.AppCredentials.clientAppId);
				returnValue.AddHeader("client_date", RequestHelper.UtcTimestamp());
				returnValue.AddHeader("os_version", Galvovel.AppConfig.osVersion);
				returnValue.AddHeader("device", Galvovel.AppConfig.deviceModel);
				returnValue.AddHeader("device_unique_id", Galvovel.AppConfig.deviceUniqueId);

				if(inputParams == null)
				{
					inputParams = new SortedList ();
				}
				if (sessionKey.Context == Http.HttpMethod2.POST) {
					returnValue.RawBody = JsonMapper.ToJson (inputParams);
					returnValue.AddHeader ("Content-Type", "application/json");
				}



				returnValue.SetSigning (SignatureKinds.RequestType.Updating, RequestHelper.BuildQueryString (inputParams));
			

			} catch (Exception e) {
				returnValue.Error = new GalvovelReturnObject () { ErrorCode = "BadRequestException", Message = e.Message, StatusCode = 400};	
		
			}


			return returnValue;
		}

		internal static Messages.ApiRequest CreateFederationRequest(SessionKey sessionKey, SortedList inputParams) {
		
			Messages.ApiRequest returnValue = new Messages.ApiRequest(sessionKey, null);

			try {

				returnValue.AddHeader("client_app_id", Galvovel.AppConfig.AppCredentials.clientAppId);
				returnValue.AddHeader("client_date", RequestHelper.UtcTimestamp());
				returnValue.AddHeader("app_id", Galvovel.AppConfig.appId);
				returnValue.AddHeader("os", Galvovel.AppConfig.platform.ToString());
				returnValue.AddHeader("os_version", Galvovel.AppConfig.osVersion);
				returnValue.AddHeader("device", Galvovel.AppConfig.deviceModel);
				returnValue.AddHeader("device_unique_id", Galvovel.AppConfig.deviceUniqueId);

				if (Galvovel.AppConfig.platform.Equals(Platform.PlatformType.android)) {
					returnValue.AddHeader ("google_hash", Galvovel.AppConfig.googleHash);
				}

				returnValue.AddHeader("access_token", inputParams["federationToken"].ToString());
				returnValue.AddHeader("type", inputParams["federationType"].ToString());
				returnValue.RawBody = JsonMapper.ToJson (inputParams);
				returnValue.AddHeader ("Content-Type", "application/json");
				returnValue.SetSigning (SignatureKinds.RequestType.Updating, RequestHelper.BuildQueryString (inputParams));
			

			} catch (Exception e) {
				returnValue.Error = new GalvovelReturnObject () { ErrorCode = "BadRequestException", Message = e.Message, StatusCode = 400};	
		
			}
			return returnValue;
		}

		internal static Messages.ApiRequest CreateAccessTokenRequest(SessionKey sessionKey) {
		
			string clientDateTime = RequestHelper.UtcTimestamp();
			Messages.ApiRequest returnValue = new Messages.ApiRequest(sessionKey, null);

			try {


				returnValue.AddHeader("client_app_id", Galvovel.AppConfig.AppCredentials.clientAppId);
				returnValue.AddHeader("sdk_version", Galvovel.AppConfig.sdkVersion);
				returnValue.AddHeader("client_date", clientDateTime);
				returnValue.AddHeader("app_id", Galvovel.AppConfig.appId);
				returnValue.AddHeader("access_token", Auth.TokenStore.accessToken);
				returnValue.AddHeader("os", Galvovel.AppConfig.platform.ToString());
				returnValue.AddHeader("os_version", Galvovel.AppConfig.osVersion);
				returnValue.AddHeader("device", Galvovel.AppConfig.deviceModel);
				returnValue.AddHeader("device_unique_id", Galvovel.AppConfig.deviceUniqueId);
			
				if (Galvovel.AppConfig.platform.Equals(Platform.PlatformType.android)) {
					returnValue.AddHeader ("google_hash", Galvovel.AppConfig.googleHash);
				}
				returnValue.SetSigning (SignatureKinds.RequestType.Updating, RequestHelper.BuildQueryString (new SortedList()));
			

			} catch (Exception e) {
				returnValue.Error = new GalvovelReturnObject () { ErrorCode = "BadRequestException", Message = e.Message, StatusCode = 400};	
		
			}
			return returnValue;
		}



		internal static Messages.ApiRequest CreateFormattedRequest(SessionKey sessionKey, object[] parameters = null) {
		
			string clientDateTime = RequestHelper.UtcTimestamp();
			Messages.ApiRequest returnValue = new Messages.ApiRequest(sessionKey, parameters);

			try {
				for (int i = 0; i < parameters.Length; i++) {
					if (parameters [i] is string) {
						parameters [i] = RequestHelper.UrlEncode (parameters [i].ToString ());
					}
				}
				string ___url = string.Format (sessionKey.ResolveKey(), parameters);

				returnValue.AddHeader("client_app_id", Galvovel.AppConfig.AppCredentials.clientAppId);
				returnValue.AddHeader("sdk_version", Galvovel.AppConfig.sdkVersion);
				returnValue.AddHeader("access_token", Auth.TokenStore.accessToken);
				returnValue.AddHeader("client_date", clientDateTime);
				returnValue.AddHeader("os_version", Galvovel.AppConfig.osVersion);
				returnValue.AddHeader("device", Galvovel.AppConfig.deviceModel);
				returnValue.AddHeader("device_unique_id", Galvovel.AppConfig.deviceUniqueId);
				returnValue.SetSignatureV3 (___url, RequestHelper.SerializeParams<SortedList>(new SortedList()));
			

			} catch (Exception e) {
				returnValue.Error = new GalvovelReturnObject () { ErrorCode = "BadRequestException", Message = e.Message, StatusCode = 400};	
		
			}
			return returnValue;
		}


		internal static Messages.ApiRequest CreateAuthenticatedRequest(SessionKey sessionKey, object[] parameters = null) {
		
			string clientDateTime = RequestHelper.UtcTimestamp();
			Messages.ApiRequest returnValue = new Messages.ApiRequest(sessionKey, parameters);

			try {

				returnValue.AddHeader("client_app_id", Galvovel.AppConfig.AppCredentials.clientAppId);
				returnValue.AddHeader("sdk_version", Galvovel.AppConfig.sdkVersion);
				returnValue.AddHeader("access_token", Auth.TokenStore.accessToken);
				returnValue.AddHeader("client_date", clientDateTime);
				returnValue.AddHeader("os_version", Galvovel.AppConfig.osVersion);
				returnValue.AddHeader("device", Galvovel.AppConfig.deviceModel);
				returnValue.AddHeader("device_unique_id", Galvovel.AppConfig.deviceUniqueId);
				returnValue.SetSigning (SignatureKinds.RequestType.Get, RequestHelper.SerializeParams<SortedList>(new SortedList()));
			

			} catch (Exception e) {
				returnValue.Error = new GalvovelReturnObject () { ErrorCode = "BadRequestException", Message = e.Message, StatusCode = 400};	
		
			}
			return returnValue;
		}

		internal static Messages.ApiRequest CreateTypedRequest<T>(SessionKey sessionKey, T payload, object[] parameters = null)  {
		
			string clientDateTime = RequestHelper.UtcTimestamp();
			Messages.ApiRequest returnValue = new Messages.ApiRequest(sessionKey, parameters);

			try {
				
				returnValue.AddHeader("client_app_id", Galvovel.AppConfig.AppCredentials.clientAppId);
				returnValue.AddHeader("sdk_version", Galvovel.AppConfig.sdkVersion);
				returnValue.AddHeader("access_token", Auth.TokenStore.accessToken);
				returnValue.AddHeader("client_date", clientDateTime);
				returnValue.AddHeader("os_version", Galvovel.AppConfig.osVersion);
				returnValue.AddHeader("device", Galvovel.AppConfig.deviceModel);
				returnValue.AddHeader("device_unique_id", Galvovel.AppConfig.deviceUniqueId);
				if(sessionKey.Context != Http.HttpMethod2.GET)
				{
					returnValue.RawBody = JsonMapper.ToJson (payload);
					returnValue.AddHeader("Content-Type", "application/json");
				}
				returnValue.SetSigning (SignatureKinds.RequestType.Get, RequestHelper.SerializeParams<T>(payload));

			} catch (Exception e) {
				returnValue.Error = new GalvovelReturnObject () { ErrorCode = "BadRequestException", Message = e.Message, StatusCode = 400};	
		
			}
			return returnValue;
		}

		internal static Messages.ApiRequest CreateFunctionRequest<T>(SessionKey sessionKey, T payload) {
			string clientDateTime = RequestHelper.UtcTimestamp();
			Messages.ApiRequest returnValue = new Messages.ApiRequest(sessionKey, null);

			try {
				returnValue.AddHeader("client_app_id", Galvovel.AppConfig.AppCredentials.clientAppId);
				returnValue.AddHeader("sdk_version", Galvovel.AppConfig.sdkVersion);
				returnValue.AddHeader("access_token", Auth.TokenStore.accessToken);
				returnValue.AddHeader("client_date", clientDateTime);
				returnValue.AddHeader("os_version", Galvovel.AppConfig.osVersion);
				returnValue.AddHeader("device", Galvovel.AppConfig.deviceModel);
				returnValue.AddHeader("app_id", Galvovel.AppConfig.appId);
				returnValue.AddHeader("backendFunctionToken", Galvovel.AppConfig.AppCredentials.functionSignatureKey);
				returnValue.AddHeader("device_unique_id", Galvovel.AppConfig.deviceUniqueId);
				returnValue.RawBody = JsonMapper.ToJson (payload);
				returnValue.AddHeader("Content-Type", "application/json");
				returnValue.SetSigning (SignatureKinds.RequestType.Get, RequestHelper.SerializeParams<T>(payload));
			

			} catch (Exception e) {
				returnValue.Error = new GalvovelReturnObject () { ErrorCode = "BadRequestException", Message = e.Message, StatusCode = 400};	
		
			}
			return returnValue;
		}

		internal static Messages.ApiRequest CreateRequestWithParams(SessionKey sessionKey, int httpStatusCode, string errorCode, string message) {
			Messages.ApiRequest returnValue = new Messages.ApiRequest(sessionKey, null);
			returnValue.SetError(httpStatusCode, errorCode, message);

			return returnValue;
		}

	}
}
