/*
 * Wraps the Wwise sound engine: it loads the default sound bank once on construction, posts named
 * events and maps option volume channels onto engine parameters. An active flag, toggled by
 * AppManager on focus and pause changes, gates every event post, but volume changes are not gated.
 */
using UnityEngine;

namespace GarnoLia.ThoseWhoCrawl
{
    public class AudioManager
    {
        private GameObject m_managerObj;
        bool m_active;

        public AudioManager(GameObject managerObj)
        {
            m_active = true;
            m_managerObj = managerObj;
            AkBankManager.LoadBank("Default", false, false); //BANK NAME
        }

        //Triggers SFX and Music
        public void PostEvent(string eventstrToPost, GameObject obj = null)
        {
            // Null or empty names, and any post while inactive, are dropped silently; without an
            // explicit object the event plays on the manager's GameObject.
            if (string.IsNullOrEmpty(eventstrToPost))
            {
                return;
            }

            if (!m_active)
            {
                return;
            }

            if(obj != null)
            {
                AkSoundEngine.PostEvent(eventstrToPost, obj);
            }
            else
            {
                AkSoundEngine.PostEvent(eventstrToPost, m_managerObj);
            }
            
        }

        //Sets the volume from the options settings.
        public void SetVolumeFromOption(float volume, eVolumeChannel slider)
        {
            // Fallback parameter name, kept for enum values that match no case.
            string strToPost = "Main";
            switch (slider)
            {
                case eVolumeChannel.MAIN:
                    strToPost = "Vol_Master";
                    // Only an exact 0 on the master channel switches the Mute state; for example,
                    // volume 0 sets Muted and also sends 0 to Vol_Master.
                    if (volume == 0)
                    {
                        Debug.Log("Muted");
                        AkSoundEngine.SetState("Mute", "Muted");
                    }
                    else
                    {
                        Debug.Log("Unmuted");
                        AkSoundEngine.SetState("Mute", "UnMuted");
                    }
                    break;
                case eVolumeChannel.AMBIENT:
                    strToPost = "Vol_Ambient";
                    break;
                case eVolumeChannel.MUSIC:
                    strToPost = "Vol_Music";
                    break;
                case eVolumeChannel.UI:
                    strToPost = "Vol_UI";
                    break;
                case eVolumeChannel.COUNT:
                    // COUNT is not a real channel, so nothing is sent.
                    return;
                default:
                    break;
            }

            AkSoundEngine.SetRTPCValue(strToPost, volume);
        }

        public void Activate(bool val)
        {
            m_active = val;
        }
    }

}
