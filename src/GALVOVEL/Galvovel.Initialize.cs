/*
 * Sets up the SDK's shared static state and runs its startup sequence. Settings come from the
 * caller or from a Resources asset. ApplySettings then builds PlatformSettings, creates one
 * persistent manager GameObject, prepares the file path and stores the Android hash. After that,
 * saved tokens are loaded into TokenStore and an initialization request is sent, and its success
 * sets IsInitialized. The synchronous overloads return the result, while the callback overloads
 * deliver it through the callback and defer file loading to SendTask. Failures while applying
 * settings or loading local data become a status 400 return object instead of an exception.
 */
#region 

using System;
using GALVOVEL.CustomScriptableObject;
using GALVOVEL.Functions;
using GALVOVEL.Utils;
using UnityEngine;
using ApiRoutes;
using Auth;
using GalvovelHttp;
using Cryptography;
using DispatchRunner;
using MainThreadDispatch;
using PlatformConfig;
using RequestBase;
using RequestFactories;
using UnityRequestClient;

#endregion

#pragma warning disable 1591

namespace GALVOVEL
{
    #region Manager Set

    public static partial class Galvovel
    {
        #region Manager

        /// <summary>
        /// Created on the first successful CreateManagerObject call and then reused. A later
        /// Initialize with a different networkType still replaces settings, but it keeps the
        /// components chosen the first time.
        /// </summary>
        private static GameObject            _GalvovelGameObjectCached;
        /// <summary>
        /// Stays null until CreateManagerObject runs, which is what GetNetworkManager checks to
        /// detect a missing Initialize.
        /// </summary>
        private static RequestDispatcherBase _NetworkManager;
        private static InternalLogManager    _InternalLogManager;
        /// <summary>
        /// Assigned only on the non-UnityWebRequest path when isDispatcherActive is set; otherwise
        /// it stays null.
        /// </summary>
        private static DispatchPump          _DispatchPump;
        /// <summary>
        /// Assigned by ApplySettings and read by CreateManagerObject, both Initialize flows and
        /// GetGalvovelChatSettings. It is null before the first Initialize, so reading
        /// settings.Config before then throws.
        /// </summary>
        internal static PlatformSettings     settings;

        /// <summary>
        /// Logs when Initialize has not run but still returns null rather than throwing, so a
        /// caller that uses the result right away gets a NullReferenceException.
        /// </summary>
        internal static RequestDispatcherBase GetNetworkManager()
        {
            if (_NetworkManager == null)
            {
                Debug.LogError("Galvovel is not initialized. Please call Galvovel.Initialize() first.");
            }

            return _NetworkManager;
        }

        internal static InternalLogManager GetLogManager()
        {
            return _InternalLogManager;
        }

        /// <summary>
        /// Resolved through the singleton on every call rather than cached in a field here.
        /// </summary>
        internal static MainThreadDispatcher GetMainThreadDispatcher()
        {
            return Singleton<MainThreadDispatcher>.GetInstance;
        }

        #endregion

        #region Initialize

        /// <summary>
        /// The type parameter is constrained to GalvovelReturnObject, so every callback receives a
        /// status-bearing result object.
        /// </summary>
        public delegate void GalvovelCallback<T>(T bro) where T : GalvovelReturnObject;

