/*
 * Runs the title screen: mouse-driven parallax on three layers, switching between the base and
 * options panels, a first-time brightness setup, and the hand-off into a new or continued game.
 * Start reads PlayerPrefs to decide whether the first-time flow and the continue button appear.
 * Update moves the layers, plays a randomly spaced sound while the first-time flow is open, and
 * keeps the brightness image aligned. Starting a game only sets a flag and fires the Play trigger;
 * StartGameDone reads that flag to pick the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GarnoLia.ThoseWhoCrawl
{
    public class MainMenu : MonoBehaviour
    {
        [SerializeField] private RawImage m_ftueBrightness;
        [SerializeField] private AspectRatioFitter m_aspect;
        [SerializeField] private Transform m_bgElements;
        [SerializeField] private Transform m_mgElements;
        [SerializeField] private Transform m_fgElements;
        [SerializeField] private float m_ftueAudioMin = 0.5f;
        [SerializeField] private float m_ftueAudioMax = 0.5f;
        [SerializeField] private float m_bgElementSpeed = 0.5f;
        [SerializeField] private float m_mgElementSpeed = 0.5f;
        [SerializeField] private float m_fgElementSpeed = 0.5f;

        private RectTransform m_ftueBrightnessAnchor;

        /// <summary>
        /// Rest positions captured in Start; Update offsets from these each frame instead of
        /// accumulating movement.
        /// </summary>
        private Vector3 m_bgpos = Vector3.zero;
        private Vector3 m_mgpos = Vector3.zero;
        private Vector3 m_fgpos = Vector3.zero;

        [SerializeField] private GameObject m_base;
        [SerializeField] private GameObject m_options;
        [SerializeField] private GameObject m_ftue;
        [SerializeField] private GameObject m_continue;
        private bool m_ftueActive = false;

        /// <summary>
        /// Time of the last first-time sound and the random gap before the next; both start at
        /// zero, so the first sound plays once Time.time exceeds zero.
        /// </summary>
        private float m_lastftueaudio = 0.0f;
        private float m_ftueaudioWait = 0.0f;

        [ContextMenu("Reset FTUE")]
        private void ResetFTUE()
        {
            // Wipes every PlayerPrefs key, including the checkpoint and FTUE flag, then reloads
            // the scene so Start behaves as on a first run.
            PlayerPrefs.DeleteAll();
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }


        private void Start()
        {
            Cursor.lockState = CursorLockMode.None;

            m_ftueBrightnessAnchor = m_aspect.GetComponent<RectTransform>();

            m_ftueActive = false;
            m_base.SetActive(true);
            m_options.SetActive(false);
            m_ftue.SetActive(false);

            AppManager.Instance.GetAudio().PostEvent("Song1Loop", null);


            m_bgpos = m_bgElements.position;
            m_mgpos = m_mgElements.position;
            m_fgpos = m_fgElements.position;

            // The first-time flow opens when the FTUE key is missing or holds 0; ExitFTUE stores
            // 1.
            if (PlayerPrefs.HasKey("FTUE"))
            {
                if (PlayerPrefs.GetInt("FTUE") == 0)
                {
                    StartFTUE();
                }
            }
            else
            {
                StartFTUE();
            }

            m_continue.SetActive(false);
            if (PlayerPrefs.HasKey("CHECKPOINT"))
            {
                if (PlayerPrefs.GetInt("CHECKPOINT") != 0)
                {
                    m_continue.SetActive(true);
                }
            }
        }

        void Update()
        {
            // Dividing by screen size gives 0..1 per axis; with speed 0.5, a centred cursor shifts
            // a layer by 0.25 on x and y.
            Vector2 p = Input.mousePosition / new Vector2(Screen.width, Screen.height);
            Vector3 wP = new Vector3(p.x, p.y, 0.0f);

            m_bgElements.position = m_bgpos + (wP * m_bgElementSpeed);
            m_mgElements.position = m_mgpos + (wP * m_mgElementSpeed);
            m_fgElements.position = m_fgpos + (wP * m_fgElementSpeed);

            if(m_ftueActive)
            {
                if (Time.time - m_ftueaudioWait > m_lastftueaudio)
                {
                    m_lastftueaudio = Time.time;
                    AppManager.Instance.GetAudio().PostEvent("Knife", null);
                    m_ftueaudioWait = Random.Range(m_ftueAudioMin, m_ftueAudioMax);
                }
            }

            // The brightness image copies the fitter's anchored position and size each frame, so
            // it tracks the current aspect ratio.
            m_aspect.aspectRatio = (float)Screen.width / Screen.height;
            m_ftueBrightness.rectTransform.anchoredPosition = m_ftueBrightnessAnchor.anchoredPosition;
            m_ftueBrightness.rectTransform.sizeDelta = m_ftueBrightnessAnchor.sizeDelta;

            if (Input.GetKeyDown(KeyCode.R))
            {
                ResetFTUE();
            }
        }

        bool doContinue = false;
        public void StartNewGame()
        {
            doContinue = false;
            GetComponent<Animator>().SetTrigger("Play");
        }

        public void ContinueGame()
        {
            doContinue = true;
            GetComponent<Animator>().SetTrigger("Play");
        }

        public void StartGameDone()
        {
            if(doContinue)
            {
                AppManager.Instance.GetAudio().PostEvent("Song1LoopEnd", null);
                AppManager.Instance.LoadGame();
            }
            else
            {
                // Resetting the checkpoint to 0 hides the continue button on the next menu visit
                // and makes PlayerManager start from the first checkpoint.
                PlayerPrefs.SetInt("CHECKPOINT", 0);
                AppManager.Instance.GetAudio().PostEvent("Song1LoopEnd", null);
                AppManager.Instance.LoadIntro();
            }
        }

        public void OpenOptions()
        {
            m_base.SetActive(false);
            m_options.SetActive(true);
        }

        public void CloseOptions()
        {
            m_base.SetActive(true);
            m_options.SetActive(false);
        }


        public void ExitGame()
        {
            Application.Quit();
        }

        public void StartFTUE()
        {
            // Volume 0 and gamma 0.75 are written while the brightness setup shows; ExitFTUE then
            // calls ApplyOptions.
            AppManager.Instance.GetOptions().SetVolume(0.0f);
            AppManager.Instance.GetOptions().SetGama(0.75f);
            m_ftue.SetActive(true);
            m_ftueActive = true;
        }

        public void ExitFTUE()
        {
            PlayerPrefs.SetInt("FTUE", 1);
            m_ftue.SetActive(false);
            m_ftueActive = false;

            AppManager.Instance.GetOptions().ApplyOptions();
        }
    }
}
