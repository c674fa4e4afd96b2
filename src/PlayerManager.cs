/*
 * Holds the player's health, oxygen, checkpoint and screen feedback, and reacts to triggers the
 * player touches. Each frame Update refreshes the knife bars, tutorial text fade, camera shake,
 * reticles and lamp, ticks screen effects, and applies fall and drowning damage. Damage flows
 * through RemoveHP, which plays sound, shakes the camera, flashes the hurt colour and adds a hurt
 * effect, calling Die when health reaches zero. Die resets enemies, doors, knives and effects in
 * the scene, then LoadCheckpoint restores the sub-scene, audio state, vitals and player pose.
 * Screen effects are created here and destroyed only in UpdateScreenEffects, after iteration.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GarnoLia.ThoseWhoCrawl
{
    public class PlayerManager : MonoBehaviour
    {
        [Header("General")]
        [SerializeField] private float m_fadeSpeed = 0.25f;
        [SerializeField] private float m_drownFade = 0.25f;
        [SerializeField] private float m_drownWait = 3.0f;
        [SerializeField] private float m_drownHealthRemoval = 0.25f;
        [SerializeField] private float m_breathlessRemoval = 0.1f;
        [SerializeField] private bool m_canBreath = true;
        [SerializeField] private float m_killPlane = -12.0f;
        [SerializeField] private float m_tutorialFadeSpeed = 0.5f;
        [SerializeField] private float m_reticleOffset = 0.25f;
        [SerializeField] private float m_lookSpeed = 0.25f;

        /// <summary>
        /// Effects flagged for removal wait here until the end of UpdateScreenEffects, because
        /// removing from m_activeScreenEffects while a foreach walks it would throw.
        /// </summary>
        private List<ScreenEffect> m_activeScreenEffects = new List<ScreenEffect>();
        private List<ScreenEffect> m_activeScreenEffectsRemove = new List<ScreenEffect>();

        [Header("Shake")]
        [SerializeField] private float shakeTime = 0.01f;
        [SerializeField] private float shakeDist = 1.0f;
        private float shakeammount = 1.0f;
        /// <summary>
        /// Camera rest position taken in Start; shake offsets are added to it and it is restored
        /// when no shake runs.
        /// </summary>
        private Vector3 camPos = Vector3.zero;

        [Header("Audio")]
        [SerializeField] private string EvntGrabGoo = "";
        [SerializeField] private string EvntGrabRock = "";

        [Header("Game")]
        public GameObject[] loadingPipes;
        [SerializeField] public Transform[] checkPoints;

        /// <summary>
        /// Target colour the fade image eases toward; only its alpha is changed by this class.
        /// </summary>
        private Color m_screenFadeColTarget = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        [SerializeField] private Color m_hurtColor;

        /// <summary>
        /// Health runs from 1 for full down to 0; oxygen uses the same 0..1 scale.
        /// </summary>
        private float m_health = 1.0f;
        private float m_oxygen = 1.0f;
        private float m_lastBreath;

        [Header("Refs")]
        [SerializeField] private Animator m_uiAnim;
        [SerializeField] private Animator m_lightAnim;
        [SerializeField] private Transform m_light;
        [SerializeField] private ScreenEffectDat m_hurtEffect;
        [SerializeField] private PlayerController m_playerController;

        [Header("UI")]
        [SerializeField] private RectTransform m_bar;
        [SerializeField] private Image[] m_subBars;
        [SerializeField] private TextMeshProUGUI m_tutorialText;
        [SerializeField] private Image m_screenFade;
        [SerializeField] private Image m_leftRet;
        [SerializeField] private Image m_rightRet;
        [SerializeField] private Sprite m_cursorGrab;
        [SerializeField] private Sprite m_cursorNone;
        [SerializeField] private Sprite m_cursorAttack;

        [Header("Screen Effects")]
        [SerializeField] private GameObject m_screenEffectPrefab;
        [SerializeField] private Transform m_screenEffectRoot;

        bool shakeCamera = false;
        float shakeStartTime = 0.0f;

        private float m_lastDamage;

        private bool m_tutorialActive = false;
        private Collider m_currentTrigger = null;
        private int m_lastCheckpoint = 0;

        void Start()
        {
            m_tutorialActive = false;
            m_tutorialText.alpha = 0.0f;

            m_screenFade.color = Color.black;
            m_screenFadeColTarget.a = 0.0f;

            // Only when the player controller's MenuShow is false does the saved checkpoint (or 0
            // if none) get restored.
            camPos = m_playerController.playerCamera.transform.localPosition;

            if (!m_playerController.MenuShow)
            {
                if(PlayerPrefs.HasKey("CHECKPOINT"))
                {
                    SetCheckpoint(PlayerPrefs.GetInt("CHECKPOINT"));
                    LoadCheckpoint();
                }
                else
                {
                    SetCheckpoint(0);
                    LoadCheckpoint();
                }
            }
        }

        public void SetReticleOffset(float v)
        {
            // Maps a 0..1 setting to an offset of 0.1..0.5; for example 0.5 gives 0.3, placed at
            // 576 units either side of centre in Update.
            m_reticleOffset = Mathf.Lerp(0.1f, 0.5f, v);
        }

        public void SetLookSpeed(float v)
        {
            m_lookSpeed = v;
        }

        public float GetLookSpeed()
        {
            return m_lookSpeed;
        }

        void Update()
        {
            // set bar value
            m_bar.gameObject.SetActive(m_playerController.GetKnivesAvailable() > 0);
            // Full durability makes the bar 750 units wide; 0.4 makes it 300.
            m_bar.sizeDelta = new Vector2(750.0f * m_playerController.GetKniveDurability(), m_bar.sizeDelta.y);

            int i = 0;
            foreach(Image sub in m_subBars)
            {
                // Knife time 0..1 becomes alpha 0..0.5 on every sub bar; only the first N bars
                // stay active, N being the knives available.
                float t = Mathf.Lerp(0.0f, 0.5f, m_playerController.GetKnifeTime());

                Color c = sub.color;
                c.a = t;
                sub.color = c;

                sub.gameObject.SetActive(i < m_playerController.GetKnivesAvailable());
                i++;
            }

            if (m_tutorialActive)
            {
                // MoveTowards fades at m_tutorialFadeSpeed per second; at 0.5 a full fade takes
                // two seconds.
                m_tutorialText.alpha = Mathf.MoveTowards(m_tutorialText.alpha, 1.0f, Time.deltaTime *  m_tutorialFadeSpeed);
            }
            else
            {
                m_tutorialText.alpha = Mathf.MoveTowards(m_tutorialText.alpha, 0.0f, Time.deltaTime *  m_tutorialFadeSpeed);
            }

            // do cam shake
            if (shakeCamera)
            {
                // The random offset is scaled by Time.deltaTime, so each frame jitters around the
                // rest position rather than drifting; shaking stops once shakeTime has passed
                // since shakeStartTime.
                m_playerController.playerCamera.transform.localPosition = camPos + (Random.onUnitSphere * shakeammount * shakeDist) * Time.deltaTime;

                if (Time.time - shakeStartTime > shakeTime)
                {
                    shakeCamera = false;
                }
            }
            else
            {
                m_playerController.playerCamera.transform.localPosition = camPos;
            }

            // Health does not regenerate gradually: five seconds after the last damage it snaps
            // back to full.
            if(m_health < 1.0f && Time.time - m_lastDamage >= 5)
            {
                m_health = 1.0f;
            }

            // offset retts
            m_leftRet.GetComponent<RectTransform>().anchoredPosition = new Vector3(m_reticleOffset * 1920, 0.0f, 0.0f);
            m_rightRet.GetComponent<RectTransform>().anchoredPosition = new Vector3(-m_reticleOffset * 1920, 0.0f, 0.0f);

            UpdateScreenEffects(Time.deltaTime);

            if (GetPlayerBody().position.y < m_killPlane)
            {
                // 100 exceeds full health, so falling below the kill plane always triggers Die.
                RemoveHP(100.0f, DamageType.FALL);
            }

            if (!m_canBreath)
            {
                // Underwater, one tick every four seconds; with defaults oxygen hits 0 after ten
                // ticks and each later tick removes 0.25 health, so four more ticks kill.
                if (Time.time - m_lastBreath >= 4)
                {
                    m_lastBreath = Time.time;
                    m_oxygen -= m_breathlessRemoval;
                    // Clamping makes the exact comparison with zero below reliable once oxygen is
                    // used up.
                    m_oxygen = Mathf.Clamp01(m_oxygen);

                    if (m_oxygen == 0.0f)
                    {
                        RemoveHP(m_drownHealthRemoval, DamageType.DROWN);
                    }

                    // Fade alpha grows as oxygen falls: oxygen 1 gives 0, oxygen 0 gives
                    // m_drownFade.
                    m_screenFadeColTarget.a = Mathf.Lerp(m_drownFade, 0.0f, m_oxygen);
                }
            }
            else
            {
                if (m_oxygen < 1.0f)
                {
                    // Leaving water refills oxygen at once and clears the drowning fade.
                    m_lastBreath = Time.time;
                    m_oxygen = 1.0f;
                    m_screenFadeColTarget.a = 0.0f;
                }
            }

            // Lerp by a fixed fraction per frame eases the fade toward its target instead of
            // reaching it in a set time; a hurt flash set in RemoveHP decays this way.
            m_screenFade.color = Color.Lerp(m_screenFade.color, m_screenFadeColTarget, m_fadeSpeed * Time.deltaTime);

            m_light.position = m_playerController.playerCamera.transform.position;
            // The lamp sits at the camera but turns toward its rotation with lag; look speed 0.25
            // gives a blend factor of 12.5 times the frame delta.
            m_light.rotation = Quaternion.Slerp(m_light.rotation, m_playerController.playerCamera.transform.rotation, Time.deltaTime * GetLookSpeed() * 50.0f);
        }

        public void SetLampFlicker(bool val)
        {
            m_lightAnim.SetBool("Looking", val);
        }

        public void SetLampEnding ()
        {
            m_lightAnim.SetTrigger("End");
        }

        public void ShakeCamera(float ammount, float length)
        {
            // A shake already running is not replaced or extended by a new request.
            if(shakeCamera)
            {
                return;
            }
            shakeTime = length;
            shakeStartTime = Time.time;
            shakeammount = ammount;
            shakeCamera = true;
        }

        public void ShowTutorial(string text)
        {
            m_tutorialActive = true;
            m_tutorialText.text = text;
        }

        public void HideTutorial()
        {
            m_tutorialActive = false;
        }

        public PlayerController GetController()
        {
            return m_playerController;
        }

        public bool GetUnderWater()
        {
            return !m_canBreath;
        }

        /// <summary>
        /// Returns true only when this damage brings health to zero or below and Die has run.
        /// Unknown damage types play no sound but apply every other effect.
        /// </summary>
        public bool RemoveHP(float val, DamageType type)
        {
            switch (type)
            {
                case DamageType.GENERIC:
                    AppManager.Instance.GetAudio().PostEvent("Damage_Generic", GetPlayerBody().gameObject);
                    break;
                case DamageType.DROWN:
                    AppManager.Instance.GetAudio().PostEvent("Damage_Drown", GetPlayerBody().gameObject);
                    break;
                case DamageType.FALL:
                    AppManager.Instance.GetAudio().PostEvent("Damage_Fall", GetPlayerBody().gameObject);
                    break;
                default:
                    break;
            }

            ShakeCamera(1.0f, 0.3f);
            m_lastDamage = Time.time;
            m_screenFade.color = m_hurtColor;
            // AddScreenEffect ignores a null hurt effect, so m_hurtEffect may be left unassigned.
            AddScreenEffect(m_hurtEffect);
            m_health -= val;
            if (m_health <= 0.0f)
            {
                Die();
                return true;
            }

            return false;
        }

        public Transform GetPlayerBody()
        {
            return m_playerController.transform;
        }

        public float GetReticleOffset()
        {
            return m_reticleOffset;
        }

        /// <summary>
        /// Effects flagged during this loop, by expiry or by other calls, have End run at once but
        /// are destroyed only after the loop finishes.
        /// </summary>
        private void UpdateScreenEffects(float deltaTime)
        {
            foreach (var effect in m_activeScreenEffects)
            {
                effect.UpdateEffect(deltaTime);

                if (effect.ShouldDestroy())
                {
                    RemoveScreenEffect(effect);
                }
            }

            foreach (var effect in m_activeScreenEffectsRemove)
            {
                m_activeScreenEffects.Remove(effect);
                Object.Destroy(effect.gameObject);
            }

            m_activeScreenEffectsRemove.Clear();

        }

        public void AddScreenEffect(ScreenEffectDat sed)
        {
            if(sed == null)
            {
                return;
            }

            var se = Instantiate(m_screenEffectPrefab, m_screenEffectRoot).GetComponent<ScreenEffect>();
            se.Init(sed);
            m_activeScreenEffects.Add(se);
        }

        public void RemoveScreenEffect(ScreenEffect se)
        {
            if(se == null)
            {
                return;
            }

            se.End();
            m_activeScreenEffectsRemove.Add(se);
        }

        public void RemoveScreenEffect(ScreenEffectDat sed)
        {
            if (sed == null)
            {
                return;
            }

            // Flags every active instance made from this data, not just the first.
            foreach (var effect in m_activeScreenEffects)
            {
                if(effect.GetDat() == sed)
                {
                    RemoveScreenEffect(effect);
                }
            }
        }

        public void SetCheckpoint(int index)
        {
            m_lastCheckpoint = index;
            // Writing to PlayerPrefs makes the checkpoint survive into the next session and
            // controls the menu's continue button.
            PlayerPrefs.SetInt("CHECKPOINT", index);
        }

        private void SetRetState(Image ret, CursorState val)
        {
            switch (val)
            {
                case CursorState.DISABLED:
                    ret.sprite = m_cursorNone;
                    break;
                case CursorState.ENABLED:
                    ret.sprite = m_cursorGrab;
                    break;
                case CursorState.COMBAT:
                    ret.sprite = m_cursorAttack;
                    break;
                // Any other state leaves the current sprite unchanged.
                default:
                    break;
            }
        }

        public void SetRRetState(CursorState v)
        {
            SetRetState(m_rightRet, v);
        }

        public void SetLRetState(CursorState v)
        {
            SetRetState(m_leftRet, v);
        }

        public void Grabbed(Collider other, Hand hand)
        {
            if (AppManager.Instance == null)
            {
                return;
            }

            if (other == null)
            {
                return;
            }

            // Colliders tagged Soft play the goo grab event; all others play the rock event.
            if (other.transform.tag == "Soft")
            {
                AppManager.Instance.GetAudio().PostEvent(EvntGrabGoo, hand.gameObject);
            }
            else
            {
                AppManager.Instance.GetAudio().PostEvent(EvntGrabRock, hand.gameObject);
            }

            if (hand.underWater)
            {
                AppManager.Instance.GetAudio().PostEvent("Splash", hand.gameObject);
            }
        }

        public void Die()
        {
            // play die screenFade
            m_uiAnim.SetTrigger("Die");

            //jump back to spawn
            m_screenFade.color = Color.black;
            m_screenFadeColTarget.a = 0.0f;

            // Scene objects are reset before LoadCheckpoint, so the restored sub-scene starts from
            // a clean state.
            foreach (var enemy in FindObjectsOfType<EnemyAI>()) { enemy.Respawn(); }
            foreach (var door in FindObjectsOfType<Door>()) { door.Reset(); }
            foreach (var knife in FindObjectsOfType<KnifeSpawn>()) { knife.ResetKnife(); }
            foreach (var anim in FindObjectsOfType<FXAnim>()) { anim.Reset(); }
            foreach (var oneWay in FindObjectsOfType<FXOneWay>()) { oneWay.ResetFX(); }

            LoadCheckpoint();
        }

        public void TriggerEnter(Collider other)
        {
            if (other == null)
            {
                return;
            }

            // handle screen fx
            EffectTrigger et = other.GetComponent<EffectTrigger>();
            if (et)
            {
                // Remembered so TriggerExit only runs exit effects for the trigger last recorded
                // here.
                m_currentTrigger = other;
                foreach (ScreenEffectDat d in et.effectEnter)
                {
                    AddScreenEffect(d);
                }
            }

            TutorialTrigger tut = other.GetComponent<TutorialTrigger>();
            if (tut)
            {
                ShowTutorial(tut.text);
            }

            LoadTrigger load = other.GetComponent<LoadTrigger>();
            if (load)
            {
                // Outro triggers load the outro and return early, skipping save, sub-scene and
                // water handling.
                if (load.outro)
                {
                    AppManager.Instance.LoadOutro();
                    return;
                }

                if (load.save)
                {
                    // The sub-level index doubles as the checkpoint index, so it must also be
                    // valid in checkPoints or LoadCheckpoint falls back to 0.
                    SetCheckpoint(load.subLevelIndex);
                }

                if(AppManager.Instance.LoadSubScene(load.subLevelIndex))
                {
                    SetLampFlicker(false);
                    AppManager.Instance.GetAudio().PostEvent("Enemy_Chase_End", null);
                }
            }

            if(other.transform.tag == "Water")
            {
                // Pushing the last breath into the future delays the first oxygen tick: with
                // defaults it comes seven seconds after entering.
                m_lastBreath = Time.time + m_drownWait; // Give more breath!
                m_canBreath = false;
                AppManager.Instance.GetAudio().PostEvent("EnterWater", m_playerController.gameObject);
            }
        }

        public void OnTriggerStay(Collider other)
        {
            // As a Unity message this runs for each collider staying in contact, overwriting
            // m_currentTrigger with whichever collider ran last.
            m_currentTrigger = other;
        }

        public void TriggerExit(Collider other)
        {
            if (other == null)
            {
                return;
            }

            var tut = other.GetComponent<TutorialTrigger>();
            if (tut)
            {
                HideTutorial();
            }

            EffectTrigger et = other.GetComponent<EffectTrigger>();
            if (et)
            {
                // Exit effects only apply when this collider is the one last recorded; clearonexit
                // first removes every effect the trigger added on entry.
                if (other == m_currentTrigger)
                {
                    if(et.clearonexit)
                    {
                        foreach (ScreenEffectDat d in et.effectEnter)
                        {
                            RemoveScreenEffect(d);
                        }
                    }

                    foreach (ScreenEffectDat d in et.effectExit)
                    {
                        AddScreenEffect(d);
                    }
                }
            }

            if (other.transform.tag == "Water")
            {
                m_canBreath = true;
                AppManager.Instance.GetAudio().PostEvent("ExitWater", m_playerController.gameObject);
            }
        }

        public void LoadCheckpoint()
        {
            // Negative or out-of-range indices fall back to 0; with five checkpoints a saved 7
            // restarts at the first one.
            if(m_lastCheckpoint <= 0)
            {
                SetCheckpoint(0);
            }

            if (m_lastCheckpoint >= checkPoints.Length)
            {
                SetCheckpoint(0);
            }

            Transform t = checkPoints[m_lastCheckpoint];
            AppManager.Instance.LoadSubScene(m_lastCheckpoint);

            // RemoveScreenEffect only queues the effect, so this loop does not modify the list it
            // walks; destruction happens on the next UpdateScreenEffects.
            foreach (ScreenEffect effect in m_activeScreenEffects)
            {
                RemoveScreenEffect(effect);
            }

            shakeCamera = false;
            AppManager.Instance.GetAudio().PostEvent("Enemy_Chase_End", null);
            AppManager.Instance.GetAudio().PostEvent("MH_Mus_End", null);
            AppManager.Instance.GetAudio().PostEvent("MH_Move_End", null);

            SetLampFlicker(false);

            m_canBreath = true;

            m_health = 1.0f;
            m_oxygen = 1.0f;

            m_playerController.ResetVals(t.position, t.rotation);
        }
    }
}
