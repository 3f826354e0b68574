// Stand-in for the game engine's API (UnityEngine): the messages sent to scripts, the fixed 1/60 s frame
// loop, Time, Input and Resources, and the Host calls with which the example and tests play the engine's part.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        public string Name;
        public int BuildIndex = -1;
        public bool Loaded;
        public bool IsPrefab;
        public readonly List<GameObject> Roots = new List<GameObject>();
    }

    internal static class Engine
    {
        public static readonly List<SceneData> Scenes = new List<SceneData>();
        public static SceneData Ddol;
        public static SceneData Prefabs;
        public static SceneData Active;
        public static SceneData Building;
        public static readonly List<Object> DestroyQueue = new List<Object>();
        public static readonly List<(SceneData scene, bool single, AsyncOperation op, string name)> Ops = new List<(SceneData, bool, AsyncOperation, string)>();
        public static readonly List<(string name, Action build)> Registered = new List<(string, Action)>();
        public static readonly Dictionary<string, Object> Resources = new Dictionary<string, Object>();
        public static readonly List<MonoBehaviour> PendingStart = new List<MonoBehaviour>();
        public static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo> _Methods = new Dictionary<(Type, string), MethodInfo>();

        static Engine()
        {
            Clear();
        }

        public static void Clear()
        {
            Scenes.Clear();
            Ddol = new SceneData { Name = "DontDestroyOnLoad", Loaded = true };
            Prefabs = new SceneData { Name = "Prefabs", IsPrefab = true };
            Active = null;
            Building = null;
            DestroyQueue.Clear();
            Ops.Clear();
            Registered.Clear();
            Resources.Clear();
            PendingStart.Clear();
            Coroutines.Clear();
        }

        public static SceneData TargetScene { get { return Building ?? Active ?? Prefabs; } }

        public static bool IsLive(GameObject go)
        {
            return !go._Destroyed && go._Scene != null && go._Scene.Loaded && !go._Scene.IsPrefab;
        }

        public static IEnumerable<T> Live<T>()
        {
            foreach (var scene in new[] { Ddol }.Concat(Scenes).ToList())
            {
                foreach (var root in scene.Roots.ToList())
                {
                    foreach (var c in Walk<T>(root))
                    {
                        yield return c;
                    }
                }
            }
        }

        private static IEnumerable<T> Walk<T>(GameObject go)
        {
            if (!go._ActiveSelf || go._Destroyed || !IsLive(go))
            {
                yield break;
            }
            foreach (var c in go.GetComponents<T>())
            {
                yield return c;
            }
            foreach (var child in go.transform.Children.ToList())
            {
                foreach (var c in Walk<T>(child.gameObject))
                {
                    yield return c;
                }
            }
        }

        #region Messages

        private static MethodInfo Find(Type type, string message)
        {
            if (!_Methods.TryGetValue((type, message), out var m))
            {
                for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == message && x.GetParameters().Length <= 1);
                }
                _Methods[(type, message)] = m;
            }
            return m;
        }

        public static void Invoke(MonoBehaviour mb, string message, object arg = null)
        {
            var m = Find(mb.GetType(), message);
            if (m == null || mb._Destroyed)
            {
                return;
            }
            try
            {
                m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Host.Errors.Add(e.InnerException);
                // A throwing message is recorded in Host.Errors and written to standard error
                // here; as in Unity, the remaining scripts still get their messages.
                Console.Error.WriteLine($"{mb.GetType().Name}.{message}: {e.InnerException}");
            }
        }

        public static void Send(GameObject go, string message, object arg)
        {
            if (!IsLive(go) || !go.activeInHierarchy)
            {
                return;
            }
            foreach (var mb in go.GetComponents<MonoBehaviour>())
            {
                Invoke(mb, message, arg);
            }
        }

        public static void Broadcast(string message, object arg = null, bool startedOnly = true)
        {
            foreach (var mb in Live<MonoBehaviour>().ToList())
            {
                if (!mb._Destroyed && mb._Enabled && (mb._Started || !startedOnly) && mb.gameObject.activeInHierarchy)
                {
                    Invoke(mb, message, arg);
                }
            }
        }

        public static void Wake(MonoBehaviour mb)
        {
            if (!mb._Awoken)
            {
                mb._Awoken = true;
                Invoke(mb, "Awake");
            }
            if (mb._Enabled && !mb._OnEnableCalled && !mb._Destroyed && mb.gameObject.activeInHierarchy)
            {
                mb._OnEnableCalled = true;
                Invoke(mb, "OnEnable");
                if (!mb._Started && !mb._StartQueued)
                {
                    mb._StartQueued = true;
                    PendingStart.Add(mb);
                }
            }
        }

        public static void Activate(GameObject go)
        {
            foreach (var mb in go.GetComponents<MonoBehaviour>())
            {
                Wake(mb);
            }
            foreach (var child in go.transform.Children.ToList())
            {
                if (child.gameObject._ActiveSelf)
                {
                    Activate(child.gameObject);
                }
            }
        }

        private static void Deactivate(GameObject go)
        {
            foreach (var mb in go.GetComponents<MonoBehaviour>())
            {
                Disable(mb);
            }
            foreach (var child in go.transform.Children.ToList())
            {
                Deactivate(child.gameObject);
            }
        }

        private static void Disable(MonoBehaviour mb)
        {
            if (mb._OnEnableCalled)
            {
                mb._OnEnableCalled = false;
                Invoke(mb, "OnDisable");
            }
        }

        public static void ActivityChanged(GameObject go, bool was)
        {
            if (!IsLive(go) || was == go.activeInHierarchy)
            {
                return;
            }
            if (was)
            {
                Deactivate(go);
            }
            else
            {
                Activate(go);
            }
        }

        public static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb._Enabled)
            {
                Wake(mb);
            }
            else
            {
                Disable(mb);
            }
        }

        public static void RunStarts()
        {
            while (PendingStart.Count > 0)
            {
                var list = PendingStart.ToList();
                PendingStart.Clear();
                foreach (var mb in list)
                {
                    mb._StartQueued = false;
                    if (!mb._Destroyed && !mb._Started && mb._Enabled && mb.gameObject.activeInHierarchy && IsLive(mb.gameObject))
                    {
                        mb._Started = true;
                        Invoke(mb, "Start");
                    }
                }
            }
        }

        #endregion

        #region Destroy

        public static void DestroyNow(Object obj)
        {
            if (obj is null || obj._Destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (IsLive(go) && go.activeInHierarchy)
                {
                    Deactivate(go);
                }
                SendDestroy(go);
                var t = go.transform;
                if (t.parent != null)
                {
                    t.parent.Children.Remove(t);
                }
                else
                {
                    go._Scene?.Roots.Remove(go);
                }
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    if (mb._Awoken)
                    {
                        Invoke(mb, "OnDestroy");
                    }
                }
                c._Destroyed = true;
                c.gameObject._Components.Remove(c);
            }
            else
            {
                obj._Destroyed = true;
            }
        }

        private static void SendDestroy(GameObject go)
        {
            foreach (var mb in go.GetComponents<MonoBehaviour>())
            {
                if (mb._Awoken)
                {
                    Invoke(mb, "OnDestroy");
                }
            }
            foreach (var child in go.transform.Children.ToList())
            {
                SendDestroy(child.gameObject);
            }
            go._Components.ForEach(x => x._Destroyed = true);
            go._Destroyed = true;
        }

        #endregion

        #region Scenes

        public static void Load(string name, int index, bool single)
        {
            if (single)
            {
                foreach (var scene in Scenes.ToList())
                {
                    Unload(scene);
                }
            }
            var data = new SceneData { Name = name, BuildIndex = index };
            Building = data;
            try
            {
                Registered[index].build();
            }
            finally
            {
                Building = null;
            }
            data.Loaded = true;
            Scenes.Add(data);
            if (single || Active == null)
            {
                Active = data;
            }
            foreach (var root in data.Roots.ToList())
            {
                if (root._ActiveSelf && !root._Destroyed)
                {
                    Activate(root);
                }
            }
        }

        public static void Unload(SceneData scene)
        {
            foreach (var root in scene.Roots.ToList())
            {
                DestroyNow(root);
            }
            scene.Loaded = false;
            Scenes.Remove(scene);
            if (Active == scene)
            {
                Active = Scenes.FirstOrDefault();
            }
        }

        private static void RunOps()
        {
            var ops = Ops.ToList();
            Ops.Clear();
            foreach (var op in ops)
            {
                if (op.scene != null)
                {
                    if (op.scene.Loaded)
                    {
                        Unload(op.scene);
                    }
                }
                else
                {
                    Load(op.name, Registered.FindIndex(x => x.name == op.name), op.single);
                }
                op.op?.Complete();
            }
        }

        #endregion

        #region Frame

        public static void Advance(Coroutine c)
        {
            Coroutines.Remove(c);
            if (c.Owner._Destroyed || !c.Owner.gameObject.activeInHierarchy || !c.Routine.MoveNext())
            {
                return;
            }
            // Every yielded value other than WaitForEndOfFrame, even a WaitForSeconds or another
            // coroutine, resumes on the next frame in this stub, whereas Unity waits for that time
            // to pass or for that coroutine to finish.
            c.AtEndOfFrame = c.Routine.Current is WaitForEndOfFrame;
            c.ResumeFrame = Time.frameCount + 1;
            Coroutines.Add(c);
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in Coroutines.ToList())
            {
                if (c.AtEndOfFrame == endOfFrame && (endOfFrame || Time.frameCount >= c.ResumeFrame))
                {
                    Advance(c);
                }
            }
        }

        public static void Frame()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            Input.BeginFrame();
            RunOps();
            RunStarts();
            // FixedUpdate runs exactly once per frame in this stub, while Unity runs it zero or
            // more times a frame, depending on the time that has passed.
            Broadcast("FixedUpdate");
            Physics2D.Step();
            RunStarts();
            Broadcast("Update");
            RunCoroutines(false);
            UniRx.FrameScheduler.Tick();
            LeanTween.Tick();
            Broadcast("LateUpdate");
            GUI.BeginFrame();
            Broadcast("OnGUI");
            UI.Graphic.RebuildDirty();
            RunCoroutines(true);
            while (DestroyQueue.Count > 0)
            {
                var list = DestroyQueue.ToList();
                DestroyQueue.Clear();
                list.ForEach(DestroyNow);
            }
        }

        #endregion
    }

    public static class Time
    {
        /// <summary>
        /// Each frame counts as exactly 1/60 s in this stub, while Unity measures the real frame
        /// time; fixedDeltaTime is likewise fixed and read-only here, whereas Unity's can be set.
        /// </summary>
        public static float deltaTime { get { return 1f / 60f; } }
        public static float fixedDeltaTime { get { return 1f / 60f; } }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Input
    {
        private static bool _Pressed;
        private static bool _WasPressed;
        private static Vector3 _Position;

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get; private set; }

        internal static void Set(Vector2 position, bool pressed)
        {
            _Position = position;
            _Pressed = pressed;
        }

        internal static void BeginFrame()
        {
            mousePosition = _Position;
            Down = _Pressed && !_WasPressed;
            Up = !_Pressed && _WasPressed;
            _WasPressed = _Pressed;
        }

        private static bool Down;
        private static bool Up;

        /// <summary>
        /// Only button 0 has state in this stub; the other buttons always read as up, while Unity
        /// also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && Down;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && _WasPressed;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && Up;
        }

        internal static void Reset()
        {
            _Pressed = _WasPressed = Down = Up = false;
            _Position = mousePosition = Vector3.zero;
        }
    }

    public static class Resources
    {
        private static readonly JsonSerializerOptions _Options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// Reads files from a Resources folder beside the program rather than from built assets. A
        /// ScriptableObject type is filled from JSON by its fields and anything else becomes a
        /// TextAsset, so asking for another type, such as a GameObject, gives null, while Unity
        /// loads any asset type.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            if (!Engine.Resources.TryGetValue(path, out var obj))
            {
                var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
                var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
                if (file == null)
                {
                    return null;
                }
                var text = File.ReadAllText(file);
                obj = typeof(ScriptableObject).IsAssignableFrom(typeof(T))
                    ? (Object)JsonSerializer.Deserialize(text, typeof(T), _Options)
                    : new TextAsset { text = text };
                obj.name = Path.GetFileName(path);
                Engine.Resources[path] = obj;
            }
            return obj as T;
        }
    }

    /// <summary>
    /// The engine's side, played by the example and the tests: scenes, prefabs, frames, screen and pointer.
    /// </summary>
    public static class Host
    {
        public static readonly List<Exception> Errors = new List<Exception>();

        public static void RegisterScene(string name, Action build)
        {
            Engine.Registered.Add((name, build));
        }

        public static void RegisterResource(string path, Object obj)
        {
            Engine.Resources[path] = obj;
        }

        /// <summary>
        /// Objects made inside build are prefabs: outside every scene, they get no messages.
        /// </summary>
        public static void Prefabs(Action build)
        {
            Engine.Building = Engine.Prefabs;
            try
            {
                build();
            }
            finally
            {
                Engine.Building = null;
            }
        }

        public static void Start()
        {
            Engine.Load(Engine.Registered[0].name, 0, true);
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Engine.Frame();
            }
        }

        public static void Wait(float seconds)
        {
            Step(Mathf.CeilToInt(seconds * 60f - 0.001f));
        }

        public static void SetScreen(int width, int height)
        {
            Screen.Set(width, height);
        }

        public static void SetPointer(Vector2 screenPosition, bool pressed)
        {
            Input.Set(screenPosition, pressed);
        }

        public static void Pause(bool paused)
        {
            Engine.Broadcast("OnApplicationPause", paused, false);
        }

        public static bool Click(string name)
        {
            var button = Engine.Live<UI.Button>().FirstOrDefault(x => x.gameObject.name == name);
            return button != null && Click(button.gameObject);
        }

        public static bool Click(GameObject target)
        {
            return EventSystems.EventSystem.HostClick(target);
        }

        /// <summary>
        /// Every active object of the loaded scenes, the kept ones first, in hierarchy order.
        /// </summary>
        public static IEnumerable<GameObject> Objects()
        {
            return Engine.Live<Transform>().Select(x => x.gameObject).ToList();
        }

        public static void Reset()
        {
            foreach (var scene in Engine.Scenes.ToList())
            {
                Engine.Unload(scene);
            }
            foreach (var root in Engine.Ddol.Roots.ToList())
            {
                Engine.DestroyNow(root);
            }
            Engine.Clear();
            Errors.Clear();
            Time.time = 0f;
            Time.frameCount = 0;
            Input.Reset();
            Input.multiTouchEnabled = true;
            Debug.unityLogger.logEnabled = true;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Handheld.IsActivityIndicatorShown = false;
            Screen.Set(1080, 1920);
            Physics2D.Reset();
            UniRx.FrameScheduler.Reset();
            LeanTween.Reset();
            UI.Graphic.ResetDirty();
            IronSource.ResetStub();
            StubLog.Clear();
            UnityGame.Utility.Plugins.ResetStub();
        }
    }
}
