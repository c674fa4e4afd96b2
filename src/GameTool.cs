/*
 * Debug helper that, on Awake, destroys its direct children and itself and logs a warning. Its
 * context-menu command moves the player to a chosen area by setting and then loading a checkpoint.
 */
using UnityEngine;

namespace GarnoLia.ThoseWhoCrawl
{
    public class GameTool : MonoBehaviour
    {
        [SerializeField, Min(0)]
        int m_areaToTeleport;

        public void Awake()
        {
            foreach (Transform t in transform.GetComponentInChildren<Transform>())
            {
                Destroy(t.gameObject);
            }
            Debug.LogWarning("Debugger Present");
            Destroy(gameObject);
        }

        [ContextMenu("TeleportPlayer")]
        public void TeleportPlayer()
        {
            AppManager.Instance.GetPlayer().SetCheckpoint(m_areaToTeleport);
            AppManager.Instance.GetPlayer().LoadCheckpoint();
        }
    }
}