        /// <summary>
        /// Reads settings.Config, so it must run after settings has been assigned in ApplySettings.
        /// </summary>
        private static void CreateManagerObject()
        {
            if (_GalvovelGameObjectCached == null)
            {
                _GalvovelGameObjectCached = new GameObject();
                _GalvovelGameObjectCached.AddComponent<DontDestroyOnLoadManager>();
                _GalvovelGameObjectCached.name = "GalvovelManager";
                
                // UNITY_WEB_REQUEST selects the Unity client and Unity log manager. Every other
                // network type falls through to the HttpRequestSender pair.
                if (settings.Config.networkType == CustomNetworkType.UNITY_WEB_REQUEST)
                {
                    _NetworkManager         = _GalvovelGameObjectCached.AddComponent<UnityBackendClient>();
                    _InternalLogManager     = _GalvovelGameObjectCached.AddComponent<InternalLogUnityManager>();
                }
                else
                {
                    _NetworkManager         = _GalvovelGameObjectCached.AddComponent<HttpRequestSender>();
                    _InternalLogManager     = _GalvovelGameObjectCached.AddComponent<InternalLogHttpManager>();
                    
                    // The dispatch pump is added only on the HTTP path, so isDispatcherActive has
                    // no effect when UNITY_WEB_REQUEST is chosen.
                    if (settings.Config.isDispatcherActive)
                        _DispatchPump = _GalvovelGameObjectCached.AddComponent<DispatchPump>();
                }
            }
        }

        /// <summary>
        /// Runs four stages in a fixed order, each in its own try. A failure is rethrown as a plain
        /// Exception whose message names the stage, for example "FileManager Setting Error : "
        /// followed by the original message. Only Message survives, so the original exception type
        /// and stack trace are lost. Stages that already succeeded are not undone; for example, the
        /// manager object remains if the Android stage fails.
        /// </summary>
        private static void ApplySettings(GalvovelCustomSettings customSettings)
        {
            try
            {
                settings = new PlatformSettings(customSettings);
            }
            catch (Exception e2)
            {
                throw new Exception("Config Setting Error : " + e2.Message);
            }

            try
            {
                CreateManagerObject();
            }
            catch (Exception e2)
            {
                throw new Exception("Internal Class Setting Error : " + e2.Message);
            }

            try
            {
                Singleton<FileManager>.GetInstance.SetFilePath();
            }
            catch (Exception e2)
            {
                throw new Exception("FileManager Setting Error : " + e2.Message);
            }

            try
            {
                // Android here is the Galvovel.Android property, which resolves the
                // AndroidFunctions singleton.
                settings.androidHashString = Android.GetGoogleHash();
            }
            catch (Exception e2)
            {
                throw new Exception("Android Setting Error : " + e2.Message);
            }
        }

        /// <summary>
        /// If the "GalvovelBaseSettings" asset is missing, Resources.Load returns null. The
        /// GalvovelCustomSettings constructor then dereferences it and throws, and that exception
        /// is returned here as a 400 "InitializeError".
        /// </summary>
        public static GalvovelReturnObject Initialize()
        {
            try
            {
                var galvovelCustomSettingsScriptableObject =
                    Resources.Load<GalvovelCustomSettingsScriptableObject>("GalvovelBaseSettings");

                var customSettings = new GalvovelCustomSettings(galvovelCustomSettingsScriptableObject);
                return Initialize(customSettings);
            }
            catch (Exception e2)
            {
                return new GalvovelReturnObject
                {
                    StatusCode   = 400,
                    ErrorCode    = "InitializeError",
                    Message      = e2.Message
                };
            }
        }

