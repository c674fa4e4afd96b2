/*
 * Loads the stored look speed into this object's Slider on Start and writes every slider change
 * straight back to the options.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GarnoLia.ThoseWhoCrawl
{
    public class LookSlider : MonoBehaviour
    {
        Slider m_slider;

        public void Start()
        {
            m_slider = GetComponent<Slider>();
            m_slider.value = AppManager.Instance.GetOptions().GetLookSpeed();
        }

        public void OnSliderUpdated(float v)
        {
            AppManager.Instance.GetOptions().SetLookSpeed(v);
        }
    }
}
