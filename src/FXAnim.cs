/*
 * Fires an Animator trigger once when the player's body comes within m_distance of an offset
 * point. At the same moment it hides the objects in m_deleteList and adds an optional screen
 * effect. Reset undoes this so the trigger can fire again.
 */
using UnityEngine;
using UnityEngine.AI;

namespace GarnoLia.ThoseWhoCrawl
{
    public class FXAnim : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] m_deleteList;
        [SerializeField]
        private float m_distance = 0.2f;
        [SerializeField]
        private Vector3 m_distanceOffset = Vector3.zero;

        [SerializeField]
        private ScreenEffectDat m_effect;

        private bool m_done;
        private PlayerManager m_player;
        private Animator m_animator;

        private void Start()
        {
            m_done = false;
            m_animator = GetComponent<Animator>();
        }

        public void Reset()
        {
            if (m_deleteList != null)
            {
                foreach (GameObject del in m_deleteList)
                {
                    del.SetActive(true);
                }
            }
            m_done = false;
            // Rebind returns the Animator to its default state, and Update(0) applies that pose
            // now instead of on the next frame.
            m_animator.ResetTrigger("Play");
            m_animator.Rebind();
            m_animator.Update(0f);
        }

        public void Update()
        {
            if (AppManager.Instance == null) return;

            if (m_player == null)
            {
                m_player = AppManager.Instance.GetPlayer();
                return;
            }

            // m_done stops the animation from retriggering on every frame while the player stays
            // in range.
            if (!m_done && Vector3.Distance(m_player.GetPlayerBody().position, transform.position + m_distanceOffset) < m_distance)
            {
                PlayAnim();
            }
        }
        
        [ContextMenu("PlayAnim")]
        public void PlayAnim()
        {
            m_animator.SetTrigger("Play");
            if (m_deleteList != null)
            {
                foreach (GameObject del in m_deleteList)
                {
                    del.SetActive(false);
                }
            }
            m_done = true;
            // m_player is still null if PlayAnim runs from the context menu before Update has
            // found the player, and in that case the effect is skipped.
            if (m_effect != null && m_player != null)
            {
                m_player.AddScreenEffect(m_effect);
            }
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(transform.position + m_distanceOffset, m_distance);
        }

        public void ShakeCamera(float time)
        {
            // Passes 1 and the given time to the player's ShakeCamera.
            AppManager.Instance.GetPlayer().ShakeCamera(1f, time);
        }

    }
}
