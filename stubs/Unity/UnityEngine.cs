// Stand-in for the Unity engine (a host program, not rebuilt): the UnityEngine members the SDK uses, so that its code
// runs in a plain .NET process. The host (a test or the example) plays Unity's player loop by calling HostLoop.RunFrame().
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static void Destroy(Object target)
        {
            if (target is GameObject gameObject)
            {
                foreach (var component in gameObject.components)
                {
                    HostLoop.behaviours.Remove(component as MonoBehaviour);
                }
            }
            else if (target is MonoBehaviour behaviour)
            {
                HostLoop.behaviours.Remove(behaviour);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<IEnumerator> coroutines = new List<IEnumerator>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // as in Unity, the coroutine runs up to its first yield at once
            if (routine.MoveNext())
            {
                coroutines.Add(routine);
            }

            return new Coroutine();
        }

        public void StopAllCoroutines()
        {
            coroutines.Clear();
        }
    }

    public sealed class Coroutine
    {
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject()
        {
            name = "New Game Object";
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                HostLoop.behaviours.Add(behaviour);
            }

            HostLoop.Message(component, "Awake");
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    public class CustomYieldInstruction
    {
        public virtual bool keepWaiting => false;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => !predicate();
    }

    public class AsyncOperation
    {
        public virtual bool isDone => true;
    }

    /// <summary>
    /// The host's part of Unity's player loop: one RunFrame() is one frame (Update() of each live MonoBehaviour,
    /// then one step of each coroutine whose yield instruction is done).
    /// </summary>
    public static class HostLoop
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

        internal static void Message(object target, string method)
        {
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)
                ?.Invoke(target, null);
        }

        public static void RunFrame()
        {
            foreach (var behaviour in behaviours.ToArray())
            {
                if (behaviour.enabled)
                {
                    Message(behaviour, "Update");
                }
            }

            foreach (var behaviour in behaviours.ToArray())
            {
                foreach (var routine in behaviour.coroutines.ToArray())
                {
                    var waiting = routine.Current is CustomYieldInstruction instruction && instruction.keepWaiting
                                  || routine.Current is AsyncOperation operation && !operation.isDone;
                    if (!waiting && !routine.MoveNext())
                    {
                        behaviour.coroutines.Remove(routine);
                    }
                }
            }
        }

        /// <summary>Runs frames until done() is true or the time is out; returns done().</summary>
        public static bool RunUntil(Func<bool> done, int timeoutMilliseconds = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            while (!done() && DateTime.UtcNow < end)
            {
                RunFrame();
                System.Threading.Thread.Sleep(1);
            }

            return done();
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }

    public static class GUI
    {
        public static bool enabled { get; set; } = true;
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
    }

    public static class Application
    {
        public static RuntimePlatform platform =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer :
            RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        public static string identifier => "com.standin." + (Assembly.GetEntryAssembly()?.GetName().Name ?? "app");

        public static string persistentDataPath
        {
            get
            {
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "unity3d", identifier);
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel => Environment.MachineName;

        public static string deviceUniqueIdentifier =>
            File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;

        public static string operatingSystem => RuntimeInformation.OSDescription;
    }

    public static class Resources
    {
        /// <summary>Finds an asset that AssetDatabase.CreateAsset stored under a Resources folder.</summary>
        public static T Load<T>(string path) where T : Object
        {
            return UnityEditor.AssetDatabase.assets
                .Where(asset => asset.Key.Contains("/Resources/" + path + ".") || asset.Key.StartsWith("Resources/" + path + "."))
                .Select(asset => asset.Value).OfType<T>().FirstOrDefault();
        }
    }

    /// <summary>No Java VM runs here: every Android call throws, as it would off Android.</summary>
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new PlatformNotSupportedException("No Java VM here: " + className);
        }

        public T Call<T>(string methodName, params object[] args) => throw new PlatformNotSupportedException();

        public T CallStatic<T>(string methodName, params object[] args) => throw new PlatformNotSupportedException();

        public T GetStatic<T>(string fieldName) => throw new PlatformNotSupportedException();
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
