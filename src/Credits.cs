/*
 * Sends the application back to the main menu when End is called.
 */
using UnityEngine;

namespace GarnoLia.ThoseWhoCrawl
{
    public class Credits : MonoBehaviour
    {
        public void End()
        {
            AppManager.Instance.LoadMenu();
        }
    }
}
