// Stand-in for the render pipeline's volumes (UnityEngine.Rendering) and the HDRP overrides the
// game uses (UnityEngine.Rendering.HighDefinition): volumes keep their weight and profile,
// profiles their components, parameters their value. Nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class Volume : MonoBehaviour
    {
        public float weight = 1;
        public VolumeProfile sharedProfile;
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (VolumeComponent c in components)
            {
                if (c is T t)
                {
                    component = t;
                    return true;
                }
            }
            component = null;
            return false;
        }

        public T Add<T>(bool overrides = false) where T : VolumeComponent
        {
            T c = CreateInstance<T>();
            components.Add(c);
            return c;
        }
    }

    public class VolumeComponent : ScriptableObject
    {
        public bool active = true;
    }

    public class VolumeParameter<T>
    {
        public virtual T value { get; set; }
    }

    public sealed class BoolParameter : VolumeParameter<bool>
    {
        public BoolParameter(bool value)
        {
            this.value = value;
        }
    }

    public sealed class Vector4Parameter : VolumeParameter<Vector4>
    {
        public Vector4Parameter(Vector4 value)
        {
            this.value = value;
        }
    }

    public sealed class ClampedFloatParameter : VolumeParameter<float>
    {
        readonly float m_min;
        readonly float m_max;
        float m_value;

        public ClampedFloatParameter(float value, float min, float max)
        {
            m_min = min;
            m_max = max;
            this.value = value;
        }

        public override float value { get { return m_value; } set { m_value = Mathf.Clamp(value, m_min, m_max); } }
    }
}

namespace UnityEngine.Rendering.HighDefinition
{
    public sealed class Fog : VolumeComponent
    {
        public BoolParameter enabled = new BoolParameter(false);
    }

    public sealed class PaniniProjection : VolumeComponent
    {
        public ClampedFloatParameter distance = new ClampedFloatParameter(0, 0, 1);
    }

    public sealed class LiftGammaGain : VolumeComponent
    {
        public Vector4Parameter gamma = new Vector4Parameter(new Vector4(1, 1, 1, 0));
    }
}
