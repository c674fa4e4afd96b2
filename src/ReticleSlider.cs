/*
 * Keeps a slider in step with the saved reticle option, storing each change in the options and
 * then pushing it to the player.
 */
using UnityEngine.UI;

namespace GarnoLia.ThoseWhoCrawl
{
    public class ReticleSlider : UnityEngine.MonoBehaviour
    {
        private Slider m_slider;


        public void Start()
        {
            m_slider = GetComponent<Slider>();
            m_slider.value = AppManager.Instance.GetOptions().GetReticle();
        }

        public void OnSliderUpdated(float v)
        {
            AppManager.Instance.GetOptions().SetReticle(v);
            AppManager.Instance.UpdatePlayerOptions();
        }

    }
}
