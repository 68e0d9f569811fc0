/*
 * Holds the SDK's static session flags and player identity, plus accessors for the package version
 * and the server environment.
 */
#region

using ApiRoutes;

#endregion

#pragma warning disable 1591

namespace GALVOVEL
{
    public static partial class Galvovel
    {
        private static string           _CachedPackageVersion = string.Empty;

        /// <summary>
        /// Only Initialize writes this, from the result of the initialization request.
        /// </summary>
        public static bool IsInitialized { get; private set; }
        public static bool IsLogin { get; internal set; }
        public static bool IsMultiCharacterLogin { get; internal set; }

        public static string PlayerInDate { get; internal set; } = string.Empty;
        public static string PlayerNickName { get; internal set; } = string.Empty;

        public static string UID { get; internal set; } = string.Empty;

        public static string __Version()
        {
            if (string.IsNullOrEmpty(_CachedPackageVersion))
            {
                _CachedPackageVersion = typeof(Galvovel).Assembly.GetName().Version.ToString(3);
            }

            return _CachedPackageVersion;
        }

        public static string __Server()
        {
            return ApiEndpoints.Environment;
        }
    }
}

#pragma warning restore 1591
