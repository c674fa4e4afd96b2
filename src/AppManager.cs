/*
 * Keeps a single controller alive across scenes that owns the audio and options objects, switches
 * scenes by fixed build index, streams one level section at a time and fades post-processing
 * volumes. Awake keeps the first instance and destroys later copies. It then creates the audio
 * manager before the options manager, because the options constructor reaches back through
 * Instance to set the volume. ActivateSubProfile and RemoveSubProfile only record flags, and
 * Update turns those flags into gradual weight changes each frame. Player settings reach the
 * player through UpdatePlayerOptions, which needs a player reference that LoadGame refreshes half
 * a second after loading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

using UnityEngine.SceneManagement;

namespace GarnoLia.ThoseWhoCrawl
{
    public class AppManager : MonoBehaviour
    {
        [SerializeField] Volume m_mainProfile;
        [SerializeField] Volume[] m_subProfile;
        [SerializeField] Volume[] m_effectProfile;
        [SerializeField] float m_fadeSpeed = 0.5f;
        /// <summary>
        /// One flag per m_subProfile entry, built in Awake and indexed by the integer value of
        /// eFxProfile; true means that volume fades in.
        /// </summary>
        List<bool> m_activeSubProfiles;

        bool isOutro;

        AudioManager m_audioManager;
        OptionsManager m_optionsManager;
        PlayerManager m_player;

        PaniniProjection m_zoom;

        bool m_paused;

        /// <summary>
        /// Index, relative to m_StartSubIndex, of the section currently loaded, or -1 when no
        /// section is tracked.
        /// </summary>
        int m_loadedSubIndex = -1;
        static AppManager _instance;
        public static AppManager Instance { get { return _instance; } }

        /// <summary>
        /// Build index of the first level section, so sections 0, 1 and 2 map to build indices 4, 5
        /// and 6.
        /// </summary>
        int m_StartSubIndex = 4;
        void Awake()
        {
            // A second copy, such as one placed in a scene loaded later, removes its whole
            // GameObject so the persisted first instance stays the only one.
            if (_instance != null && _instance != this)
            {
                Destroy(this.gameObject);
                return;
            }

            _instance = this;

            m_paused = false;

            //Setup Sub profile list
            m_activeSubProfiles = new List<bool>();
            for (int i = 0; i < m_subProfile.Length; i++)
            {
                m_activeSubProfiles.Add(false);
            }

            //Setup Audio manager
            m_audioManager = new AudioManager(gameObject);
            // Must run after _instance and m_audioManager are set, because the OptionsManager
            // constructor calls SetVolume, which goes through AppManager.Instance.GetAudio().
            m_optionsManager = new OptionsManager(m_mainProfile.sharedProfile);

            Fog fog;
            if(m_mainProfile.sharedProfile.TryGet<Fog>(out fog))
            {
                fog.active = true;
                fog.enabled.value = true;
            }

            // m_zoom stays null when the profile has no Panini projection, and SetZoom then does
            // nothing.
            m_mainProfile.sharedProfile.TryGet<PaniniProjection>(out m_zoom);

            isOutro = true;

            DontDestroyOnLoad(gameObject);
            UpdatePlayerRef();
            UpdatePlayerOptions();
        }
        void OnApplicationFocus(bool hasFocus)
        {
            // While the application is unfocused or paused, PostEvent drops every event.
            m_audioManager.Activate(hasFocus);
        }

        void OnApplicationPause(bool pauseStatus)
        {
            m_audioManager.Activate(!pauseStatus);
        }

        void OnApplicationQuit()
        {


        }

        void Update()
        {
            int indexCounter = 0;
            foreach(Volume subProfile in m_subProfile)
            {
                if (m_activeSubProfiles[indexCounter])
                {
                    // Time.deltaTime is scaled, so fades stop while SetPaused(true) holds
                    // timeScale at 0; with the default speed of 0.5, a full fade from 0 to 1 takes
                    // two seconds.
                    subProfile.weight = Mathf.MoveTowards(subProfile.weight, 1, m_fadeSpeed * Time.deltaTime);
                }
                else
                {
                    subProfile.weight = Mathf.MoveTowards(subProfile.weight, 0, m_fadeSpeed * Time.deltaTime);
                }

                indexCounter++;
            }
        }

        public void SetEffect(eEffectProfile profile)
        {
            for (int i = 0; i < m_effectProfile.Length; i++)
            {
                // The enum value is shifted down by one: value 1 selects element 0, value 2
                // selects element 1, and value 0 matches no index, leaving every effect at weight
                // 0.
                m_effectProfile[i].weight = (((int)profile - 1) == i) ? 1 : 0;
            }
        }

        public OptionsManager GetOptions()
        {
            return m_optionsManager;
        }

        public AudioManager GetAudio()
        {
            return m_audioManager;
        }

        public void SetZoom(float ammount)
        {
            if (m_zoom)
            {
                m_zoom.distance.value = ammount;
            }
        }

        //Scene Management
        public void LoadMenu()
        {
            // LoadScene completes on the next frame, so this lookup may still find the outgoing
            // scene's player; GetPlayer searches again once that reference reads as null.
            SceneManager.LoadScene(0);
            UpdatePlayerRef();
        }

        public void LoadIntro()
        {
            // Intro and outro share build index 1, and IsOutro tells that scene which one to play;
            // both reset the saved CHECKPOINT to 0.
            isOutro = false;
            PlayerPrefs.SetInt("CHECKPOINT", 0);
            SceneManager.LoadScene(1);
        }

        public void LoadOutro()
        {
            isOutro = true;
            PlayerPrefs.SetInt("CHECKPOINT", 0);
            SceneManager.LoadScene(1);
        }
        public void LoadCredits()
        {
            SceneManager.LoadScene(2);
        }
        public void LoadGame()
        {
            SceneManager.LoadScene(3);
            // Starts streaming the first level section; the player is looked up half a second
            // later, after the scenes have had time to appear. The game scene's load drops any
            // section still loaded from an earlier game.
            m_loadedSubIndex = -1;
            LoadSubScene(0);

            StartCoroutine(UpdatePlayer());

            // Posted on the manager's own object, which survives scene loads.
            GetAudio().PostEvent("Start", gameObject);
        }

        public bool LoadSubScene(int index)
        {
            // Rejects an index whose build index falls outside the build list, and a request for
            // the section already loaded, returning false so callers can tell nothing changed.
            if (index + m_StartSubIndex < 0 || index + m_StartSubIndex >= SceneManager.sceneCountInBuildSettings || m_loadedSubIndex == index)
            {
                return false;
            }

            if (m_loadedSubIndex != -1)
            {
                // Example: moving from section 1 to section 2 unloads build index 5 and additively
                // loads build index 6, with both operations running asynchronously.
                SceneManager.UnloadSceneAsync(m_loadedSubIndex + m_StartSubIndex);
            }

            m_loadedSubIndex = index;
            SceneManager.LoadSceneAsync(index + m_StartSubIndex, LoadSceneMode.Additive);

            int pipeIndex = 0;

            if (GetPlayer() && GetPlayer().loadingPipes != null)
            {
                foreach (GameObject s in GetPlayer().loadingPipes)
                {
                    if (s == null)
                    {
                        continue;
                    }
                    // Only the pipe for the new section and the next one stay active, so index 2
                    // enables pipes 2 and 3. Null entries are skipped without advancing pipeIndex,
                    // so pipe positions count only non-null entries.
                    bool b = (pipeIndex == index) || (pipeIndex == index + 1);
                    s.SetActive(b);
                    pipeIndex++;
                }
            }

            return true;
        }

        public PlayerManager GetPlayer()
        {
            // Compares against Unity's overloaded null, so a player destroyed by a scene change
            // also triggers a fresh search.
            if (m_player == null)
            {
                UpdatePlayerRef();
            }
            return m_player;
        }

        public bool IsOutro()
        {
            return isOutro;
        }

        public void UpdatePlayerOptions()
        {
            // The screen effect applies even without a player. Look speed and reticle need one,
            // and when it is missing this only refreshes the reference, so those values arrive on
            // the next call.
            SetEffect(m_optionsManager.GetScreenEffect());

            if (m_player)
            {
                m_player.SetLookSpeed(Instance.GetOptions().GetLookSpeed());
                m_player.SetReticleOffset(Instance.GetOptions().GetReticle());
            }
            else
            {
                UpdatePlayerRef();
            }

        }

        public void UpdatePlayerRef()
        {
            m_player = FindObjectOfType<PlayerManager>();
        }

        //Sub Profiles
        public void ActivateSubProfile(eFxProfile profile)
        {
            // NULL is ignored; any other value is used directly as a list index, so it must be
            // below the number of sub profiles.
            if (profile == eFxProfile.NULL)
            {
                return;
            }

            m_activeSubProfiles[(int)profile] = true;
        }
        public void RemoveSubProfile(eFxProfile profile)
        {
            if (profile == eFxProfile.NULL)
            {
                return;
            }

            m_activeSubProfiles[(int)profile] = false;
        }
        public void SetPaused(bool val)
        {
            m_paused = val;
            if (m_paused)
            {
                // A time scale of 0 also freezes the sub-profile fades and holds back the
                // UpdatePlayer coroutine.
                Time.timeScale = 0.0f;
            }
            else
            {
                Time.timeScale = 1.0f;
            }
        }

        public bool GetPaused()
        {
            return m_paused;
        }

        IEnumerator UpdatePlayer()
        {
            // WaitForSeconds uses scaled time, so while the game is paused the wait does not
            // advance.
            yield return new WaitForSeconds(0.5f);

            UpdatePlayerRef();
            UpdatePlayerOptions();
        }
    }
}
