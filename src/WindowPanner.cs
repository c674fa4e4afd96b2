/*
 * Lets the player step through screen modes with left and right inputs, saving each choice to the
 * options and showing its name on a label.
 */
using TMPro;
using UnityEngine;

namespace GarnoLia.ThoseWhoCrawl
{
    public class WindowPanner : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI m_label;


        public void Start()
        {
            m_label.text = GetName(AppManager.Instance.GetOptions().GetScreenMode());
        }

        public void RightInput()
        {
            FullScreenMode mode = AppManager.Instance.GetOptions().GetScreenMode();
            // Right cycles FullScreen to Windowed Fullscreen to Windowed and back to FullScreen; a
            // maximized window goes to Windowed, and no step leads into Maximized.
            switch (mode)
            {
                case FullScreenMode.ExclusiveFullScreen:
                    mode = FullScreenMode.FullScreenWindow;
                    break;
                case FullScreenMode.FullScreenWindow:
                    mode = FullScreenMode.Windowed;
                    break;
                case FullScreenMode.MaximizedWindow:
                    mode = FullScreenMode.Windowed;
                    break;
                case FullScreenMode.Windowed:
                    mode = FullScreenMode.ExclusiveFullScreen;
                    break;
            }

            m_label.text = GetName(mode);
            AppManager.Instance.GetOptions().SetScreenMode(mode);
        }

        public void LeftInput()
        {
            FullScreenMode mode = AppManager.Instance.GetOptions().GetScreenMode();
            // Left runs the cycle backwards, FullScreen to Windowed to Windowed Fullscreen and
            // back to FullScreen; a maximized window goes to Windowed Fullscreen.
            switch (mode)
            {
                case FullScreenMode.ExclusiveFullScreen:
                    mode = FullScreenMode.Windowed;
                    break;
                case FullScreenMode.FullScreenWindow:
                    mode = FullScreenMode.ExclusiveFullScreen;
                    break;
                case FullScreenMode.MaximizedWindow:
                    mode = FullScreenMode.FullScreenWindow;
                    break;
                case FullScreenMode.Windowed:
                    mode = FullScreenMode.FullScreenWindow;
                    break;
            }

            m_label.text = GetName(mode);
            AppManager.Instance.GetOptions().SetScreenMode(mode);
        }

        /// <summary>
        /// Maps each mode to its label text, with line breaks for the two-line names; any other
        /// value gives "NULL".
        /// </summary>
        public string GetName(FullScreenMode v)
        {
            switch (v)
            {
                case FullScreenMode.ExclusiveFullScreen:
                    return "FullScreen";
                case FullScreenMode.FullScreenWindow:
                    return "Windowed\nFullscreen";
                case FullScreenMode.MaximizedWindow:
                    return "Maximized\nWindow";
                case FullScreenMode.Windowed:
                    return "Windowed";
            }

            return "NULL";
        }
    }
}
