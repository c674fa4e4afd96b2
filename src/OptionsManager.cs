/*
 * Holds the player's settings, restores each one from PlayerPrefs or a default when constructed,
 * and pushes display, gamma and audio values to the engine as soon as they are set. Setters clamp
 * their input and change only memory and engine state. ApplyOptions alone writes the values back
 * to PlayerPrefs, then asks AppManager to hand look speed, reticle and screen effect to the
 * player. Construction needs AppManager.Instance with its audio manager already created, since
 * restoring the volume goes through it.
 */
using UnityEngine;

using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
namespace GarnoLia.ThoseWhoCrawl
{
    public class OptionsManager
    {
        //Volume
        float m_audioLevel;

        //Gamma
        float m_gamaLevel = 0.5f;
        /// <summary>
        /// Lift/gamma/gain override taken from the main volume profile; SetGama writes into it.
        /// </summary>
        LiftGammaGain m_gammaVar;

        //LookSpeed
        float m_lookSpeed = 0.35f;

        //Reticle
        float m_reticle = 0.45f;

        //Screen
        FullScreenMode m_screenMode = FullScreenMode.FullScreenWindow;
        int m_screenx = 1920;
        int m_screeny = 1080;

        //Screen Effect
        eEffectProfile m_screenEffect;

        public OptionsManager(VolumeProfile mainProfile)
        {
            // Logs when the profile lacks the override, in which case the field stays null.
            if (!mainProfile.TryGet(out m_gammaVar)) { Debug.LogError("No Gamma!"); }

            //Grabs the saved settings from a previous session or it will set it to default.
            if (PlayerPrefs.HasKey("AUDIOLEVEL"))
            {
                SetVolume(PlayerPrefs.GetFloat("AUDIOLEVEL"));
            }
            else
            {
                // Each setting passes through its setter, so stored values are clamped, and the
                // defaults here, such as volume 0 and gamma 0.75, replace the field initializers
                // on a first run.
                SetVolume(0f);
            }

            if (PlayerPrefs.HasKey("GAMMALEVEL"))
            {
                SetGama(PlayerPrefs.GetFloat("GAMMALEVEL"));
            }
            else
            {
                SetGama(0.75f);
            }

            if (PlayerPrefs.HasKey("LOOKSPEED"))
            {
                SetLookSpeed(PlayerPrefs.GetFloat("LOOKSPEED"));
            }
            else
            {
                SetLookSpeed(0.3f);
            }

            if (PlayerPrefs.HasKey("RETICLE"))
            {
                SetReticle(PlayerPrefs.GetFloat("RETICLE"));
            }
            else
            {
                SetReticle(0.78f);
            }

            if (PlayerPrefs.HasKey("SCREENMODE"))
            {
                SetScreenMode((FullScreenMode)PlayerPrefs.GetInt("SCREENMODE"));
            }
            else
            {
                SetScreenMode(FullScreenMode.FullScreenWindow);
            }

            // Both keys must exist; otherwise the current display resolution is used.
            if (PlayerPrefs.HasKey("SCREENX") && PlayerPrefs.HasKey("SCREENY"))
            {
                SetResolution(PlayerPrefs.GetInt("SCREENX"),
                                PlayerPrefs.GetInt("SCREENY"));
            }
            else
            {
                SetResolution(Screen.currentResolution.width,
                                Screen.currentResolution.height);
            }

            if(PlayerPrefs.HasKey("SCREENEFFECT"))
            {
                int v = PlayerPrefs.GetInt("SCREENEFFECT");
                // Clamps the stored value into the enum's MIN..MAX range before casting, so an
                // out-of-range int never becomes the screen effect.
                v = Mathf.Clamp(v, (int)eEffectProfile.MIN, (int)eEffectProfile.MAX);
                SetScreenEffect((eEffectProfile)v);                   
            }
            else
            {
                SetScreenEffect(eEffectProfile.None);
            }
            

        }

        public void ApplyOptions()
        {
            PlayerPrefs.SetFloat("AUDIOLEVEL", m_audioLevel);

            PlayerPrefs.SetFloat("GAMMALEVEL", m_gamaLevel);

            PlayerPrefs.SetFloat("LOOKSPEED",m_lookSpeed);

            PlayerPrefs.SetFloat("RETICLE", m_reticle);

            PlayerPrefs.SetInt("SCREENMODE", (int)m_screenMode);
            PlayerPrefs.SetInt("SCREENX", m_screenx);
            PlayerPrefs.SetInt("SCREENY", m_screeny);

            PlayerPrefs.SetInt("SCREENEFFECT", (int)m_screenEffect);

            // Pushes screen effect, look speed and reticle to the running game; their setters only
            // store values, so this is where those settings take effect.
            AppManager.Instance.UpdatePlayerOptions();
        }

        //Audio

        public void SetVolume(float v)
        {
            v = Mathf.Clamp01(v);

            m_audioLevel = v;

            // Clamped to 0..1 before reaching the audio manager, where 0 also sets the mute state.
            AppManager.Instance.GetAudio().SetVolumeFromOption(v, eVolumeChannel.MAIN);
        }

        //Screen Effect
        public void SetScreenEffect(eEffectProfile v)
        {
            // Stored only; AppManager.SetEffect applies it when UpdatePlayerOptions runs.
            m_screenEffect = v;
        }

        public eEffectProfile GetScreenEffect()
        {
            return m_screenEffect;
        }

        public float GetVolume()
        {
            return m_audioLevel;
        }

        //Gamma

        public void SetGama(float v)
        {
            v = Mathf.Clamp01(v);

            m_gamaLevel = v;

            // Maps 0..1 onto -0.5..1.0 in the w component, keeping the colour neutral: 0.75 gives
            // 0.625 and 0.5 gives 0.25.
            m_gammaVar.gamma.value = new Vector4(1, 1, 1, Mathf.Lerp(-0.5f, 1.0f, v));
        }

        public float GetGama()
        {
            return m_gamaLevel;
        }

        //LookSpeed

        public void SetLookSpeed(float v)
        {
            v = Mathf.Clamp01(v);
            m_lookSpeed = v;
        }

        public float GetLookSpeed()
        {
            return m_lookSpeed;
        }

        //Reticle

        public void SetReticle(float v)
        {
            v = Mathf.Clamp01(v);

            m_reticle = v;
        }

        public float GetReticle()
        {
            return m_reticle;
        }


        //Screen

        public void SetScreenMode(FullScreenMode m)
        {
            m_screenMode = m;
            // Applied to the display immediately.
            Screen.fullScreenMode = m;
        }

        public FullScreenMode GetScreenMode()
        {
            return m_screenMode;
        }

        public void SetResolution(int x, int y)
        {
            // Keeps the current full-screen flag and requests 60 Hz; the stored size is what
            // ApplyOptions saves.
            Screen.SetResolution(x, y, Screen.fullScreen, 60);
            m_screenx = x;
            m_screeny = y;
        }

        public int GetResolutionX()
        {
            return m_screenx;
        }

        public int GetResolutionY()
        {
            return m_screeny;
        }
    }
}
