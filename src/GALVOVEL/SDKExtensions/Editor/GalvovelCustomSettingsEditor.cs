/*
 * Draws an editor settings panel for a settings asset stored at a fixed project path, creating and
 * saving the asset there if it is not found. The loaded asset is cached in a static field, so
 * later draws skip the lookup until that reference becomes null. Each draw wraps the asset in a
 * SerializedObject, shows a read-only version string, draws nine named properties and writes the
 * edits back.
 */
using GALVOVEL.CustomScriptableObject;
using UnityEditor;
using UnityEngine;

namespace GALVOVEL.SDKExtensions
{
    public static class GalvovelCustomSettingsEditorExtension
    {
        /// <summary>
        /// Unity's overloaded equality makes a destroyed asset compare equal to null, which sends
        /// the next draw back through the load-or-create path.
        /// </summary>
        private static GalvovelCustomSettingsScriptableObject customSettings;
        private static string assetDirectory = "Assets/GALVOVEL/Resources";
        /// <summary>
        /// Static field initializers run in text order, so assetDirectory is already set when this
        /// path is built.
        /// </summary>
        private static string assetPath = $"{assetDirectory}/GalvovelBaseSettings.asset";

        public static void DrawSettings()
        {
            if (customSettings == null)
            {
                // Load or create the instance
                customSettings = AssetDatabase.LoadAssetAtPath<GalvovelCustomSettingsScriptableObject>(assetPath);
                if (customSettings == null)
                {
                    // Create the asset at the specified path if it doesn't exist
                    if (!System.IO.Directory.Exists(assetDirectory))
                    {
                        // CreateAsset needs its target folder to exist, and this call also creates
                        // any missing parent folders.
                        System.IO.Directory.CreateDirectory(assetDirectory);
                    }
                    customSettings = ScriptableObject.CreateInstance<GalvovelCustomSettingsScriptableObject>();
                    AssetDatabase.CreateAsset(customSettings, assetPath);
                    // Writes the new asset to disk so the next LoadAssetAtPath finds it.
                    AssetDatabase.SaveAssets();
                }
            }

            if (customSettings != null)
            {
                // Draw fields for the settings
                SerializedObject serializedSettings = new SerializedObject(customSettings);
                // Each name must match a serialized field of the settings type for the property to
                // be found.
                SerializedProperty clientAppIdProp = serializedSettings.FindProperty("clientAppId");
                SerializedProperty appSignatureKeyProp = serializedSettings.FindProperty("appSignatureKey");
                SerializedProperty functionSignatureKeyProp = serializedSettings.FindProperty("functionSignatureKey");
                SerializedProperty isSendLogReportProp = serializedSettings.FindProperty("isSendLogReport");
                SerializedProperty isDebugModeProp = serializedSettings.FindProperty("isDebugMode");
                SerializedProperty isLoadLocationProp = serializedSettings.FindProperty("isLoadLocation");
                SerializedProperty isLoadLocationAsyncProp = serializedSettings.FindProperty("isLoadLocationAsync");
                SerializedProperty networkTypeProp = serializedSettings.FindProperty("networkType");
                SerializedProperty isDispatcherActiveProp = serializedSettings.FindProperty("isDispatcherActive");
                
                // The server string, when not empty, is prefixed with a dash: server "S" and
                // version "V" display as "S-V", otherwise only "V".
                var __version = Galvovel.__Version();
                if (!string.IsNullOrEmpty(Galvovel.__Server()))
                {
                    __version = $"{Galvovel.__Server()}-{Galvovel.__Version()}";
                }
                // Display SDK version as readonly
                GUI.enabled = false;
                EditorGUILayout.TextField("SDK Version", __version);
                // Re-enabling the GUI keeps the property fields below editable.
                GUI.enabled = true;
            
                EditorGUILayout.PropertyField(clientAppIdProp);
                EditorGUILayout.PropertyField(appSignatureKeyProp);
                EditorGUILayout.PropertyField(functionSignatureKeyProp);
                EditorGUILayout.PropertyField(isSendLogReportProp);
                EditorGUILayout.PropertyField(isDebugModeProp);
                EditorGUILayout.PropertyField(isLoadLocationProp);
                EditorGUILayout.PropertyField(isLoadLocationAsyncProp);
                EditorGUILayout.PropertyField(networkTypeProp);
                EditorGUILayout.PropertyField(isDispatcherActiveProp);

                // Without this call, edits made in the fields above would not reach the asset.
                serializedSettings.ApplyModifiedProperties();
            }
        }
    }
}
