/*
 * Unity asset type holding serialized server keys, a network backend choice and boolean switches,
 * all true by default.
 */
using UnityEngine;

namespace GALVOVEL.CustomScriptableObject
{
    /// <summary>
    /// Unity serializes enum fields by ordinal, so reordering these members changes what saved
    /// assets select.
    /// </summary>
    public enum CustomNetworkType
    {
        UNITY_WEB_REQUEST,
        HTTP_CLIENT
    }

    public class GalvovelCustomSettingsScriptableObject : ScriptableObject
    {
        [Header("Server Settings")]
        public string clientAppId;
        public string appSignatureKey;

        public string functionSignatureKey;
        public CustomNetworkType networkType;

        /// <summary>
        /// These defaults apply only to newly created assets; existing assets keep their saved
        /// values.
        /// </summary>
        public bool isSendLogReport = true;

        public bool isDebugMode = true;

        public bool isLoadLocation = true;

        public bool isLoadLocationAsync = true;

        public bool isDispatcherActive = true;
    }
}
