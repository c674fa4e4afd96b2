/*
 * Shows one timed overlay image and its post-processing sub-profile, configured by a
 * ScreenEffectDat asset. PlayerManager creates it, calls Init, ticks it with UpdateEffect, asks
 * ShouldDestroy, and calls End before destroying it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GarnoLia.ThoseWhoCrawl
{
    public class ScreenEffect : MonoBehaviour
    {
        [SerializeField] private Image m_image;
        private ScreenEffectDat m_dat;
        private float m_time;

        public ScreenEffectDat GetDat()
        {
            return m_dat;
        }

        public void Init(ScreenEffectDat d)
        {
            m_time = 0;
            m_dat = d;
            m_image.color = d.screencolor;
            m_image.sprite = d.screenSprite;
            m_image.material = d.screenMaterial;

            // The image stays hidden until the delay passes in UpdateEffect.
            m_image.enabled = false;

            AppManager.Instance.ActivateSubProfile(d.screenFX);

            if(d.cameraShake > 0.0f)
            {
                // The shake lasts the effect's length; PlayerManager ignores it if a shake is
                // already running.
                AppManager.Instance.GetPlayer().ShakeCamera(d.cameraShake, d.length);
            }
        }

        public void End()
        {
            // Removes the exit profile, not the one activated in Init.
            AppManager.Instance.RemoveSubProfile(m_dat.screenFXExit);
        }

        public void UpdateEffect(float deltaTime)
        {
            m_time += deltaTime;
            if (m_time > m_dat.delay)
            {
                m_image.enabled = true;
            }

            // The shader receives elapsed time and total length each tick to animate over the
            // effect's life.
            m_image.material.SetFloat("_fxTime", m_time);
            m_image.material.SetFloat("_fxTimeMax", m_dat.length);
        }

        public bool ShouldDestroy()
        {
            // A length of zero or less never expires; such effects last until removed explicitly.
            if(m_dat.length > 0.0f && m_time > m_dat.length)
            {
                return true;
            }

            return false;
        }
    }

    [CreateAssetMenu(fileName = "ScreenEffect", menuName = "Grippp/ScreenEffect")]
    public class ScreenEffectDat : ScriptableObject
    {
        public Color screencolor;
        public Sprite screenSprite;
        public Material screenMaterial;

        public float length;
        public float delay;

        public float cameraShake;

        public eFxProfile screenFX = eFxProfile.NULL;
        public eFxProfile screenFXExit = eFxProfile.NULL;
    }
}
