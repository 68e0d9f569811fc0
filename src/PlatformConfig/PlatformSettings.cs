/*
 * Gathers device and app details from Unity when constructed, maps the runtime platform name to a
 * PlatformType, and checks that required values are present. The constructor fills every field.
 * Validate is then run to reject an incomplete setup, and it uses RequiresPackageName to decide
 * whether a missing package name matters.
 */
#region

using System;
using GALVOVEL;
using Platform;
using UnityEngine;

#endregion

#pragma warning disable 1591

namespace Platform
{
    public enum PlatformType
    {
        android,
        ios,
        Editor,
        windows,
        macos,
        linux,
        WebGL
    }
}

namespace PlatformConfig
{
    internal class PlatformSettings
    {
        internal GalvovelCustomSettings Config;
        internal string               packageName;
        internal string               osVersion;
        internal string               sdkVersion;
        internal string               deviceModel;
        internal string               androidHashString;
        internal string               deviceId;
        internal PlatformType         platform;

        public PlatformSettings(GalvovelCustomSettings customSettings)
        {
            // Keeps what Clone returns rather than the caller's settings object.
            Config            = customSettings.Clone();
            deviceModel       = SystemInfo.deviceModel;
            deviceId          = SystemInfo.deviceUniqueIdentifier;
            osVersion         = SystemInfo.operatingSystem;
            platform          = ParsePlatform(Application.platform.ToString().ToLowerInvariant());
            packageName       = Application.identifier;
            sdkVersion        = Galvovel.__Version();
            // Left empty here, so on Android it must be assigned before Validate, which throws
            // otherwise.
            androidHashString = string.Empty;

            if (string.IsNullOrEmpty(deviceId))
            {
                deviceId = "noDeviceId";
            }

            // Runs after the empty-id fallback, so a WebGL build gets "webglDev" whatever
            // identifier Unity reported.
            if (platform == PlatformType.WebGL)
            {
                deviceId = "webglDev";
            }
        }

        /// <summary>
        /// Expects the lowercased RuntimePlatform name, because Equals compares case-sensitively.
        /// For example, IPhonePlayer becomes "iphoneplayer", which maps to ios.
        /// </summary>
        internal PlatformType ParsePlatform(string platformName)
        {
            if (platformName.Equals("android"))
            {
                return PlatformType.android;
            }

            if (platformName.Equals("iphoneplayer"))
            {
                return PlatformType.ios;
            }

            if (platformName.Equals("windowseditor") || platformName.Equals("linuxeditor") ||
                platformName.Equals("osxeditor"))
            {
                return PlatformType.Editor;
            }

            if (platformName.Equals("windowsplayer") || platformName.Equals("wsaplayerx86") ||
                platformName.Equals("wsaplayerx64") || platformName.Equals("wsaplayerarm"))
            {
                return PlatformType.windows;
            }

            if (platformName.Equals("osxplayer"))
            {
                return PlatformType.macos;
            }

            if (platformName.Equals("linuxplayer"))
            {
                return PlatformType.linux;
            }

            if (platformName.Equals("webglplayer"))
            {
                return PlatformType.WebGL;
            }

            // Any unrecognised name falls back to Editor, which also makes RequiresPackageName
            // return false.
            return PlatformType.Editor;
        }

        /// <summary>
        /// Checks run in order and throw at the first missing value, so only one problem is
        /// reported per call.
        /// </summary>
        internal void Validate()
        {
            if (string.IsNullOrEmpty(Config.clientAppId))
            {
                throw new Exception("clientAppId is empty");
            }

            if (string.IsNullOrEmpty(Config.appSignatureKey))
            {
                throw new Exception("appSignatureKey is empty");
            }

            if (string.IsNullOrEmpty(osVersion))
            {
                throw new Exception("osVersion is empty");
            }

            if (string.IsNullOrEmpty(deviceModel))
            {
                throw new Exception("deviceModel is empty");
            }

            if (RequiresPackageName() && string.IsNullOrEmpty(packageName))
            {
                throw new Exception("packageName is empty");
            }

            // Only Android checks the hash string; other platforms may leave it empty.
            if (platform == PlatformType.android && string.IsNullOrEmpty(androidHashString))
            {
                throw new Exception("hashString is empty");
            }
        }

        /// <summary>
        /// Returns false for windows, linux and Editor, and true for android, ios, macos and WebGL.
        /// </summary>
        internal bool RequiresPackageName()
        {
            if (platform == PlatformType.windows || platform == PlatformType.linux ||
                platform == PlatformType.Editor)
            {
                return false;
            }

            return true;
        }
    }
}

#pragma warning restore 1591
