/*
 * Breaks a web when the player's body comes within m_breakDistance, adding a screen effect and
 * posting an optional audio event. It then fades the shader's _Break value from 1 to 0 at
 * m_breakSpeed per second.
 */
using UnityEngine;
using UnityEngine.AI;

namespace GarnoLia.ThoseWhoCrawl
{
    public class FXWeb : MonoBehaviour
    {
        [SerializeField]
        private ScreenEffectDat m_breakEffect;

        [SerializeField]
        private string m_breakEvent;

        private Renderer m_renderer;
        private MaterialPropertyBlock m_materialBlock;
        private PlayerManager m_player;
        private bool m_broken;

        [SerializeField]
        private float m_breakDistance = 0.2f;

        [SerializeField]
        private float m_breakSpeed = 0.2f;

        /// <summary>
        /// 1 stands for the intact web; Start resets it and pushes it to the shader.
        /// </summary>
        private float m_breakCurr = 1f;

        private void Start()
        {
            m_broken = false;
            m_renderer = GetComponent<Renderer>();
            m_materialBlock = new MaterialPropertyBlock();
            m_breakCurr = 1f;
            SetCol(m_breakCurr);
        }


        public void Update()
        {
            if (m_player == null)
            {
                m_player = AppManager.Instance.GetPlayer();
                return;
            }

            if (!m_broken)
            {
                if (Vector3.Distance(m_player.GetPlayerBody().position, transform.position) < m_breakDistance)
                {
                    Break();
                }
            }
            else
            {
                if (m_breakCurr > 0f)
                {
                    // With m_breakSpeed 0.2, the fade takes 5 seconds; Clamp01 lands exactly on 0,
                    // which ends the updates.
                    m_breakCurr -= m_breakSpeed * Time.deltaTime;
                    m_breakCurr = Mathf.Clamp01(m_breakCurr);
                    SetCol(m_breakCurr);
                }
            }
        }

        public void Break()
        {
            // Repeat calls are ignored, so the effect and sound fire once.
            if (m_broken) return;
            m_broken = true;
            m_player.AddScreenEffect(m_breakEffect);
            // The sound is skipped only when no event name is assigned.
            if (m_breakEvent != null)
            {
                AppManager.Instance.GetAudio().PostEvent(m_breakEvent, gameObject);
            }
        }

        private void SetCol(float b)
        {
            m_materialBlock.SetFloat("_Break", b);
            m_renderer.SetPropertyBlock(m_materialBlock);
        }
    }
}
