/*
 * Each frame, aims each stub finger joint at its finger and makes the player's lamp flicker while
 * the hand is active and the player's camera points toward it. Context-menu commands switch the
 * finger IK solvers between local and world target sets and copy positions between the two sets.
 * It also runs in edit mode, so the stub aiming works in the editor, while the lamp code waits for
 * an AppManager instance and a player.
 */
using RootMotion.FinalIK;
using UnityEngine;

namespace GarnoLia.ThoseWhoCrawl
{
    [ExecuteInEditMode]
    public class HandStepperManager : MonoBehaviour
    {
        PlayerManager m_player;
        [SerializeField] Transform m_root;
        [SerializeField] Transform[] m_stubFingers;
        [SerializeField] Transform[] m_fingers;
        [SerializeField] Transform[] m_fingerTargets;
        [SerializeField] Transform[] m_fingerWorldTargets;
        [SerializeField] LimbIK[] m_fingerIk;
        public void Update()
        {
            for (int i = 0; i < m_stubFingers.Length; i++)
            {
                // Each stub looks at the finger of the same index, then turns a further 90 degrees
                // about its local Y; m_fingers must be at least as long as m_stubFingers.
                m_stubFingers[i].rotation = Quaternion.LookRotation(m_fingers[i].position - m_stubFingers[i].position, Vector3.up);
                m_stubFingers[i].rotation *= Quaternion.Euler(new Vector3(0, 90, 0));
            }
            if (m_player == null)
            {
                // In edit mode there may be no AppManager, so the lamp code is skipped.
                if (AppManager.Instance == null)
                    return;
                m_player = AppManager.Instance.GetPlayer();
                return;
            }
            if (m_root.gameObject.activeSelf)
            {
                Vector3 toPlayer = m_player.GetPlayerBody().position - m_fingers[0].position;
                // toPlayer runs from the first finger to the player; a negative dot means the
                // camera points back toward the hand.
                m_player.SetLampFlicker(Vector3.Dot(toPlayer, m_player.GetController().playerCamera.transform.forward) < 0);
            }
        }
        public void Exit()
        {
            // Turns the lamp off, since Update sets it only while the root is active; this needs
            // m_player to be set already.
            m_player.SetLampFlicker(false);
        }

        [ContextMenu("SetWorld")]
        public void SetWorld()
        {
            // The target arrays are matched by index to m_fingerIk and must be at least as long.
            for (int i = 0; i < m_fingerIk.Length; i++)
            {
                m_fingerIk[i].solver.target = m_fingerWorldTargets[i];
            }
        }

        [ContextMenu("SetLocal")]
        public void SetLocal()
        {
            for (int i = 0; i < m_fingerIk.Length; i++)
            {
                m_fingerIk[i].solver.target = m_fingerTargets[i];
            }
        }

        [ContextMenu("SetLocalToWorld")]
        public void SetLocalToWorld()
        {
            // Copies positions only; the solvers keep whichever target set they use.
            for (int i = 0; i < m_fingerIk.Length; i++)
            {
                m_fingerTargets[i].position = m_fingerWorldTargets[i].position;
            }
        }

        [ContextMenu("SetWorldToLocal")]
        public void SetWorldToLocal()
        {
            for (int i = 0; i < m_fingerIk.Length; i++)
            {
                m_fingerWorldTargets[i].position = m_fingerTargets[i].position;
            }
        }
    }
}
