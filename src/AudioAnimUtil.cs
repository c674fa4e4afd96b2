/*
 * Posts the named audio event on m_obj through the app's audio system, and does nothing while no
 * AppManager instance exists.
 */
using UnityEngine;

namespace GarnoLia.ThoseWhoCrawl
{
    public class AudioAnimUtil : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_obj;
        
        public void PlayAudio(string s)
        {
            if (AppManager.Instance == null) return;
            AppManager.Instance.GetAudio().PostEvent(s, m_obj);
        }
    }
}
