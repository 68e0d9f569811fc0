/*
 * Reads a hash string from the Android plugin once, when the singleton is constructed, and keeps
 * it in a static field that GetGoogleHash returns. On other platforms, or when a plugin call
 * throws, the field stays empty, so callers get an empty string rather than an exception.
 */
using System;
using UnityEngine;
using GALVOVEL;
using PlatformConfig;
using GALVOVEL.Utils;

namespace GALVOVEL.Functions
{
	/// <summary>
	/// Provides Android-only functions for the certification, under a global singleton instance.
	/// </summary>
	public class AndroidFunctions : Singleton<AndroidFunctions>
	{
		/// <summary>
		/// Static, so the value is shared across instances; the constructor below is the only place
		/// it is assigned.
		/// </summary>
		private static string GoogleHash = String.Empty;
		private static string GooglePayload = String.Empty;

		public AndroidFunctions()
		{
			try
			{
				// Non-Android builds skip the plugin calls entirely, which leaves GoogleHash
				// empty.
				if (Galvovel.settings.platform != Platform.PlatformType.android)
				{
					return;
				}

				var UnityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				var OfferClass = new AndroidJavaClass("io.thebackend.unity.Utils.OfferDeviceInfo");
				if (UnityClass == null)
				{
					Diagnostics2.Logger.Log("Fail To Load TheGalvovel aar : UnityClass not loaded");
					return;
				}

				if (OfferClass == null)
				{
					Diagnostics2.Logger.Log("Fail To Load TheGalvovel aar : OfferClass not loaded");
					return;
				}

				var OfferInstance = OfferClass.CallStatic<AndroidJavaObject>("getInstance", UnityClass.GetStatic<AndroidJavaObject>("currentActivity"));
				// Newlines are stripped so the stored hash is a single line.
				GoogleHash = OfferInstance.Call<string>("getHashString").Replace("\n", "");
				var OfferPluginVersion = OfferInstance.Call<string>("getAARVersion");
				Diagnostics2.Logger.Log("TheGalvovel aar v" + OfferPluginVersion);
				Diagnostics2.Logger.Log("Galvovel Android Plugin's version : " + OfferPluginVersion);
				Diagnostics2.Logger.Log(GoogleHash + " 을 획득하였습니다.");
			}
			catch (Exception androidAAREx)
			{
				// Any failure is logged and swallowed, so construction still completes.
				Diagnostics2.Logger.LogError("Galvovel Android AAR Issue : " + androidAAREx.Message);
			}
		}

		/// <summary>
		/// GetGoogleHash is a method of extracting GoogleHash value from Android.
		/// </summary>
		/// <returns>GoogleHash value read from the Android plugin.</returns>
		public string GetGoogleHash()
		{
			return GoogleHash;
		}
	}
}
