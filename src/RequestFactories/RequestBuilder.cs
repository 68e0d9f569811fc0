/*
 * Builds outgoing API requests for a session key. Each factory method creates a
 * Messages.ApiRequest, sets headers read at call time from Galvovel.settings and Auth.TokenStore,
 * may serialize a JSON body, and finally picks a signing mode with the string to sign. The methods
 * differ mainly in which headers they add, whether a body is sent, and which signing kind and
 * payload they use. All of them except CreateErrorRequest catch any exception thrown while setting
 * headers, body or signing, and store a 400 BadRequestException on the request instead of
 * rethrowing, so callers must check Error on the returned object.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using GALVOVEL;
using GALVOVEL.LitJson;
using RequestHelpers;
using App.Sessions;

namespace RequestFactories {

	internal static class RequestBuilder {

		/// <summary>
		/// Builds the smallest header set: no client_date and no body, but it carries the
		/// configured client_signature_key, and signing uses kind None with an empty string.
		/// </summary>
		internal static Messages.ApiRequest CreateBaseRequest(SessionKey sessionKey) {
			Messages.ApiRequest returnValue = new Messages.ApiRequest(sessionKey, null);

			try {
				returnValue.SetHeader("client_app_id", Galvovel.settings.Config.clientAppId);
				returnValue.SetHeader("sdk_version", Galvovel.settings.sdkVersion);
				returnValue.SetHeader("client_signature_key", Galvovel.settings.Config.appSignatureKey);
				returnValue.SetHeader("device_unique_id", Galvovel.settings.deviceId);
				returnValue.SetSigning (SignatureKinds.RequestType.None, string.Empty);

			} catch (Exception e) {
				// The partly built request is still returned, keeping any headers set before the
				// failure, with the exception message as the error text.
				returnValue.Error = new GalvovelReturnObject () { ErrorCode = "BadRequestException", Message = e.Message, StatusCode = 400};	
		
			}
			return returnValue;
		}

		/// <summary>
		/// Builds a server status probe whose JSON body and signature both come from the same data
		/// map, with signing kind With.
		/// </summary>
		internal static Messages.ApiRequest CreateServerStatusRequest(SessionKey sessionKey, SortedList data) {
			Messages.ApiRequest returnValue = new Messages.ApiRequest(sessionKey, null);

			try {
				// The timestamp is read once into a local, so the client_date header holds a
				// single value taken before any header is set.
				string clientDateTime = RequestHelper.UtcTimestamp();
				returnValue.SetHeader("client_app_id", Galvovel.settings.Config.clientAppId);
				returnValue.SetHeader("sdk_version", Galvovel.settings.sdkVersion);

				// A null map is replaced by an empty SortedList, so the body becomes an empty JSON
				// object and the signing string is built from no entries instead of failing.
				if(data == null)
				{
					data = new SortedList ();
				}

				returnValue.RawBody = JsonMapper.ToJson (data);
				returnValue.SetHeader("Content-Type", "application/json");
				returnValue.SetHeader("client_date", clientDateTime);
				returnValue.SetHeader("device_unique_id", Galvovel.settings.deviceId);
				returnValue.SetHeader("serverstatus", "t");
				// The signing string is built from the same map that was serialized as the body,
				// so the signature covers the values that are actually sent.
				returnValue.SetSigning (SignatureKinds.RequestType.With, RequestHelper.BuildQueryString (data));
			

			} catch (Exception e) {
				returnValue.Error = new GalvovelReturnObject () { ErrorCode = "BadRequestException", Message = e.Message, StatusCode = 400};	
		
			}
			return returnValue;
		}

		/// <summary>
		/// Like the server status request, but it has no null guard on inputParams and signs with
		/// kind Function instead of With.
		/// </summary>
		internal static Messages.ApiRequest CreateJsonBodyRequest(SessionKey sessionKey, SortedList inputParams) {
			Messages.ApiRequest returnValue = new Messages.ApiRequest(sessionKey, null);

			try {
				string clientDateTime = RequestHelper.UtcTimestamp();
				returnValue.SetHeader("client_app_id", Galvovel.settings.Config.clientAppId);
				returnValue.SetHeader("sdk_version", Galvovel.settings.sdkVersion);
				returnValue.SetHeader("client_date", clientDateTime);
				returnValue.SetHeader("device_unique_id", Galvovel.settings.deviceId);
				returnValue.SetHeader("serverstatus", "t");
				returnValue.RawBody = JsonMapper.ToJson (inputParams);
				returnValue.SetHeader("Content-Type", "application/json");
				returnValue.SetSigning (SignatureKinds.RequestType.Function, RequestHelper.BuildQueryString (inputParams));

			} catch (Exception e) {
				returnValue.Error = new GalvovelReturnObject () { ErrorCode = "BadRequestException", Message = e.Message, StatusCode = 400};	
		
			}
			return returnValue;
		}

		/// <summary>
		/// Adds os_version and device headers to the JSON body request, omits serverstatus, and
		/// signs with kind WithOut.
		/// </summary>
		internal static Messages.ApiRequest CreateDeviceInfoRequest(SessionKey sessionKey, SortedList inputParams) {
			Messages.ApiRequest returnValue = new Messages.ApiRequest(sessionKey, null);

			try {
				string clientDateTime = RequestHelper.UtcTimestamp();
				returnValue.SetHeader("client_app_id", Galvovel.settings.Config.clientAppId);
				returnValue.SetHeader("sdk_version", Galvovel.settings.sdkVersion);
				returnValue.SetHeader("client_date", clientDateTime);
				returnValue.SetHeader("os_version", Galvovel.settings.osVersion);
				returnValue.SetHeader("device", Galvovel.settings.deviceModel);
				returnValue.SetHeader("device_unique_id", Galvovel.settings.deviceId);
				returnValue.RawBody = JsonMapper.ToJson (inputParams);
				returnValue.SetHeader("Content-Type", "application/json");
				returnValue.SetSigning (SignatureKinds.RequestType.WithOut, RequestHelper.BuildQueryString (inputParams));

			} catch (Exception e) {
				returnValue.Error = new GalvovelReturnObject () { ErrorCode = "BadRequestException", Message = e.Message, StatusCode = 400};	
		
			}
			return returnValue;
		}

		/// <summary>
		/// Passes parameters to the request constructor and sends no sdk_version header;
		/// inputParams are always used for signing but go into the body only for POST.
		/// </summary>
		internal static Messages.ApiRequest CreateMethodRequest(SessionKey sessionKey, SortedList inputParams, object[] parameters = null) {
		
			Messages.ApiRequest returnValue = new Messages.ApiRequest(sessionKey, parameters);

			try {

				returnValue.SetHeader("client_app_id", Galvovel.settings.Config.clientAppId);
				returnValue.SetHeader("client_date", RequestHelper.UtcTimestamp());
				returnValue.SetHeader("os_version", Galvovel.settings.osVersion);
				returnValue.SetHeader("device", Galvovel.settings.deviceModel);
				returnValue.SetHeader("device_unique_id", Galvovel.settings.deviceId);

				if(inputParams == null)
				{
					inputParams = new SortedList ();
				}
				// For every method other than POST there is no body and no Content-Type, but the
				// same parameters are still signed on the next step.
				if (sessionKey.Method == ApiRoutes.HttpMethod2.POST) {
					returnValue.RawBody = JsonMapper.ToJson (inputParams);
					returnValue.SetHeader("Content-Type", "application/json");
				}



				returnValue.SetSigning (SignatureKinds.RequestType.WithOut, RequestHelper.BuildQueryString (inputParams));
			

			} catch (Exception e) {
				returnValue.Error = new GalvovelReturnObject () { ErrorCode = "BadRequestException", Message = e.Message, StatusCode = 400};	
		
			}


			return returnValue;
		}

		/// <summary>
		/// Builds a federated sign-in request; inputParams must hold federationToken and
		/// federationType, which become the access_token and type headers and also stay in the JSON
		/// body.
		/// </summary>
		internal static Messages.ApiRequest CreateFederationRequest(SessionKey sessionKey, SortedList inputParams) {
		
			Messages.ApiRequest returnValue = new Messages.ApiRequest(sessionKey, null);

			try {

				returnValue.SetHeader("client_app_id", Galvovel.settings.Config.clientAppId);
				returnValue.SetHeader("client_date", RequestHelper.UtcTimestamp());
				returnValue.SetHeader("app_id", Galvovel.settings.packageName);
				returnValue.SetHeader("os", Galvovel.settings.platform.ToString());
				returnValue.SetHeader("os_version", Galvovel.settings.osVersion);
				returnValue.SetHeader("device", Galvovel.settings.deviceModel);
				returnValue.SetHeader("device_unique_id", Galvovel.settings.deviceId);

				// The google_hash header is sent only when the platform is android; no other
				// platform gets it.
				if (Galvovel.settings.platform.Equals(Platform.PlatformType.android)) {
					returnValue.SetHeader("google_hash", Galvovel.settings.androidHashString);
				}

				// The non-generic SortedList indexer returns null for a missing key, so a missing
				// federationToken makes ToString throw, and the catch below turns that into the
				// 400 error. A null inputParams ends the same way.
				returnValue.SetHeader("access_token", inputParams["federationToken"].ToString());
				returnValue.SetHeader("type", inputParams["federationType"].ToString());
				returnValue.RawBody = JsonMapper.ToJson (inputParams);
				returnValue.SetHeader("Content-Type", "application/json");
				returnValue.SetSigning (SignatureKinds.RequestType.WithOut, RequestHelper.BuildQueryString (inputParams));
			

			} catch (Exception e) {
				returnValue.Error = new GalvovelReturnObject () { ErrorCode = "BadRequestException", Message = e.Message, StatusCode = 400};	
		
			}
			return returnValue;
		}

		/// <summary>
		/// Sends the stored access token with device and app headers and no body; the timestamp is
		/// taken before the request object is created.
		/// </summary>
		internal static Messages.ApiRequest CreateAccessTokenRequest(SessionKey sessionKey) {
		
			string clientDateTime = RequestHelper.UtcTimestamp();
			Messages.ApiRequest returnValue = new Messages.ApiRequest(sessionKey, null);

			try {


				returnValue.SetHeader("client_app_id", Galvovel.settings.Config.clientAppId);
				returnValue.SetHeader("sdk_version", Galvovel.settings.sdkVersion);
				returnValue.SetHeader("client_date", clientDateTime);
				returnValue.SetHeader("app_id", Galvovel.settings.packageName);
				returnValue.SetHeader("access_token", Auth.TokenStore.accessToken);
				returnValue.SetHeader("os", Galvovel.settings.platform.ToString());
				returnValue.SetHeader("os_version", Galvovel.settings.osVersion);
				returnValue.SetHeader("device", Galvovel.settings.deviceModel);
				returnValue.SetHeader("device_unique_id", Galvovel.settings.deviceId);
			
				if (Galvovel.settings.platform.Equals(Platform.PlatformType.android)) {
					returnValue.SetHeader("google_hash", Galvovel.settings.androidHashString);
				}
				// With no body, the signing string is built from an empty SortedList.
				returnValue.SetSigning (SignatureKinds.RequestType.WithOut, RequestHelper.BuildQueryString (new SortedList()));
			

			} catch (Exception e) {
				returnValue.Error = new GalvovelReturnObject () { ErrorCode = "BadRequestException", Message = e.Message, StatusCode = 400};	
		
			}
			return returnValue;
		}



		/// <summary>
		/// Expands the session URL template with the given parameters and signs that URL. Because
		/// the loop reads parameters.Length, a null parameters array throws inside the try and the
		/// request comes back carrying the 400 error.
		/// </summary>
		internal static Messages.ApiRequest CreateFormattedRequest(SessionKey sessionKey, object[] parameters = null) {
		
			string clientDateTime = RequestHelper.UtcTimestamp();
			Messages.ApiRequest returnValue = new Messages.ApiRequest(sessionKey, parameters);

			try {
				// String parameters are URL-encoded in place, which changes the caller's array;
				// parameters of other types are formatted unchanged.
				for (int i = 0; i < parameters.Length; i++) {
					if (parameters [i] is string) {
						parameters [i] = RequestHelper.UrlEncode (parameters [i].ToString ());
					}
				}
				// The encoded values fill the placeholders of the resolved URL, so a template
				// "items/{0}" with a single parameter "42" gives "items/42". If there are too few
				// parameters for the placeholders, string.Format throws and the request gets the
				// 400 error.
				string url = string.Format (sessionKey.ResolveUrl(), parameters);

				returnValue.SetHeader("client_app_id", Galvovel.settings.Config.clientAppId);
				returnValue.SetHeader("sdk_version", Galvovel.settings.sdkVersion);
				returnValue.SetHeader("access_token", Auth.TokenStore.accessToken);
				returnValue.SetHeader("client_date", clientDateTime);
				returnValue.SetHeader("os_version", Galvovel.settings.osVersion);
				returnValue.SetHeader("device", Galvovel.settings.deviceModel);
				returnValue.SetHeader("device_unique_id", Galvovel.settings.deviceId);
				// The V3 signature is set from the formatted URL together with an empty serialized
				// parameter list, because this request sends no body.
				returnValue.SetSignatureV3 (url, RequestHelper.SerializeParams<SortedList>(new SortedList()));
			

			} catch (Exception e) {
				returnValue.Error = new GalvovelReturnObject () { ErrorCode = "BadRequestException", Message = e.Message, StatusCode = 400};	
		
			}
			return returnValue;
		}


		/// <summary>
		/// Sends only identity and device headers with no body; parameters go to the constructor,
		/// and WithSignatureV3 signing uses an empty serialized list.
		/// </summary>
		internal static Messages.ApiRequest CreateAuthenticatedRequest(SessionKey sessionKey, params object[] parameters) {
		
			string clientDateTime = RequestHelper.UtcTimestamp();
			Messages.ApiRequest returnValue = new Messages.ApiRequest(sessionKey, parameters);

			try {

				returnValue.SetHeader("client_app_id", Galvovel.settings.Config.clientAppId);
				returnValue.SetHeader("sdk_version", Galvovel.settings.sdkVersion);
				returnValue.SetHeader("access_token", Auth.TokenStore.accessToken);
				returnValue.SetHeader("client_date", clientDateTime);
				returnValue.SetHeader("os_version", Galvovel.settings.osVersion);
				returnValue.SetHeader("device", Galvovel.settings.deviceModel);
				returnValue.SetHeader("device_unique_id", Galvovel.settings.deviceId);
				returnValue.SetSigning (SignatureKinds.RequestType.WithSignatureV3, RequestHelper.SerializeParams<SortedList>(new SortedList()));
			

			} catch (Exception e) {
				returnValue.Error = new GalvovelReturnObject () { ErrorCode = "BadRequestException", Message = e.Message, StatusCode = 400};	
		
			}
			return returnValue;
		}

		/// <summary>
		/// Sends payload as the JSON body for every method except GET, but signs the serialized
		/// payload in every case, so a GET is still signed over values that are not in its body.
		/// </summary>
		internal static Messages.ApiRequest CreateTypedRequest<T>(SessionKey sessionKey, T payload, params object[] parameters)  {
		
			string clientDateTime = RequestHelper.UtcTimestamp();
			Messages.ApiRequest returnValue = new Messages.ApiRequest(sessionKey, parameters);

			try {
				
				returnValue.SetHeader("client_app_id", Galvovel.settings.Config.clientAppId);
				returnValue.SetHeader("sdk_version", Galvovel.settings.sdkVersion);
				returnValue.SetHeader("access_token", Auth.TokenStore.accessToken);
				returnValue.SetHeader("client_date", clientDateTime);
				returnValue.SetHeader("os_version", Galvovel.settings.osVersion);
				returnValue.SetHeader("device", Galvovel.settings.deviceModel);
				returnValue.SetHeader("device_unique_id", Galvovel.settings.deviceId);
				if(sessionKey.Method != ApiRoutes.HttpMethod2.GET)
				{
					returnValue.RawBody = JsonMapper.ToJson (payload);
					returnValue.SetHeader("Content-Type", "application/json");
				}
				returnValue.SetSigning (SignatureKinds.RequestType.WithSignatureV3, RequestHelper.SerializeParams<T>(payload));

			} catch (Exception e) {
				returnValue.Error = new GalvovelReturnObject () { ErrorCode = "BadRequestException", Message = e.Message, StatusCode = 400};	
		
			}
			return returnValue;
		}

		/// <summary>
		/// Always sends payload as the JSON body and adds app_id and the configured
		/// backendFunctionToken to the usual authenticated headers before signing the payload with
		/// V3.
		/// </summary>
		internal static Messages.ApiRequest CreateFunctionRequest<T>(SessionKey sessionKey, T payload) {
			string clientDateTime = RequestHelper.UtcTimestamp();
			Messages.ApiRequest returnValue = new Messages.ApiRequest(sessionKey, null);

			try {
				returnValue.SetHeader("client_app_id", Galvovel.settings.Config.clientAppId);
				returnValue.SetHeader("sdk_version", Galvovel.settings.sdkVersion);
				returnValue.SetHeader("access_token", Auth.TokenStore.accessToken);
				returnValue.SetHeader("client_date", clientDateTime);
				returnValue.SetHeader("os_version", Galvovel.settings.osVersion);
				returnValue.SetHeader("device", Galvovel.settings.deviceModel);
				returnValue.SetHeader("app_id", Galvovel.settings.packageName);
				returnValue.SetHeader("backendFunctionToken", Galvovel.settings.Config.functionSignatureKey);
				returnValue.SetHeader("device_unique_id", Galvovel.settings.deviceId);
				returnValue.RawBody = JsonMapper.ToJson (payload);
				returnValue.SetHeader("Content-Type", "application/json");
				returnValue.SetSigning (SignatureKinds.RequestType.WithSignatureV3, RequestHelper.SerializeParams<T>(payload));
			

			} catch (Exception e) {
				returnValue.Error = new GalvovelReturnObject () { ErrorCode = "BadRequestException", Message = e.Message, StatusCode = 400};	
		
			}
			return returnValue;
		}

		/// <summary>
		/// Returns a request that is already failed with the given status, code and message. No
		/// headers are set and no try/catch is used, so it never goes through the signing path.
		/// </summary>
		internal static Messages.ApiRequest CreateErrorRequest(SessionKey sessionKey, int httpStatusCode, string errorCode, string message) {
			Messages.ApiRequest returnValue = new Messages.ApiRequest(sessionKey, null);
			returnValue.SetError(httpStatusCode, errorCode, message);

			return returnValue;
		}

	}
}
