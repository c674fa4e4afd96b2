/*
 * Runs the intro or outro scene, chosen by AppManager at Start: it shows the matching set of
 * elements, posts the matching audio event, and in the intro swaps the listed renderers to the
 * intro material. Update counts time since Start, lets the "Knife" button finish the intro, and
 * applies any camera shake. Shakes come only through ShakeCamera, which works only in the outro.
 * Done loads the credits after the outro and the game after the intro.
 */
using UnityEngine;

namespace GarnoLia.ThoseWhoCrawl
{
    public class IntroManager : MonoBehaviour
    {
        [SerializeField] private Material m_introMat;
        [SerializeField] private Renderer[] m_renderers;
        [SerializeField] private Camera m_camera;
        [SerializeField] private GameObject[] m_introElements;
        [SerializeField] private GameObject[] m_outroElements;
        [SerializeField] private bool shakeCamera;
        [SerializeField] private float shakeTime = 0.01f;
        [SerializeField] private float shakeDist = 1.0f;
        [SerializeField] private float shakeammount = 1f;
        /// <summary>
        /// Time.time when ShakeCamera last started a shake; the shake stops shakeTime seconds after
        /// it.
        /// </summary>
        private float shakeStartTime;
        private Vector3 camPos = Vector3.zero;
        /// <summary>
        /// Seconds since Start, summed from deltaTime in Update.
        /// </summary>
        private float t;

        // Start is called before the first frame update
        void Start()
        {
            t = 0f;
            Cursor.lockState = CursorLockMode.Locked;
            bool outro = AppManager.Instance.IsOutro();
            foreach (GameObject element in m_outroElements)
                element.SetActive(outro);
            foreach (GameObject element in m_introElements)
                element.SetActive(!outro);

            // Captured before any shaking, so each shake offset is applied around this resting
            // position and reset back to it.
            camPos = m_camera.transform.localPosition;
            if (outro)
            {
                AppManager.Instance.GetAudio().PostEvent("Outro");
            }
            else
            {
                AppManager.Instance.GetAudio().PostEvent("Intro");
                foreach (Renderer pr in m_renderers)
                    pr.material = m_introMat;
            }
        }

        public void Update()
        {
            t += Time.deltaTime;

            // Presses in the first half second after Start are ignored, and the button does
            // nothing during the outro.
            if (!AppManager.Instance.IsOutro() && Input.GetButtonDown("Knife") && t > 0.5f)
            {
                Done();
            }

            if (shakeCamera)
            {
                // The offset scales with deltaTime; with amount 2, distance 1 and a 0.016 s frame,
                // the camera moves up to 0.032 units from rest.
                m_camera.transform.localPosition = camPos + Random.onUnitSphere * shakeammount * shakeDist * Time.deltaTime;
                if ((Time.time - shakeStartTime) > shakeTime)
                {
                    shakeCamera = false;
                }
            }
            else
            {
                m_camera.transform.localPosition = camPos;
            }
        }

        public void Done()
        {
            if (AppManager.Instance.IsOutro())
            {
                AppManager.Instance.LoadCredits();
            }
            else
            {
                AppManager.Instance.LoadGame();
            }
        }

        /// <summary>
        /// Only the outro starts a shake; during the intro the call is ignored.
        /// </summary>
        public void ShakeCamera(float ammount)
        {
            if (AppManager.Instance.IsOutro())
            {
                shakeStartTime = Time.time;
                shakeammount = ammount;
                shakeCamera = true;
            }
        }
    }
}
