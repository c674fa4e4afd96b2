/*
 * Shows a pause menu when Cancel is pressed, pausing the app and disabling the player's camera;
 * UnPause reverses both. Options and CloseOptions swap between the base menu and the options
 * panel.
 */
using UnityEngine;

namespace GarnoLia.ThoseWhoCrawl
{
    public class PauseScreen : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_baseOptions;
        [SerializeField]
        private GameObject m_options;

        [SerializeField]
        private PlayerController m_playerController;


        private void Awake()
        {
            m_options.SetActive(false);
            m_baseOptions.SetActive(false);
        }

        private void Update()
        {
            // The menu opens only when both panels are hidden, a player exists and its
            // controller's menu is not shown, so pressing Cancel while paused does nothing here.
            if (!m_baseOptions.activeSelf && !m_options.activeSelf && Input.GetButtonDown("Cancel") && AppManager.Instance.GetPlayer() && !AppManager.Instance.GetPlayer().GetController().MenuShow)
            {
                AppManager.Instance.SetPaused(true);
                m_baseOptions.SetActive(true);
                m_options.SetActive(false);
                // Camera input stays disabled while the menu is up and is restored in UnPause.
                m_playerController.SetCameraEnabled(false);
            }
        }

        public void UnPause()
        {
            AppManager.Instance.SetPaused(false);
            m_baseOptions.SetActive(false);
            m_options.SetActive(false);
            m_playerController.SetCameraEnabled(true);
        }

        public void CloseOptions()
        {
            m_baseOptions.SetActive(true);
            m_options.SetActive(false);

        }

        public void Options()
        {
            m_baseOptions.SetActive(false);
            m_options.SetActive(true);

        }

        public void ExitGame()
        {
            Application.Quit();
        }

    }
}
