/*
 * Cycles a renderer's texture offset through the m_frames list, one step every m_speed seconds,
 * using a MaterialPropertyBlock so the shared material is not modified.
 */
using System;
using UnityEngine;

namespace GarnoLia.ThoseWhoCrawl
{
    public class BugAnimator : MonoBehaviour
    {
        [SerializeField]
        private float m_speed;
        
        [SerializeField]
        private float m_movetime = 3f;

        [SerializeField]
        private Vector4[] m_frames;

        private Renderer m_renderer;
        /// <summary>
        /// Reused for every frame change, so setting the offset does not create a per-renderer
        /// material instance.
        /// </summary>
        private MaterialPropertyBlock m_materialBlock;
        private float m_lastFrame;
        private int m_currentFrame;
        private float m_lastMove;

        private void Awake()
        {
            m_renderer = GetComponent<Renderer>();
            m_materialBlock = new MaterialPropertyBlock();
            m_lastFrame = 0f;
        }

        private void Update()
        {

            // m_lastFrame starts at 0, so the first step comes as soon as game time reaches
            // m_speed. m_currentFrame starts at 0, so the first entry shown is index 1.
            if (Time.time - m_lastFrame >= m_speed)
            {
                SetFrame(m_currentFrame + 1);
            }

            if (Time.time - m_lastMove >= m_movetime)
            {
                UnityEngine.AI.NavMeshHit hit;
                // Picks a random point within 10 units of the bug and finds the nearest NavMesh
                // position within 10 units of that point, limited to area mask 1.
                UnityEngine.AI.NavMesh.SamplePosition(UnityEngine.Random.insideUnitSphere * 10 + transform.position, out hit, 10, 1);
                Vector3 target = hit.position;
            }
        }

        /// <summary>
        /// Wraps to frame 0 past the last entry.
        /// </summary>
        private void SetFrame(int index)
        {
            m_lastFrame = Time.time;
            m_currentFrame = index;
            if (m_currentFrame >= m_frames.Length)
            {
                m_currentFrame = 0;
            }

            m_materialBlock.SetVector("_MainOffset", m_frames[m_currentFrame]);
            m_renderer.SetPropertyBlock(m_materialBlock);
        }

    }
}
