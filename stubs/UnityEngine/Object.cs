// Stand-in for Unity's object model: Object (identity, Destroy, Instantiate, Find), GameObject,
// Component, Behaviour, MonoBehaviour (messages, coroutines) and ScriptableObject. The lifecycle
// itself is driven by Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;
        string m_name;

        public virtual string name { get { return m_name; } set { m_name = value; } }

        /// <summary>
        /// As in Unity, a destroyed object equals null and is false as a bool.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.m_destroyed;
            bool bNull = b is null || b.m_destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        /// <summary>
        /// Compares references only, so a destroyed object is not Equals to null here, unlike
        /// Unity, whose Equals treats a destroyed object as null just as == does.
        /// </summary>
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                Engine.s_destroyQueue.Add(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // Moves the root of the object's hierarchy whether or not the object is that root;
            // Unity applies DontDestroyOnLoad only to root objects or components on them.
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.m_scene = Engine.DontDestroyScene;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // An original that is neither a GameObject nor a Component, such as a
            // ScriptableObject, fails this cast with InvalidCastException, whereas Unity clones
            // it.
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject copy = Engine.Clone(source, parent);
            if (original is GameObject)
            {
                return (T)(Object)copy;
            }
            return (T)(Object)copy.m_components[source.m_components.IndexOf((Component)(Object)original)];
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Only components on live, active objects are collected, so asking for GameObject or
            // for a ScriptableObject type gives an empty array here, unlike Unity, which finds
            // those too.
            List<T> found = new List<T>();
            foreach (GameObject go in Engine.s_objects)
            {
                if (!go.m_destroyed && go.activeInHierarchy)
                {
                    foreach (Component c in go.m_components)
                    {
                        if (c is T t && !c.m_destroyed)
                        {
                            found.Add(t);
                        }
                    }
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// Gives the bare name, unlike Unity, whose ToString adds the type in parentheses after the
        /// name.
        /// </summary>
        public override string ToString() { return name; }

        internal object MemberwiseCloneInternal() { return MemberwiseClone(); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        /// <summary>
        /// Meaningful on a root: the build index of its scene, or DontDestroyScene, or PrefabScene.
        /// </summary>
        internal int m_scene;
        Transform m_transform;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        /// <summary>
        /// As in Unity, a RectTransform among the components takes the place of the Transform.
        /// </summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            m_transform = rect ? new RectTransform() : new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            m_scene = Engine.NewObjectScene;
            Engine.s_objects.Add(this);
            foreach (Type t in components)
            {
                if (t != typeof(RectTransform))
                {
                    AddComponent(t);
                }
            }
        }

        public Transform transform { get { return m_transform; } }
        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_activeSelf || m_destroyed)
                {
                    return false;
                }
                Transform p = m_transform.m_parent;
                return p == null ? m_scene != Engine.PrefabScene : p.gameObject.activeInHierarchy;
            }
        }

        internal int SceneIndex { get { return transform.root.gameObject.m_scene; } }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            if (!value)
            {
                m_activeSelf = false;
                if (was)
                {
                    Engine.Deactivate(this);
                }
                return;
            }
            m_activeSelf = true;
            if (!was && activeInHierarchy)
            {
                Engine.Activate(this);
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            if (c is MonoBehaviour mb && activeInHierarchy && !Engine.s_building)
            {
                Engine.Wake(mb);
            }
            return c;
        }

        public T GetComponent<T>() { return m_transform.GetComponent<T>(); }
        public T GetComponentInParent<T>() { return m_transform.GetComponentInParent<T>(); }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }

        public T GetComponent<T>()
        {
            foreach (Component c in m_gameObject.m_components)
            {
                if (c is T t && !c.m_destroyed)
                {
                    return t;
                }
            }
            return default;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    T c = t.GetComponent<T>();
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return default;
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default;
        }

        /// <summary>
        /// Depth first, this object first; inactive objects only when asked.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (includeInactive || t.gameObject.activeInHierarchy)
            {
                foreach (Component c in t.gameObject.m_components)
                {
                    if (c is T item && !c.m_destroyed)
                    {
                        found.Add(item);
                    }
                }
            }
            foreach (Transform child in t.m_children)
            {
                Collect(child, includeInactive, found);
            }
        }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value)
                {
                    return;
                }
                m_enabled = value;
                if (this is MonoBehaviour mb)
                {
                    Engine.EnabledChanged(mb);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_onEnabled;
        internal bool m_started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine(this, routine);
            Engine.s_coroutines.Add(c);
            Engine.Step(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            Engine.s_coroutines.Remove(routine);
        }

        /// <summary>
        /// Calls the method of that name whatever its access; false when this script has none.
        /// </summary>
        internal bool Send(string message, params object[] args)
        {
            MethodInfo m = Engine.FindMessage(GetType(), message, args.Length);
            if (m == null)
            {
                return false;
            }
            ParameterInfo[] ps = m.GetParameters();
            object[] call = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                call[i] = i < args.Length ? Engine.Convert(args[i], ps[i].ParameterType) : (ps[i].HasDefaultValue ? ps[i].DefaultValue : null);
            }
            try
            {
                m.Invoke(this, call);
            }
            catch (TargetInvocationException e)
            {
                Engine.Exceptions.Add(e.InnerException);
                Debug.LogError($"{GetType().Name}.{message}: {e.InnerException}");
            }
            return true;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // Only constructs the object; Unity's CreateInstance also calls Awake and OnEnable on
            // the new instance.
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_routine;
        internal float m_resumeAt;
        internal int m_resumeFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_routine = routine;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }
}
