/*
 * Moves the parent object and all its children from one layer to another while the player's body
 * is within m_distance; ResetFX moves them back to m_fromlayer.
 */
using UnityEngine;
using UnityEngine.AI;

namespace GarnoLia.ThoseWhoCrawl
{
    public class FXOneWay : MonoBehaviour
    {
        [SerializeField]
        private string m_fromlayer = "";
        [SerializeField]
        private string m_tolayer = "";
        [SerializeField]
        private float m_distance = 0.2f;

        private PlayerManager m_player;

        public void Update()
        {
            if (m_player == null)
            {
                m_player = AppManager.Instance.GetPlayer();
                return;
            }

            if (Vector3.Distance(m_player.GetPlayerBody().position, transform.position) < m_distance)
            {
                // Play runs again on each frame the player stays in range, assigning the same
                // layer each time.
                Play();
            }
        }

        public void ResetFX()
        {
            // GetComponentsInChildren includes the parent itself and, by default, skips inactive
            // children.
            Transform[] all = transform.parent.GetComponentsInChildren<Transform>();
            foreach (Transform child in all)
            {
                child.gameObject.layer = LayerMask.NameToLayer(m_fromlayer);
            }
        }

        public void Play()
        {
            Transform[] all = transform.parent.GetComponentsInChildren<Transform>();
            foreach (Transform child in all)
            {
                child.gameObject.layer = LayerMask.NameToLayer(m_tolayer);
            }
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawSphere(transform.position, m_distance);
        }
    }
}
