/*
 * Holds a bug still until the player's body comes within m_triggerDistance, then walks it through
 * the waypoints in order and destroys it after the last one.
 */
using UnityEngine;
using UnityEngine.AI;

namespace GarnoLia.ThoseWhoCrawl
{
    public class BugMover : MonoBehaviour
    {
        [SerializeField]
        private Vector3[] waypoints;

        [SerializeField]
        private float m_triggerDistance = 3f;


        [SerializeField]
        private float m_moveSpeed = 3f;

        private bool m_moving;
        private int m_index;
        private PlayerManager m_player;

        private void Update()
        {
            if (m_player == null)
            {
                // The player is looked up lazily, and this frame is skipped so the checks below
                // only run once a player reference is held.
                m_player = AppManager.Instance.GetPlayer();
                return;
            }

            if (m_moving)
            {
                // MoveTowards caps each step at m_moveSpeed times deltaTime and never overshoots
                // the waypoint; at 3 units per second and 60 fps, that is 0.05 units per frame.
                transform.position = Vector3.MoveTowards(transform.position, waypoints[m_index], m_moveSpeed * Time.deltaTime);
                // A waypoint counts as reached once the bug is within 0.01 units of it.
                if (Vector3.Distance(transform.position, waypoints[m_index]) < 0.01f)
                {
                    m_index += 1;
                    if (m_index >= waypoints.Length)
                    {
                        Destroy(gameObject);
                        return;
                    }
                }
            }
            else if (Vector3.Distance(transform.position, m_player.GetPlayerBody().position) < m_triggerDistance)
            {
                m_moving = true;
            }
        }

        private void OnDrawGizmosSelected()
        {
            foreach (Vector3 nav in waypoints)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawWireSphere(nav, 0.1f);
            }
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(transform.position, m_triggerDistance);
        }
    }
}
