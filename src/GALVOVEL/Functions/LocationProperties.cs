/*
 * Holds the player's city, country, region and language, and feeds them into requests once they
 * are known. They can be set directly through CustomizeLocationProperties, or loaded in two
 * network steps. First the API returns a URL, then a GET to that URL returns location data in its
 * response headers, and ApplyLocationResponse copies those headers in with the device's current
 * culture as the language. Both load paths log failures instead of throwing, and
 * BuildLocationParams returns null until a load or customization has succeeded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using PlatformConfig;
using GALVOVEL.Utils;
using UnityEngine;

namespace GALVOVEL.Functions
{
	public class LocationProperties : Singleton<LocationProperties>
	{
		/// <summary>
		/// Localization With LocationProperties
		/// </summary>
		public string City { get; private set; }

		public string Country { get; private set; }

		public string Region { get; private set; }

		public string Language { get; private set; }

		/// <summary>
		/// Becomes true only after CustomizeLocationProperties passes its language check; nothing
		/// shown resets it.
		/// </summary>
		public bool IsLoadLocation { get; private set; }

		public void CustomizeLocationProperties(string city, string country, string region, string language)
		{
			// The language must equal its culture's canonical name exactly. For example, "ko-KR"
			// passes, while "ko-kr" resolves to "ko-KR" and throws. An unknown name makes
			// GetCultureInfo itself throw.
			var systemLanguage = CultureInfo.GetCultureInfo(language).Name;
			if (systemLanguage != language)
			{
				throw new Exception($"Invalid Language : {language}(Native Language is {systemLanguage})");
			}
			// Fields are assigned only after validation, so a rejected call leaves the earlier
			// values and flag untouched.
			City = city;
			Country = country;
			Region = region;
			Language = language;

			IsLoadLocation = true;
			Diagnostics2.Logger.Log($"LocationProperties is Success : \nCity : {City}\nCountry : {Country}\nRegion : {Region}\nLanguage : {Language}");
		}

		public LocationProperties()
		{
			City = String.Empty;
			Country = String.Empty;
			Region = String.Empty;
			Language = String.Empty;
		}

		internal Param BuildLocationParams()
		{
			if (!IsLoadLocation)
			{
				// Returns null rather than empty strings, so callers can tell an unloaded location
				// from a loaded one.
				return null;
			}

			var param = new Param();
			param.Add("country", Country);
			param.Add("region", Region);
			param.Add("city", City);
			param.Add("language", Language);
			return param;
		}

		internal void ApplyLocationResponse(ResponseModels.HttpResponse bro)
		{
			if (!bro.IsSuccess())
			{
				Diagnostics2.Logger.LogWarning($"SetLocationProperties is Failed : {bro.Message}");
				return;
			}

			// Language comes from the device culture, while city, country and region come from the
			// response headers.
			var language = CultureInfo.CurrentCulture.Name; // ex. "ko-KR"
			var city = bro.GetHeader("Cloudfront-Viewer-City");
			var country = bro.GetHeader("Cloudfront-Viewer-Country-Name");
			var region = bro.GetHeader("Cloudfront-Viewer-Country-Region-Name");

			CustomizeLocationProperties(city, country, region, language);
		}

		internal void ReportLoadError(string message)
		{
			var bro = new GalvovelReturnObject();
			// The object only formats the log message; it is not returned or rethrown, so callers
			// see no error.
			bro.StatusCode = 204;
			bro.ErrorCode = "ParsingError";
			bro.Message = $"Initialize is Success but LoadLocalProperties is Failed : {message}";
			Diagnostics2.Logger.LogError($"LocationProperties is Failed\n{bro}");
		}

		internal void LoadLocalProperties()
		{
			var locationRequest = RequestFactories.RequestBuilder.CreateMethodRequest(ApiRoutes.ApiEndpoints.GetMyLocationProperties, new SortedList(), null);
			var locationBro = Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(locationRequest, true);
			if (!locationBro.IsSuccess() ||
			    !locationBro.GetReturnValuetoJSON().ContainsKey("url"))
			{
				ReportLoadError(locationBro.Message);
				return;
			}

			var url = locationBro.GetReturnValuetoJSON()["url"].ToString();
			// Second step: a plain GET to the URL from the first reply, read as a raw response so
			// its headers are available.
			var response = Galvovel.GetNetworkManager().SendRequestWithoutBro(new Messages.ApiRequest(new App.Sessions.SessionKey(
				ApiRoutes.HttpMethod2.GET, ApiRoutes.RequestFlag.Non, url, "Galvovel.Utils.LoadLocalProperties"), null), true);

			try
			{
				ApplyLocationResponse(response);
			}
			catch (Exception e)
			{
				ReportLoadError(e.Message);
			}
		}

		/// <summary>
		/// Callback twin of LoadLocalProperties; the callback receives initBro, not the location
		/// result, both on the failure path and after the header step.
		/// </summary>
		internal void LoadLocalPropertiesAsync(Galvovel.GalvovelCallback<GalvovelReturnObject> callback, GalvovelReturnObject initBro)
		{
			var locationRequest = RequestFactories.RequestBuilder.CreateMethodRequest(ApiRoutes.ApiEndpoints.GetMyLocationProperties, new SortedList(), null);
			Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(locationRequest, locationBro =>
			{
				if (!locationBro.IsSuccess() ||
				    !locationBro.GetReturnValuetoJSON().ContainsKey("url"))
				{
					ReportLoadError(locationBro.Message);
					callback?.Invoke(initBro);
					return;
				}

				var url = locationBro.GetReturnValuetoJSON()["url"].ToString();
				Galvovel.GetNetworkManager().SendRequestWithoutBroAsync(new Messages.ApiRequest(new App.Sessions.SessionKey(
					ApiRoutes.HttpMethod2.GET, ApiRoutes.RequestFlag.Non, url, "Galvovel.Utils.LoadLocalProperties"), null), true, returnObject =>
				{
					try
					{
						ApplyLocationResponse(returnObject);
					}
					catch (Exception e)
					{
						ReportLoadError(e.Message);
					}
					finally
					{
						callback?.Invoke(initBro);
					}
				});
			}, true);
		}
	}
}