        /// <summary>
        /// Applies the settings, loads the local token file, then sends the initialization request
        /// synchronously. Only the settings and file stages are wrapped in try blocks.
        /// </summary>
        public static GalvovelReturnObject Initialize(GalvovelCustomSettings galvovelCustomSettings)
        {
            GalvovelReturnObject resultObject;
            try
            {
                ApplySettings(galvovelCustomSettings);
            }
            catch (Exception e2)
            {
                return new GalvovelReturnObject
                {
                    StatusCode   = 400,
                    ErrorCode    = "InitializeError",
                    Message      = e2.Message
                };
            }

            try
            {
                // The file must be loaded with the signature key before the LoadData calls below
                // can read token values from it.
                Singleton<FileManager>.GetInstance.LoadFile(settings.Config.appSignatureKey);
                TokenStore.accessToken        = Singleton<FileManager>.GetInstance.LoadData("access_token");
                TokenStore.refreshToken       = Singleton<FileManager>.GetInstance.LoadData("refresh_token");
                // Account tokens go through setter methods, while the access and refresh tokens
                // are assigned directly.
                TokenStore.SetAccountAccessToken(Singleton<FileManager>.GetInstance.LoadData("account_access_token"));
                TokenStore.SetAccountRefreshToken(Singleton<FileManager>.GetInstance.LoadData("account_refresh_token"));
            }
            catch (Exception e2)
            {
                return new GalvovelReturnObject
                {
                    StatusCode   = 400,
                    ErrorCode    = "Fail To Load Local Data\n{0}",
                    Message      = e2.Message
                };
            }
            // IsInitialized follows the server result. A failed request leaves it false even
            // though the settings and manager object are already in place.
            resultObject = GetNetworkManager().SendRequest<GalvovelReturnObject>(RequestBuilder.CreateBaseRequest(ApiEndpoints.Initialize), true);
            IsInitialized = resultObject.IsSuccess();

            // 위치 정보 로드
            if (settings.Config.isLoadLocation)
            {
                // Unlike the callback flow, this load runs whenever isLoadLocation is set, even if
                // the initialization request failed.
                LocationProperties.LoadLocalProperties();
            }

            return resultObject;
        }

        /// <summary>
        /// Mirrors the parameterless synchronous overload, but it reports the missing-asset error
        /// through the callback instead of returning it.
        /// </summary>
        public static void Initialize(GalvovelCallback<GalvovelReturnObject> callback)
        {
            try
            {
                var galvovelCustomSettingsScriptableObject =
                    Resources.Load<GalvovelCustomSettingsScriptableObject>("GalvovelBaseSettings");

                var customSettings = new GalvovelCustomSettings(galvovelCustomSettingsScriptableObject);
                Initialize(customSettings, callback);
            }
            catch (Exception e)
            {
                callback.Invoke(new GalvovelReturnObject
                {
                    StatusCode   = 400,
                    ErrorCode    = "InitializeError",
                    Message      = e.Message
                });
            }
        }

        /// <summary>
        /// An ApplySettings failure invokes the callback once and returns, so no file loading or
        /// network request starts.
        /// </summary>
        public static void Initialize(GalvovelCustomSettings galvovelCustomSettings, GalvovelCallback<GalvovelReturnObject> callback)
        {
            try
            {
                ApplySettings(galvovelCustomSettings);
            }
            catch (Exception e2)
            {
                callback.Invoke(new GalvovelReturnObject
                {
                    StatusCode   = 400,
                    ErrorCode    = "InitializeError",
                    Message      = e2.Message
                });
                return;
            }

            // The first delegate loads the key and the local file. The second delegate reads token
            // values from that file, so it depends on running after the first.
            GetNetworkManager().SendTask(
                () =>
                {
                    // The returned PEM is discarded; the call is made only for whatever state it
                    // prepares in RsaKeyManager.
                    Singleton<RsaKeyManager>.GetInstance.GetPublicKeyPem();
                    Singleton<FileManager>.GetInstance.LoadFile(settings.Config.appSignatureKey);
                },
                () =>
                {
                    try
                    {
                        TokenStore.accessToken = Singleton<FileManager>.GetInstance.LoadData("access_token");
                        TokenStore.refreshToken = Singleton<FileManager>.GetInstance.LoadData("refresh_token");
                        TokenStore.SetAccountAccessToken(Singleton<FileManager>.GetInstance.LoadData("account_access_token"));
                        TokenStore.SetAccountRefreshToken(Singleton<FileManager>.GetInstance.LoadData("account_refresh_token"));
                    }
                    catch (Exception e)
                    {
                        callback.Invoke(new GalvovelReturnObject
                        {
                            StatusCode   = 400,
                            ErrorCode    = "Fail To Load Local Data\n{0}",
                            Message      = e.Message
                        });
                        return;
                    }

                    GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(
                        RequestBuilder.CreateBaseRequest(ApiEndpoints.Initialize),
                        (initBro => {
                            IsInitialized = initBro.IsSuccess();
                            // A failed request, or isLoadLocation set to false, invokes the
                            // callback at once. With isLoadLocationAsync set to true, the location
                            // load starts without a callback and the caller is answered
                            // immediately. With it set to false, the callback and result are
                            // handed to LoadLocalPropertiesAsync, which becomes responsible for
                            // invoking the callback.
                            if (!initBro.IsSuccess())
                            {
                                callback.Invoke(initBro);
                            }
                            else if (!settings.Config.isLoadLocation)
                            {
                                callback.Invoke(initBro);
                            }
                            else
                            {
                                // 비동기 위치 정보 로드
                                if (settings.Config.isLoadLocationAsync)
                                {
                                    LocationProperties.LoadLocalPropertiesAsync(null, null);
                                    callback.Invoke(initBro);
                                }
                                else
                                {
                                    LocationProperties.LoadLocalPropertiesAsync(callback, initBro);
                                }
                            }
                        }),
                        true
                    );
                }
            );
        }
        #endregion
    }

