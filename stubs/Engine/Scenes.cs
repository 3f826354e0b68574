// Stand-in for the game engine's API (UnityEngine.SceneManagement): scenes registered by the host in build
// order, loaded and unloaded on the next frame. Plain behaviour only.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Scene loads and unloads are only queued in Engine.Ops for the engine to finish later, and
    /// only Complete sets isDone and fires completed.
    /// </summary>
    public class AsyncOperation
    {
        public bool isDone { get; private set; }
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            isDone = true;
            completed?.Invoke(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive,
    }

    public struct Scene
    {
        internal readonly SceneData _Data;

        internal Scene(SceneData data)
        {
            _Data = data;
        }

        public string name { get { return _Data?.Name; } }
        public int buildIndex { get { return _Data?.BuildIndex ?? -1; } }
    }

    public static class SceneManager
    {
        public static int sceneCount { get { return Engine.Scenes.Count; } }

        public static Scene GetActiveScene()
        {
            return new Scene(Engine.Active);
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(Engine.Scenes.FirstOrDefault(x => x.Name == name));
        }

        public static void LoadScene(int index)
        {
            LoadSceneAsync(Engine.Registered[index].name, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (Engine.Registered.All(x => x.name != name))
            {
                Debug.LogError($"Scene '{name}' is not in the build");
                return null;
            }
            var op = new AsyncOperation();
            Engine.Ops.Add((null, mode == LoadSceneMode.Single, op, name));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string name)
        {
            var scene = Engine.Scenes.FirstOrDefault(x => x.Name == name);
            if (scene == null)
            {
                return null;
            }
            var op = new AsyncOperation();
            Engine.Ops.Add((scene, false, op, name));
            return op;
        }
    }
}
