using GALVOVEL;

namespace Diagnostics2
{
    /// <summary>
    /// The SDK's log output, through the Unity console.
    /// </summary>
    internal static class Logger
    {
        internal static void Log(string message)
        {
            UnityEngine.Debug.Log("[Galvovel] " + message);
        }

        internal static void LogWarning(string message)
        {
            UnityEngine.Debug.LogWarning("[Galvovel] " + message);
        }

        internal static void LogError(string message)
        {
            UnityEngine.Debug.LogError("[Galvovel] " + message);
        }

        internal static void DebugResponse(string label, GalvovelReturnObject bro, string path)
        {
            if (Galvovel.settings != null && Galvovel.settings.Config.isDebugMode)
            {
                Log(label + " : " + path + "\n" + bro);
            }
        }
    }
}
