/*
 * Drives a procedural leg target that stays planted on the ground and steps back toward a home
 * anchor. TryMove is meant to be called repeatedly. When the foot is far from home or has lost its
 * hold, it casts a ray down from the caster. If the ray finds ground, it starts an arced step in a
 * coroutine; if not, it slides the foot toward home with the animator enabled. Init reparents the
 * leg under a root and DeInit restores the original parent, while Moving blocks new steps until
 * the current one finishes.
 */
using UnityEngine;

namespace GarnoLia.ThoseWhoCrawl
{
    public class LegStepper_Full : MonoBehaviour
    {
        public bool makeSound;

        [SerializeField] private float badHoldSpeed = 1.5f;
        [SerializeField] private float wantStepAtDistance = 2f;
        [SerializeField, Range(0f, 1f)] private float stepOvershootFraction = 0.8f;
        [SerializeField] private float moveDuration = 1.5f;
        [SerializeField] private LayerMask groundRaycastMask = ~0;
        [SerializeField] private Animator m_animator;
        [SerializeField] private UnityEngine.AI.NavMeshAgent m_agent;

        //External Anchors
        [SerializeField] private Transform homeTransform;
        [SerializeField] private Transform casterTransform;
        [SerializeField] private Transform Offset;
        [SerializeField] private Transform Parent;

        [SerializeField] private float stepHeight;
        [SerializeField] private float armLength;

        private bool goodHold = false;
        private Transform originalParent;
        private Coroutine moveCoroutine;

        public bool Moving { get; private set; } = false;

        public void Init(Transform root)
        {
            originalParent = transform.parent;
            Moving = false;
            transform.SetParent(root);
            TryMove();
        }
        public void TryMove()
        {
            if (Moving)
                return;

            // A step is considered when the foot is more than wantStepAtDistance from home, or
            // whenever the last raycast found no ground, so a lost hold re-tests the ground on
            // every call.
            if (Vector3.Distance(transform.position, homeTransform.transform.position) > wantStepAtDistance || !goodHold)
            {
                if (GetGroundedEndPosition(out Vector3 endPos, out Vector3 endNormal))
                {
                    // The end rotation keeps home's forward flattened onto the hit surface, with
                    // the surface normal as up.
                    Quaternion endRot = Quaternion.LookRotation(Vector3.ProjectOnPlane(homeTransform.transform.forward, endNormal), endNormal);
                    if (goodHold)
                    {
                        if (m_animator != null)
                        {
                            m_animator.enabled = false;
                        }

                        // Step time shrinks as agent speed rises: with moveDuration 1.5 and agent
                        // speed 2.5 the step takes 1.5 / 3 = 0.5 s, and the added 0.5 keeps the
                        // divisor positive at speed zero.
                        StartCoroutine(MoveToPointCoroutine(endPos, endRot, moveDuration / (m_agent == null ? 1 : m_agent.speed + 0.5f)));
                    }
                }
            }

            if (!goodHold)
            {
                if (m_animator != null)
                {
                    m_animator.enabled = true;
                }

                // With no ground under the caster, the foot drifts home at badHoldSpeed times
                // agent speed per second. The same number is used as degrees per second for the
                // rotation.
                transform.position = Vector3.MoveTowards(transform.position, homeTransform.position, badHoldSpeed * (m_agent == null ? 1f : m_agent.speed) * Time.deltaTime);
                transform.rotation = Quaternion.RotateTowards(transform.rotation, homeTransform.rotation, badHoldSpeed * (m_agent == null ? 1f : m_agent.speed) * Time.deltaTime);
            }

        }

        /// <summary>
        /// Returns true in both branches, so success is not the signal. Whether the ray hit ground
        /// within armLength is recorded in goodHold, and a miss yields home's position and up
        /// instead.
        /// </summary>
        bool GetGroundedEndPosition(out Vector3 position, out Vector3 normal)
        {
            RaycastHit hit;
            if (Physics.Raycast(casterTransform.transform.position, -casterTransform.transform.up, out hit, armLength, groundRaycastMask))//看到的点是否可用
            {
                position = hit.point;
                normal = hit.normal;
                goodHold = true;
                return true;
            }
            else
            {
                position = homeTransform.transform.position;
                normal = homeTransform.transform.up;
                goodHold = false;
                return true;
            }
        }

        /// <summary>
        /// Puts the leg back under its original parent; the root passed in stays where it is.
        /// </summary>
        internal void DeInit(Transform root)
        {
            Moving = false;
            if (originalParent != null) this.transform.SetParent(originalParent);
        }

        System.Collections.IEnumerator MoveToPointCoroutine(Vector3 endPoint, Quaternion endRot, float moveTime)
        {
            Moving = true;
            Vector3 startPoint = transform.position;
            Quaternion startRot = transform.rotation;
            // This is the control point of a quadratic Bezier curve: the midpoint raised by
            // stepHeight along home's up, so the foot arcs over instead of sliding.
            Vector3 centerPoint = (startPoint + endPoint) / 2;
            centerPoint += homeTransform.transform.up * stepHeight;
            float timeElapsed = 0;

            do
            {
                // The do-while always runs at least one frame. The final frame's fraction can pass
                // 1, which Vector3.Lerp and Quaternion.Slerp clamp, so the foot lands exactly on
                // the end pose.
                timeElapsed += Time.deltaTime;
                float normalizedValue = timeElapsed / moveTime;

                // Nested lerps evaluate the Bezier curve. At fraction 0.5 the result is a quarter
                // of start, half of center and a quarter of end, so the foot peaks at half of
                // stepHeight above the straight path.
                transform.position = Vector3.Lerp(
                    Vector3.Lerp(startPoint, centerPoint, normalizedValue),
                    Vector3.Lerp(centerPoint, endPoint, normalizedValue),
                    normalizedValue);

                transform.rotation = Quaternion.Slerp(startRot, endRot, normalizedValue);

                yield return null;
            }
            while (timeElapsed < moveTime);


            Moving = false;
            
            if(makeSound)
            AppManager.Instance.GetAudio().PostEvent("Enemy_Grab", this.gameObject);
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(transform.position, 0.05f);
            Gizmos.DrawWireSphere(homeTransform.position, 0.05f);
            Gizmos.DrawRay(casterTransform.transform.position, -casterTransform.transform.up * armLength);
        }
    }
}
