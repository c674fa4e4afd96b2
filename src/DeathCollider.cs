/*
 * Kills the player when the player's body comes within m_distance of this object, checked every
 * frame.
 */
using UnityEngine;

namespace GarnoLia.ThoseWhoCrawl
{
    public class DeathCollider : MonoBehaviour
    {
        [SerializeField]
        private float m_distance = 0.2f;

        private PlayerManager m_player;


        public void Update()
        {
            if (m_player == null)
            {
                // Waits for AppManager to exist before looking up the player.
                if (AppManager.Instance == null) return;
                m_player = AppManager.Instance.GetPlayer();
                return;
            }
            
            if (Vector3.Distance(m_player.GetPlayerBody().position, transform.position) < m_distance) {
                // Die is called again on each frame the body stays inside the radius.
                m_player.Die();
            }
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(transform.position, m_distance);
        }
    }
}
