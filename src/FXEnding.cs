/*
 * Runs the ending scene. When the player comes within m_OpenDistance it fires the Animator's Play
 * trigger; within m_fxDistance it adds the screen effect and calls SetLampEnding on the player;
 * and on every frame it turns m_eye toward the player within clamped angles. Each distance event
 * fires once until Reset clears its flag.
 */
using UnityEngine;
using UnityEngine.AI;

namespace GarnoLia.ThoseWhoCrawl
{
    public class FXEnding : MonoBehaviour
    {
        [SerializeField]
        private float m_OpenDistance = 0.2f;
        [SerializeField]
        private float m_fxDistance = 0.2f;
        [SerializeField]
        private float minimumX;
        [SerializeField]
        private float maximumX;
        [SerializeField]
        private float minimumY;
        [SerializeField]
        private float maximumY;

        [SerializeField]
        private ScreenEffectDat m_effect;

        [SerializeField]
        private Transform m_eye;

        private bool m_fxDone;
        private bool m_open;
        private PlayerManager m_player;
        private Animator m_animator;


        private Quaternion baseRotation;
        private Quaternion targetRotation;

        private void Start()
        {
            targetRotation = m_eye.rotation;
            baseRotation = m_eye.rotation;
            m_fxDone = false;
            m_open = false;
            m_animator = GetComponent<Animator>();
        }

        public void Reset()
        {
            m_fxDone = false;
            // Reset clears both flags and rewinds the Animator, but does not undo the lamp call or
            // the screen effect.
            m_open = false;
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

            if (!m_open && Vector3.Distance(m_player.GetPlayerBody().position, transform.position) < m_OpenDistance)
            {
                PlayAnim();
            }

            // The two radii are independent, so either event may fire first, depending on their
            // sizes.
            if (!m_fxDone && Vector3.Distance(m_player.GetPlayerBody().position, transform.position) < m_fxDistance)
            {
                m_fxDone = true;
                if (m_effect != null && m_player != null)
                {
                    m_player.AddScreenEffect(m_effect);
                }
                m_player.SetLampEnding();
            }

            // LookAt aims the eye straight at the player's body; the clamp below then holds it
            // inside the allowed range of angles.
            m_eye.LookAt(m_player.GetPlayerBody());
            // localEulerAngles are reported in 0..360, so each angle is mapped to -180..180 before
            // clamping; for example, 350° becomes -10°, which limits of -30 and 30 leave
            // unchanged.
            float angleX = normAngle(m_eye.localEulerAngles.x);
            float angleY = normAngle(m_eye.localEulerAngles.y);
            float angleZ = normAngle(m_eye.localEulerAngles.z);

            // Only X and Y are clamped; Z keeps its normalized value.
            m_eye.localEulerAngles = new Vector3(Mathf.Clamp(angleX, minimumX, maximumX), Mathf.Clamp(angleY, minimumY, maximumY), angleZ);
        }

        [ContextMenu("PlayAnim")]
        public void PlayAnim()
        {
            m_animator.SetTrigger("Play");
            m_open = true;
        }


        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(transform.position, m_OpenDistance);
            Gizmos.DrawWireSphere(transform.position, m_fxDistance);
        }

        private float normAngle(float angle)
        {
            if (angle > 180f) angle -= 360f;
            if (angle < -180f) angle += 360f;
            return angle;
        }
    }
}
