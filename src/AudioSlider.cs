/*
 * Binds a UI slider to the stored audio volume: Start loads the saved value into the slider, and
 * each change writes the volume back and marks the label as muted at exactly zero.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GarnoLia.ThoseWhoCrawl
{
    public class AudioSlider : MonoBehaviour
    {
        Slider m_slider;
        [SerializeField] private TextMeshProUGUI m_label;

        public void Start()
        {
            m_slider = GetComponent<Slider>();
            m_slider.value = AppManager.Instance.GetOptions().GetVolume();

            // Only exactly 0 counts as muted; any other value, however small, shows the plain
            // label.
            if(m_slider.value != 0.0f)
            {
                m_label.text = "Audio Level";
            }
            else
            {
                m_label.text = "Audio Level (Muted)";
            }
        }

        public void OnSliderUpdated(float v)
        {
            if (v != 0.0f)
            {
                m_label.text = "Audio Level";
            }
            else
            {
                m_label.text = "Audio Level (Muted)";
            }

            AppManager.Instance.GetOptions().SetVolume(v);
        }
    }
}
