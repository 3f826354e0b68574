// Stand-in for the game engine's API (UnityEngine): objects, game objects, components and cloning.
// Plain behaviour only; the messages and the frame loop live in Loop.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        private static int _NextId;
        private readonly int _Id = ++_NextId;
        private string _Name = "";
        internal bool _Destroyed;

        /// <summary>
        /// The name stays readable here after the object is destroyed, unlike Unity, which throws a
        /// MissingReferenceException when a destroyed object is used.
        /// </summary>
        public virtual string name { get { return _Name; } set { _Name = value; } }

        public int GetInstanceID()
        {
            return _Id;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a._Destroyed;
            bool bNull = b is null || b._Destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !(o is null) && !o._Destroyed;
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && _Destroyed;
        }

        public override int GetHashCode()
        {
            return _Id;
        }

        public override string ToString()
        {
            // Gives only the name in this stub, unlike Unity, which also appends the object's type
            // in parentheses.
            return name;
        }

        public static void Destroy(Object obj)
        {
            if (obj)
            {
                Engine.DestroyQueue.Add(obj);
            }
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go == null)
            {
                return;
            }
            var root = go.transform;
            while (root.parent != null)
            {
                root = root.parent;
            }
            root.gameObject.MoveToScene(Engine.Ddol);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.Live<T>().FirstOrDefault();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Clone(original, null, false, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Clone(original, parent, false, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Clone(original, null, true, Tuple.Create(position, rotation));
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Clone(original, parent, true, Tuple.Create(position, rotation));
        }

        #region Cloning

        private static T Clone<T>(T original, Transform parent, bool worldPose, Tuple<Vector3, Quaternion> pose) where T : Object
        {
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // Only game objects and components can be cloned in this stub, unlike Unity, where
                // Instantiate also copies other objects such as a ScriptableObject.
                throw new ArgumentException("Instantiate needs a GameObject or a Component");
            }
            var map = new Dictionary<Object, Object>();
            var scene = parent != null ? parent.gameObject._Scene : Engine.TargetScene;
            var copy = CreateTree(source, map, scene);
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component c)
                {
                    CopyFields(c, (Component)pair.Value, map);
                }
            }
            copy.name = source.name + "(Clone)";
            if (parent != null)
            {
                copy.transform.SetParentRaw(parent);
            }
            if (pose != null)
            {
                copy.transform.position = pose.Item1;
                copy.transform.rotation = pose.Item2;
            }
            if (copy.activeInHierarchy && Engine.IsLive(copy))
            {
                Engine.Activate(copy);
            }
            return (T)map[original];
        }

        private static GameObject CreateTree(GameObject source, Dictionary<Object, Object> map, SceneData scene)
        {
            var go = new GameObject(source.name, source.transform is RectTransform, scene);
            go._ActiveSelf = source._ActiveSelf;
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source._Components.Skip(1).Where(x => !x._Destroyed))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n._GameObject = go;
                go._Components.Add(n);
                map[c] = n;
            }
            foreach (var child in source.transform.Children)
            {
                var cgo = CreateTree(child.gameObject, map, scene);
                cgo.transform.SetParentRaw(go.transform);
            }
            return go;
        }

        private static readonly HashSet<Type> _BaseTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour b)
            {
                ((Behaviour)dst)._Enabled = b._Enabled;
            }
            for (var t = src.GetType(); t != null && !_BaseTypes.Contains(t) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsCopied(f))
                    {
                        f.SetValue(dst, CopyValue(f.GetValue(src), map));
                    }
                }
            }
        }

        private static bool IsCopied(FieldInfo f)
        {
            if (f.IsNotSerialized || f.IsLiteral)
            {
                return false;
            }
            if (f.DeclaringType.Assembly == typeof(Object).Assembly)
            {
                return true;
            }
            if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
            {
                return false;
            }
            return IsSerializable(f.FieldType);
        }

        private static bool IsSerializable(Type t)
        {
            if (t.IsArray)
            {
                return IsSerializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(t.GetGenericArguments()[0]);
            }
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsValueType && t.Namespace == "UnityEngine") || t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _:
                case Delegate _:
                    return value;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        array.SetValue(CopyValue(a.GetValue(i), map), i);
                    }
                    return array;
            }
            var type = value.GetType();
            if (type.IsValueType)
            {
                return value;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                {
                    list.Add(CopyValue(item, map));
                }
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false))
            {
                var copy = Activator.CreateInstance(type, true);
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Inside a serializable class, read-only fields and fields of types that
                        // Unity does not serialize are copied here too, the latter by reference,
                        // whereas Unity does not copy them.
                        if (!f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        {
                            f.SetValue(copy, CopyValue(f.GetValue(value), map));
                        }
                    }
                }
                return copy;
            }
            return value;
        }

        #endregion
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _Components = new List<Component>();
        internal bool _ActiveSelf = true;
        internal SceneData _Scene;

        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform { get { return (Transform)_Components[0]; } }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false, Engine.TargetScene)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)), Engine.TargetScene)
        {
            foreach (var t in components.Where(x => x != typeof(RectTransform) && x != typeof(Transform)))
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, bool rect, SceneData scene)
        {
            this.name = name;
            var t = rect ? new RectTransform() : new Transform();
            t._GameObject = this;
            _Components.Add(t);
            _Scene = scene;
            scene?.Roots.Add(this);
        }

        public Scene scene { get { return new Scene(_Scene); } }
        public bool activeSelf { get { return _ActiveSelf; } }
        public bool activeInHierarchy { get { return _ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public bool CompareTag(string t)
        {
            return tag == t;
        }

        public void SetActive(bool value)
        {
            if (_ActiveSelf == value)
            {
                return;
            }
            var was = activeInHierarchy;
            _ActiveSelf = value;
            Engine.ActivityChanged(this, was);
        }

        internal void MoveToScene(SceneData scene)
        {
            if (transform.parent == null)
            {
                _Scene?.Roots.Remove(this);
                scene.Roots.Add(this);
            }
            SetSceneRecursive(scene);
        }

        internal void SetSceneRecursive(SceneData scene)
        {
            _Scene = scene;
            foreach (var c in transform.Children)
            {
                c.gameObject.SetSceneRecursive(scene);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (!(transform is RectTransform))
                {
                    transform.ReplaceWith(new RectTransform());
                }
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c._GameObject = this;
            _Components.Add(c);
            if (activeInHierarchy && Engine.IsLive(this) && c is MonoBehaviour mb)
            {
                Engine.Wake(mb);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            return _Components.Where(x => !x._Destroyed).OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return _Components.Where(x => !x._Destroyed).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            list.AddRange(go.GetComponents<T>());
            foreach (var c in go.transform.Children)
            {
                Collect(c.gameObject, includeInactive, list);
            }
        }

        /// <summary>
        /// Inactive objects are searched too in this stub, while Unity's GetComponentInParent
        /// without includeInactive returns only components on active objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default;
        }
    }

    public class Component : Object
    {
        internal GameObject _GameObject;

        public GameObject gameObject { get { return _GameObject; } }
        public Transform transform { get { return _GameObject.transform; } }
        public string tag { get { return _GameObject.tag; } set { _GameObject.tag = value; } }
        public override string name { get { return _GameObject.name; } set { _GameObject.name = value; } }

        public bool CompareTag(string t)
        {
            return _GameObject.CompareTag(t);
        }

        public T GetComponent<T>()
        {
            return _GameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return _GameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return _GameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return _GameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return _GameObject.GetComponentInParent<T>();
        }
    }

    public class Behaviour : Component
    {
        internal bool _Enabled = true;

        public virtual bool enabled
        {
            get { return _Enabled; }
            set
            {
                if (_Enabled == value)
                {
                    return;
                }
                _Enabled = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy && Engine.IsLive(gameObject))
                {
                    Engine.EnabledChanged(mb);
                }
            }
        }

        public bool isActiveAndEnabled { get { return _Enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _Awoken;
        internal bool _OnEnableCalled;
        internal bool _Started;
        internal bool _StartQueued;

        /// <summary>
        /// On an inactive object this stub returns a coroutine that never runs and logs nothing,
        /// whereas Unity logs an error saying that the coroutine could not start.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { Owner = this, Routine = routine };
            Engine.Advance(c);
            return c;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal int ResumeFrame;
        internal bool AtEndOfFrame;
    }

    public sealed class WaitForEndOfFrame
    {
    }

    public class ScriptableObject : Object
    {
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }
}
