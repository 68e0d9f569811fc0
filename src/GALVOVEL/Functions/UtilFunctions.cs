/*
 * Client-side utility calls that query project status, platform-specific server status and server
 * time, ping the server, and report the library version, environment, date and Android hash. Each
 * request is built with RequestBuilder and sent through the network manager, synchronously for a
 * return value or asynchronously through a callback. GetProjectStatusReturnObject turns the
 * reply's "serverStatus" code into an enum.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using GALVOVEL;
using GALVOVEL.Utils;
using GALVOVEL.LitJson;
using Messages;
using RequestFactories;

namespace GALVOVEL.Functions {

    public class GetProjectStatusReturnObject : GalvovelReturnObject {
        public enum ProjectStatus
        {
            NONE,
            ONLINE,
            OFFLINE,
            MAINTENANCE
        }

        /// <summary>
        /// Maps the textual "serverStatus" value: "0" to ONLINE, "1" to OFFLINE and "2" to
        /// MAINTENANCE. A failed call or any other value, such as "3", gives NONE.
        /// </summary>
        public ProjectStatus GetProjectStatus()
        {
            if (!IsSuccess())
            {
                return ProjectStatus.NONE;
            }

            var serverStatus = GetReturnValuetoJSON()["serverStatus"].ToString();
            switch (serverStatus)
            {
                case "0":
                    return ProjectStatus.ONLINE;
                case "1":
                    return ProjectStatus.OFFLINE;
                case "2":
                    return ProjectStatus.MAINTENANCE;
            }

            return ProjectStatus.NONE;
        }
    }

    public class UtilFunctions : Singleton<UtilFunctions> {
        /// <summary>
        /// Project status is fetched from the GetServerStatus endpoint with an empty parameter
        /// list.
        /// </summary>
        public GetProjectStatusReturnObject GetProjectStatus()
        {
            return Galvovel.GetNetworkManager().SendRequest<GetProjectStatusReturnObject>(
                RequestBuilder.CreateMethodRequest(ApiRoutes.ApiEndpoints.GetServerStatus,
                    new SortedList(), null), true);
        }

        public void GetProjectStatus(Galvovel.GalvovelCallback<GetProjectStatusReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync(
                RequestBuilder.CreateMethodRequest(ApiRoutes.ApiEndpoints.GetServerStatus,
                    new SortedList(), null),galvovelCallback, true);
        }

        /// <summary>
        /// Builds the GetServerVersionStatus request with a one-element packet that names the
        /// platform: "a" for android and "i" for ios. Any other platform gets a 400 ClientException
        /// error request instead.
        /// </summary>
        private ApiRequest __GetServerStatus()
        {
            // The array is created as string[] but typed object[], so each element stored in it
            // must be a string.
            object[] packet = new string[1];

            if (Galvovel.settings.platform.Equals(Platform.PlatformType.android))
            {
                packet[0] = "a";
            }
            else if (Galvovel.settings.platform.Equals(Platform.PlatformType.ios))
            {
                packet[0] = "i";
            }
            else
            {
                return RequestBuilder.CreateErrorRequest(ApiRoutes.ApiEndpoints.GetServerVersionStatus,
                    400, "ClientException", "Not Supported OS");
            }

            return RequestBuilder.CreateMethodRequest(ApiRoutes.ApiEndpoints.GetServerVersionStatus,
                new SortedList(), packet);
        }

        public GetServerStatusReturnObject GetServerStatus()
        {
            return Galvovel.GetNetworkManager().SendRequest<GetServerStatusReturnObject>(__GetServerStatus(), true);
        }

        public void GetServerStatus(Galvovel.GalvovelCallback<GetServerStatusReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync(__GetServerStatus(), galvovelCallback, true);
        }

        public GetServerTimeReturnObject GetServerTime()
        {
            return Galvovel.GetNetworkManager()
                .SendRequest<GetServerTimeReturnObject>(RequestBuilder.CreateMethodRequest(
                    ApiRoutes.ApiEndpoints.GetServerTime, new SortedList(), null), true);
        }

        public void GetServerTime(Galvovel.GalvovelCallback<GetServerTimeReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync(
                RequestBuilder
                    .CreateMethodRequest(ApiRoutes.ApiEndpoints.GetServerTime, new SortedList(), null),
                galvovelCallback, true);
        }

        public UtilFunctions()
        {
            // Constructing the singleton logs the three-part assembly version from __Version.
            Diagnostics2.Logger.Log("TheGalvovel dll v" + __Version());
        }

        public static string __Version()
        {
            // ToString(3) drops the revision, so a four-part version a.b.c.d is reported as a.b.c.
            return typeof(Galvovel).Assembly.GetName().Version.ToString(3);
        }

        public static string __Product()
        {
            return ApiRoutes.ApiEndpoints.Environment;
        }

        public string __CreateDate()
        {
            // The current local date is formatted year-month-day with the invariant culture, so
            // the calendar and digits do not follow the device locale.
            return DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        public string GetGoogleHash()
        {
            // Only android returns the configured androidHashString; every other platform gets an
            // empty string.
            return Galvovel.settings.platform.Equals(Platform.PlatformType.android) ? Galvovel.settings.androidHashString : string.Empty;
        }

        /// <summary>
        /// Pings the server by sending a bare base request to the Initialize endpoint; being
        /// internal, it is callable only from this assembly.
        /// </summary>
        internal GalvovelReturnObject PingServer()
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(
                RequestBuilder.CreateBaseRequest(ApiRoutes.ApiEndpoints.Initialize), true);
        }

        internal void PingServerAsync(Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync(
                RequestBuilder.CreateBaseRequest(ApiRoutes.ApiEndpoints.Initialize), callback, true);
        }
    }
}
