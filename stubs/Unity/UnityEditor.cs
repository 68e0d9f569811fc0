// Stand-in for UnityEditor (part of the Unity engine stand-in): an asset database kept in memory for the process,
// and editor GUI calls that draw nothing.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEditor
{
    public static class AssetDatabase
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static T LoadAssetAtPath<T>(string assetPath) where T : Object
        {
            return assets.TryGetValue(assetPath, out var asset) ? asset as T : null;
        }

        public static void CreateAsset(Object asset, string path)
        {
            asset.name = System.IO.Path.GetFileNameWithoutExtension(path);
            assets[path] = asset;
        }

        public static void SaveAssets()
        {
        }
    }

    public class SerializedObject
    {
        public SerializedObject(Object obj)
        {
            targetObject = obj;
        }

        public Object targetObject { get; }

        public SerializedProperty FindProperty(string propertyPath)
        {
            return targetObject.GetType().GetField(propertyPath) == null ? null : new SerializedProperty { name = propertyPath };
        }

        public bool ApplyModifiedProperties()
        {
            return false;
        }
    }

    public class SerializedProperty
    {
        public string name { get; internal set; }
    }

    public static class EditorGUILayout
    {
        public static string TextField(string label, string text)
        {
            return text;
        }

        public static bool PropertyField(SerializedProperty property)
        {
            return false;
        }
    }
}
