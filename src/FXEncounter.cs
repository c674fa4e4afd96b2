/*
 * Reveals m_root when the player's body comes within m_distance of an offset point, posting an
 * audio event and an optional screen effect. Once m_time seconds have passed, it destroys both
 * m_root and this object.
 */
using UnityEngine;
using UnityEngine.AI;

namespace GarnoLia.ThoseWhoCrawl
{
    public class FXEncounter : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_root;

        [SerializeField]
        private float m_time = 0.2f;

        [SerializeField]
        private float m_distance = 0.2f;

        [SerializeField]
        private Vector3 m_distanceOffset = Vector3.zero;

        [SerializeField]
        private ScreenEffectDat m_effect;

        [SerializeField]
        private string m_event;

        private bool m_done;
        private PlayerManager m_player;
        private float m_startTime;

        private void Awake()
        {
            m_done = false;
            // Hidden from the start so the encounter appears only when triggered.
            m_root.SetActive(false);
        }

        public void Update()
        {
            if (m_player == null)
            {
                m_player = AppManager.Instance.GetPlayer();
                return;
            }

            if (!m_done)
            {
                if (Vector3.Distance(m_player.GetPlayerBody().position, transform.position + m_distanceOffset) < m_distance)
                {
                    PlayEncounter();
                }
            }
            else
            {
                // With m_time 0.2, the revealed object and this trigger are destroyed on the first
                // frame that comes more than 0.2 s after PlayEncounter.
                if ((Time.time - m_startTime) > m_time)
                {
                    Destroy(m_root);
                    Destroy(gameObject);
                }
            }
        }

        [ContextMenu("PlayEncounter")]
        public void PlayEncounter()
        {
            AppManager.Instance.GetAudio().PostEvent(m_event, gameObject);
            // m_done switches Update from checking distance to counting down m_time.
            m_done = true;
            m_root.SetActive(true);
            if (m_effect != null)
            {
                m_player.AddScreenEffect(m_effect);
            }
            m_startTime = Time.time;
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(transform.position + m_distanceOffset, m_distance);
        }
    }
}
