/*
 * Loads the stored gamma into this object's Slider on Start and writes every slider change
 * straight back to the options.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GarnoLia.ThoseWhoCrawl
{
    public class GammaSlider : MonoBehaviour
    {
        Slider m_slider;

        public void Start()
        {
            m_slider = GetComponent<Slider>();
            m_slider.value = AppManager.Instance.GetOptions().GetGama();
        }

        public void OnSliderUpdated(float v)
        {
            AppManager.Instance.GetOptions().SetGama(v);
        }
    }
}