    public class GalvovelCustomSettings
    {
        /// <summary>
        /// Sets every flag to true and uses UnityWebRequest. The app id and both keys are left null
        /// until the caller assigns them.
        /// </summary>
        public GalvovelCustomSettings()
        {
            isSendLogReport    = true;
            isDebugMode        = true;
            isLoadLocation     = true;
            isLoadLocationAsync = true;
            networkType        = CustomNetworkType.UNITY_WEB_REQUEST;
            isDispatcherActive = true;
        }

        /// <summary>
        /// Every field that was defaulted above is then overwritten from the asset, so the asset's
        /// values always win. A null asset throws at the first field read.
        /// </summary>
        internal GalvovelCustomSettings(GalvovelCustomSettingsScriptableObject scriptableObject)
        {
            isSendLogReport    = true;
            isDebugMode        = true;
            isLoadLocation     = true;
            isLoadLocationAsync = true;
            networkType        = CustomNetworkType.UNITY_WEB_REQUEST;
            isDispatcherActive = true;

            clientAppId       = scriptableObject.clientAppId;
            appSignatureKey   = scriptableObject.appSignatureKey;
            functionSignatureKey   = scriptableObject.functionSignatureKey;
            isSendLogReport   = scriptableObject.isSendLogReport;
            isDebugMode       = scriptableObject.isDebugMode;
            networkType       = scriptableObject.networkType;
            isLoadLocation    = scriptableObject.isLoadLocation;
            isLoadLocationAsync = scriptableObject.isLoadLocationAsync;
            isDispatcherActive = scriptableObject.isDispatcherActive;
        }

        /// <summary>
        /// Copies all nine fields into a new instance. Since the fields are strings, bools and an
        /// enum, the copy shares no mutable state with the original.
        /// </summary>
        internal GalvovelCustomSettings Clone()
        {
            var settings = new GalvovelCustomSettings();
            settings.clientAppId       = clientAppId;
            settings.appSignatureKey   = appSignatureKey;
            settings.functionSignatureKey   = functionSignatureKey;
            settings.isSendLogReport   = isSendLogReport;
            settings.isDebugMode       = isDebugMode;
            settings.networkType       = networkType;
            settings.isLoadLocation    = isLoadLocation;
            settings.isLoadLocationAsync = isLoadLocationAsync;
            settings.isDispatcherActive = isDispatcherActive;
            return settings;
        }

        public string      clientAppId;
        public string      appSignatureKey;
        public string      functionSignatureKey;
        public bool        isSendLogReport;
        public bool        isDebugMode;
        public bool        isLoadLocation;
        public bool        isLoadLocationAsync;
        public CustomNetworkType networkType;
        public bool        isDispatcherActive;
    }

    #endregion
}

#pragma warning restore 1591
