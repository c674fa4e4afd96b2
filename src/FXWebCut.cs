/*
 * Fades a web's shader _Break value from 1 to 0 after Break is called; this class never calls
 * Break itself. Breaking adds a screen effect, posts an optional audio event, and disables the
 * object's collider and any NavMeshObstacle so the web stops blocking.
 */
using UnityEngine;
using UnityEngine.AI;

namespace GarnoLia.ThoseWhoCrawl
{
    public class FXWebCut : MonoBehaviour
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
        private float m_breakSpeed = 0.2f;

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
            // Update only finds the player and runs the fade; Break uses the m_player found here.
            if (m_player == null)
            {
                m_player = AppManager.Instance.GetPlayer();
                return;
            }

            if (m_broken)
            {
                if (m_breakCurr > 0f)
                {
                    // For example, m_breakSpeed 0.2 fades over 5 seconds; the clamp lets the value
                    // reach exactly 0 and stop.
                    m_breakCurr -= m_breakSpeed * Time.deltaTime;
                    m_breakCurr = Mathf.Clamp01(m_breakCurr);
                    SetCol(m_breakCurr);
                }
            }
        }

        public void Break()
        {
            if (m_broken) return;
            m_broken = true;
            m_player.AddScreenEffect(m_breakEffect);
            if (m_breakEvent != null)
            {
                AppManager.Instance.GetAudio().PostEvent(m_breakEvent, gameObject);
            }
            GetComponent<Collider>().enabled = false;
            NavMeshObstacle obs = GetComponent<NavMeshObstacle>();
            // The NavMeshObstacle is optional and is skipped when absent.
            if (obs)
            {
                obs.enabled = false;
            }
        }

        private void SetCol(float b)
        {
            m_materialBlock.SetFloat("_Break", b);
            m_renderer.SetPropertyBlock(m_materialBlock);
        }
    }
}
