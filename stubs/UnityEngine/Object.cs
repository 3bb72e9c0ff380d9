// Stand-in for the Unity engine, which is not rebuilt here: this file stands in for its object model
// (Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject) and for the life cycle
// that the engine drives by calling the scripts' own methods by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Marks a non-public field that Instantiate copies like a public one.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public int order { get; set; }
    }

    public class Object
    {
        internal bool m_destroyed;

        public virtual string name { get; set; }

        /// <summary>A destroyed object compares equal to null, as in the engine.</summary>
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.m_destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!(bool)a && !(bool)b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>Copies a GameObject's whole hierarchy under parent.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)(Object)GameObject.Clone((GameObject)(Object)original, parent);
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj && obj is GameObject gameObject && !EngineLoop.s_pendingDestroy.Contains(gameObject))
            {
                EngineLoop.s_pendingDestroy.Add(gameObject);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            ((GameObject)obj).DestroyNow();
        }

        /// <summary>No other scene is ever loaded, so every object is kept anyway.</summary>
        public static void DontDestroyOnLoad(Object target) { }

        /// <summary>The components of type T on objects active in the hierarchy.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return EngineLoop.s_components.Where(c => c.gameObject.m_live).OfType<T>().ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        /// <summary>Whether the object was last seen active in the hierarchy.</summary>
        internal bool m_live;

        public int layer;
        public Transform transform { get; }

        public GameObject(string name, params Type[] components)
            : this(name, components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform(), true)
        {
            foreach (Type type in components.Where(t => t != typeof(RectTransform)))
            {
                AddComponent(type);
            }
            UpdateActive();
        }

        private GameObject(string name, Transform transform, bool activeSelf)
        {
            this.name = name;
            m_activeSelf = activeSelf;
            this.transform = transform;
            Attach(transform);
            EngineLoop.s_objects.Add(this);
        }

        public bool activeSelf => m_activeSelf;

        public bool activeInHierarchy => m_activeSelf && !m_destroyed
            && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            m_activeSelf = value;
            UpdateActive();
        }

        /// <summary>Wakes, enables or disables the components of this object and its children whose
        /// activity in the hierarchy changed.</summary>
        internal void UpdateActive()
        {
            bool live = activeInHierarchy;
            if (live == m_live)
            {
                return;
            }
            m_live = live;
            foreach (Component component in m_components.ToArray())
            {
                component.UpdateLive();
            }
            foreach (Transform child in transform.m_children.ToArray())
            {
                child.gameObject.UpdateActive();
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component component = Attach((Component)Activator.CreateInstance(type, true));
            component.UpdateLive();
            return component;
        }

        private Component Attach(Component component)
        {
            component.gameObject = this;
            m_components.Add(component);
            EngineLoop.s_components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return m_components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return m_components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        /// <summary>Depth first, this object included; inactive objects only when asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return new T[0];
            }
            return GetComponents<T>().Concat(transform.m_children
                .SelectMany(child => child.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
        }

        /// <summary>Calls the method of that name, taking the argument, on each component.</summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component component in m_components.ToArray())
            {
                component.Call(methodName, value);
            }
        }

        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            // The copies are made inactive and stay so until every field is set, so that Awake and
            // OnEnable see them.
            GameObject copy = CopyTree(original, map);
            foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component))
            {
                for (Type type = pair.Key.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public
                        | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                        {
                            object value = field.GetValue(pair.Key);
                            // A reference into the original's hierarchy points at its counterpart.
                            if (value is Object obj && map.TryGetValue(obj, out Object counterpart))
                            {
                                value = counterpart;
                            }
                            field.SetValue(pair.Value, value);
                        }
                    }
                }
            }
            foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is GameObject && p.Value != copy))
            {
                ((GameObject)pair.Value).m_activeSelf = ((GameObject)pair.Key).m_activeSelf;
            }
            copy.name = original.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            copy.SetActive(original.m_activeSelf);
            return copy;
        }

        private static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name,
                (Transform)Activator.CreateInstance(original.transform.GetType()), false);
            copy.layer = original.layer;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component component in original.m_components.Where(c => !(c is Transform)))
            {
                map[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType(), true));
            }
            foreach (Transform child in original.transform.m_children)
            {
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        internal void DestroyNow()
        {
            if (m_destroyed)
            {
                return;
            }
            foreach (Transform child in transform.m_children.ToArray())
            {
                child.gameObject.DestroyNow();
            }
            m_destroyed = true;
            UpdateActive();
            foreach (Component component in m_components)
            {
                if (component.m_awoken)
                {
                    component.Call("OnDestroy");
                }
                component.m_destroyed = true;
                EngineLoop.s_components.Remove(component);
            }
            transform.SetParent(null, false);
            EngineLoop.s_objects.Remove(this);
        }
    }

    public class Component : Object
    {
        private static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

        internal bool m_awoken, m_live, m_started;
        /// <summary>The frame in which the component last became active and enabled.</summary>
        internal int m_liveSince;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        internal virtual bool IsEnabled => true;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        /// <summary>Awake once the object is first active; OnEnable and OnDisable as the component
        /// starts and stops being active and enabled.</summary>
        internal void UpdateLive()
        {
            if (gameObject.m_live && !m_awoken)
            {
                m_awoken = true;
                Call("Awake");
            }
            bool live = gameObject.m_live && IsEnabled;
            if (live == m_live)
            {
                return;
            }
            m_live = live;
            m_liveSince = EngineLoop.s_frame;
            Call(live ? "OnEnable" : "OnDisable");
        }

        /// <summary>Calls the script's own method of that name, private ones and those of its base
        /// classes too, where it has one.</summary>
        internal void Call(string method, params object[] args)
        {
            if (!s_methods.TryGetValue((GetType(), method), out MethodInfo found))
            {
                for (Type type = GetType(); found == null && type != typeof(Object); type = type.BaseType)
                {
                    found = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
                }
                s_methods[(GetType(), method)] = found;
            }
            found?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        private bool m_enabled = true;

        public bool enabled
        {
            get => m_enabled;
            set
            {
                m_enabled = value;
                UpdateLive();
            }
        }

        internal override bool IsEnabled => m_enabled;
    }

    public class MonoBehaviour : Behaviour { }

    /// <summary>
    /// The host's part of the engine: runs the frames and clears the scene.
    /// </summary>
    public static class EngineLoop
    {
        internal static readonly List<Component> s_components = new List<Component>();
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<GameObject> s_pendingDestroy = new List<GameObject>();
        internal static int s_frame;

        /// <summary>
        /// One frame: Start where due, Update, then the destroys of the frame. A component that became
        /// active during this frame is first started and updated in the next one.
        /// </summary>
        public static void RunFrame(float seconds)
        {
            ++s_frame;
            Time.deltaTime = seconds * Time.timeScale;
            InputSystem.InputSystem.Update();
            Component[] due = s_components.Where(c => c.m_live).ToArray();
            foreach (Component component in due)
            {
                if (component.m_live && !component.m_started && component.m_liveSince < s_frame)
                {
                    component.m_started = true;
                    component.Call("Start");
                }
            }
            foreach (Component component in due)
            {
                if (component.m_live && component.m_started && component.m_liveSince < s_frame)
                {
                    component.Call("Update");
                }
            }
            while (s_pendingDestroy.Count > 0)
            {
                GameObject obj = s_pendingDestroy[0];
                s_pendingDestroy.RemoveAt(0);
                obj.DestroyNow();
            }
        }

        /// <summary>Destroys every object, removes the input devices and restores the time scale.</summary>
        public static void Clear()
        {
            foreach (GameObject obj in s_objects.Where(o => o.transform.parent == null).ToArray())
            {
                obj.DestroyNow();
            }
            s_pendingDestroy.Clear();
            InputSystem.InputSystem.Clear();
            Time.timeScale = 1f;
        }
    }
}
