/*
 * Applies the current options and closes the options panel on whichever of the main menu and pause
 * screen is assigned; either may be left empty.
 */
using UnityEngine;

namespace GarnoLia.ThoseWhoCrawl
{
    public class OptionsMenu : MonoBehaviour
    {
        [SerializeField] private MainMenu m_mainMenu;
        [SerializeField] private PauseScreen m_pauseMenu;

        public void ExitOptions()
        {
            AppManager.Instance.GetOptions().ApplyOptions();

            if(m_mainMenu)
            {
                m_mainMenu.CloseOptions();
            }
            if (m_pauseMenu)
            {
                m_pauseMenu.CloseOptions();
            }
        }
    }
}
