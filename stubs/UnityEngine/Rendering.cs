// Stand-in for Unity's rendering parts and Animator. Nothing is drawn: renderers, materials and
// property blocks keep their values, the camera gives its rays, and the animator keeps its
// parameters and plays the clip events that a scene sets on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        readonly MaterialPropertyBlock m_block = new MaterialPropertyBlock();

        public bool enabled { get; set; } = true;
        public Material material { get; set; }

        public void SetPropertyBlock(MaterialPropertyBlock properties) { m_block.CopyFrom(properties); }
        public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.CopyFrom(m_block); }
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>
    /// Placeholder art: a material with no shader that keeps the values set on it.
    /// </summary>
    public class Material : Object
    {
        readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value) { m_floats[name] = value; }
        public float GetFloat(string name) { return m_floats.TryGetValue(name, out float v) ? v : 0; }
    }

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        public void SetVector(string name, Vector4 value) { m_values[name] = value; }
        public void SetFloat(string name, float value) { m_values[name] = value; }
        public Vector4 GetVector(string name) { return m_values.TryGetValue(name, out object v) && v is Vector4 x ? x : default; }
        public float GetFloat(string name) { return m_values.TryGetValue(name, out object v) && v is float x ? x : 0; }

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            m_values.Clear();
            foreach (KeyValuePair<string, object> kv in other.m_values)
            {
                m_values[kv.Key] = kv.Value;
            }
        }
    }

    /// <summary>
    /// Placeholder art: an empty sprite.
    /// </summary>
    public sealed class Sprite : Object
    {
    }

    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public DepthTextureMode depthTextureMode { get; set; }

        /// <summary>
        /// The enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in Engine.Components<Camera>())
                {
                    if (c.enabled && c.tag == "MainCamera")
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public Ray ViewportPointToRay(Vector3 pos)
        {
            float h = (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 local = new Vector3((pos.x - 0.5f) * 2 * h * aspect, (pos.y - 0.5f) * 2 * h, 1);
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
    }

    /// <summary>
    /// Keeps bools and triggers. The clips are the events that a scene adds: when a trigger is set
    /// (or, for the entry clip with no trigger, when the object starts), each event's message
    /// goes to the animator's object after its time, as Unity's animation events do.
    /// </summary>
    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
        readonly HashSet<string> m_triggers = new HashSet<string>();
        readonly List<(string trigger, float time, string message, object arg)> m_events = new List<(string, float, string, object)>();
        readonly List<(string trigger, float clock)> m_playing = new List<(string, float)>();
        bool m_entered;

        /// <summary>
        /// Host side: an event of the clip that trigger starts (null: the entry clip).
        /// </summary>
        public void AddEvent(string trigger, float time, string message, object arg = null)
        {
            m_events.Add((trigger, time, message, arg));
        }

        public void SetBool(string name, bool value) { m_bools[name] = value; }
        /// <summary>
        /// A trigger reads as a bool too, true while it is set.
        /// </summary>
        public bool GetBool(string name) { return m_bools.TryGetValue(name, out bool v) && v || m_triggers.Contains(name); }
        public void ResetTrigger(string name) { m_triggers.Remove(name); }

        public void SetTrigger(string name)
        {
            if (m_events.Exists(e => e.trigger == name))
            {
                m_playing.Add((name, 0));
                return;
            }
            m_triggers.Add(name);
        }

        public void Rebind()
        {
            m_bools.Clear();
            m_triggers.Clear();
            m_playing.Clear();
            m_entered = false;
        }

        public void Update(float deltaTime) { Advance(deltaTime); }

        internal void Advance(float dt)
        {
            if (!m_entered)
            {
                m_entered = true;
                if (m_events.Exists(e => e.trigger == null))
                {
                    m_playing.Add((null, 0));
                }
            }
            foreach ((string trigger, float clock) in m_playing.ToArray())
            {
                float now = clock + dt;
                int i = m_playing.IndexOf((trigger, clock));
                m_playing[i] = (trigger, now);
                bool more = false;
                foreach ((string t, float time, string message, object arg) in m_events)
                {
                    if (t == trigger && time > clock && time <= now)
                    {
                        Fire(message, arg);
                    }
                    more |= t == trigger && time > now;
                }
                if (!more)
                {
                    m_playing.Remove((trigger, now));
                }
            }
        }

        void Fire(string message, object arg)
        {
            bool received = false;
            foreach (Component c in gameObject.m_components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_destroyed)
                {
                    received |= arg == null ? mb.Send(message) : mb.Send(message, arg);
                }
            }
            if (!received)
            {
                Debug.LogError($"AnimationEvent '{message}' on {name} has no receiver");
            }
        }
    }
}
