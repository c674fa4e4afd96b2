using RootMotion.FinalIK;
using UnityEngine;

namespace GarnoLia.ThoseWhoCrawl
{
    public class IKArm : MonoBehaviour
    {
        [SerializeField] private LimbIK m_limbIk;
        [SerializeField] private LayerMask m_castMask;
        private Transform m_ikTarget;

        [SerializeField] private float m_Speed = 1;
        [SerializeField] private float m_HandOffset = 1;
        [SerializeField] private float m_StepLengthOffset = 1;

        [SerializeField] private Transform m_body;
        [SerializeField] private Transform m_caster;
        private Vector3 m_target = Vector3.zero;
        private Vector3 m_targetNorm = Vector3.zero;
        bool stepped = true;

        void Start()
        {
            // A runtime target is created as a child so it moves with the arm, and the solver
            // follows it.
            m_ikTarget = new GameObject().transform;
            m_ikTarget.parent = transform;
            m_ikTarget.position = transform.position;
            m_limbIk.solver.target = m_ikTarget;
            ReTarget();
        }

        void Update()
        {
            float dist = Vector3.Distance(m_caster.position, m_target);
            // While stepped is false, a new cast happens once the caster gets within the step
            // length of the hold point. It is true until the first hold, so the arm casts again
            // while it has none. Each successful cast sets stepped back to false. Step
            // length scales with localScale.x: with offset 1 and scale 2, the threshold is 2
            // units.
            if (!stepped)
            {
                if (dist < m_StepLengthOffset * transform.localScale.x)
                {
                    ReTarget();
                }
            }
            else
            {
                if (dist > m_StepLengthOffset * transform.localScale.x)
                {
                    ReTarget();
                }
            }
            // The hand eases toward the hold point at m_Speed units per second. The same value is
            // used as degrees per second for rotation.
            m_ikTarget.position = Vector3.MoveTowards(m_ikTarget.position, m_target, m_Speed * Time.deltaTime);

            Quaternion targetRotation = Quaternion.LookRotation(m_body.forward, m_targetNorm);
            m_ikTarget.rotation = Quaternion.RotateTowards(m_ikTarget.rotation, targetRotation, m_Speed * Time.deltaTime);
        }

        private void ReTarget()
        {
            Ray ray = new Ray(m_caster.position, m_caster.forward);
            if (Physics.Raycast(ray,out RaycastHit hit,100, m_castMask))
            {
                stepped = false;
                AppManager.Instance.GetAudio().PostEvent("GrabGoo", gameObject);
                // Offset off the surface so the hand rests on it rather than inside it.
                m_target = hit.point + hit.normal * m_HandOffset;
                m_targetNorm = hit.normal;
                Debug.DrawLine(ray.origin, ray.origin + ray.direction * 0.1f, Color.magenta, 1f);
            }
        }
    }
}
