// Stand-in for Unity's UI package: graphics keep their colour, material, sprite and rect; the
// slider keeps its value in 0..1. Nothing is drawn.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public Material material { get; set; }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : Graphic
    {
    }

    public class Slider : MonoBehaviour
    {
        float m_value;

        public float value { get { return m_value; } set { m_value = Mathf.Clamp01(value); } }
    }

    public class AspectRatioFitter : MonoBehaviour
    {
        public float aspectRatio { get; set; } = 1;
    }
}
