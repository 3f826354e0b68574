// Stand-in for the game engine's API (UnityEngine): attributes, Debug, Application, Screen, quality, device settings and the Android bridge. Plain code, not the engine.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Attributes here only carry their values, and settings are plain static properties that the
    /// host or game may change; nothing reaches a device or platform.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min;
        public readonly float max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }

    public sealed class Logger
    {
        public bool logEnabled { get; set; } = true;
    }

    // Logs go to the console only while unityLogger.logEnabled is true.
    public static class Debug
    {
        public static Logger unityLogger { get; } = new Logger();

        public static void Log(object message)
        {
            if (unityLogger.logEnabled)
            {
                Console.WriteLine(message);
            }
        }

        public static void LogError(object message)
        {
            if (unityLogger.logEnabled)
            {
                Console.Error.WriteLine(message);
            }
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork,
    }

    public static class Application
    {
        // GAME_DATA_PATH, read on each access; else a "data" folder beside the program. The folder is created.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(AppContext.BaseDirectory, "data");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// In Unity, internetReachability and productName are read-only, but this stub lets code
        /// assign them.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string productName { get; set; } = "Game";
        public static int targetFrameRate { get; set; } = -1;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static bool fullScreen { get; set; } = true;

        internal static void Set(int w, int h)
        {
            width = w;
            height = h;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public enum AndroidActivityIndicatorStyle
    {
        DontShow = -1,
        Large = 0,
        InversedLarge = 1,
        Small = 2,
        InversedSmall = 3,
    }

    public static class Handheld
    {
        public static bool IsActivityIndicatorShown { get; internal set; }
        internal static AndroidActivityIndicatorStyle ActivityIndicatorStyle { get; set; } = AndroidActivityIndicatorStyle.DontShow;

        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style)
        {
            ActivityIndicatorStyle = style;
        }

        /// <summary>
        /// Unity shows a platform spinner here, but this stub only sets IsActivityIndicatorShown, a
        /// flag that Unity does not have.
        /// </summary>
        public static void StartActivityIndicator()
        {
            IsActivityIndicatorShown = true;
        }

        public static void StopActivityIndicator()
        {
            IsActivityIndicatorShown = false;
        }
    }

    public enum SystemLanguage
    {
        Chinese,
        English,
        Japanese,
        Korean,
        ChineseSimplified,
        ChineseTraditional,
        Unknown,
    }

    public delegate void AndroidJavaRunnable();

    // No Java behind it: calls do nothing; an AndroidJavaObject result is a new empty bridge object, others the default.
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public void Call(string methodName, params object[] args)
        {
        }

        public T CallStatic<T>(string methodName, params object[] args) => Result<T>();
        public T Get<T>(string fieldName) => Result<T>();
        public T GetStatic<T>(string fieldName) => Result<T>();

        public void Dispose()
        {
        }

        private static T Result<T>()
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(string.Empty) : default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
