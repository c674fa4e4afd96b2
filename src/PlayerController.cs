/*
 * A first-person climbing controller. FixedUpdate turns look input into camera pitch and yaw and
 * pulls the rigidbody toward whichever hands hold a grip; with no hand down, it applies a fall
 * force that grows the longer the body is airborne. Update aims two rays left and right of screen
 * center from the reticle offset and reports what each would hit. On held hand buttons it either
 * grabs a surface after a short cooldown or, with the knife button held, stabs after a longer
 * charge that spends knife durability. Hand flags set in Update are read by FixedUpdate, and
 * ResetVals and SetCameraEnabled clear them.
 */
using UnityEngine;

namespace GarnoLia.ThoseWhoCrawl
{
    public class PlayerController : MonoBehaviour
    {
        public bool MenuShow;

        public Rigidbody playerBody;
        public Camera playerCamera;
        public PlayerManager m_manager;
        [SerializeField] private int m_knivesAvailable = 2;
        /// <summary>
        /// Durability of the current knife, counting down from 1. When it reaches zero or below,
        /// Update resets it to 1 and spends one knife.
        /// </summary>
        private float m_kniveDurability = 1;
        [SerializeField] private LayerMask m_handMask;
        [SerializeField] private LayerMask m_knifeMask;
        [SerializeField] private LayerMask m_fxMask;
        [SerializeField] private LayerMask m_doorMask;
        [SerializeField] private Hand m_rHand;
        [SerializeField] private Hand m_lHand;
        [SerializeField] private float m_lookSpeedMin = 0.01f;
        [SerializeField] private float m_lookSpeedMax = 0.01f;
        [SerializeField] private float m_lookClamp = 89f;
        [SerializeField] private float m_reach = 3f;
        [SerializeField] private float m_maxWallAngle = 50f;
        /// <summary>
        /// Constant force used while a hand holds on or the player is under water. m_gravity and
        /// m_gravityFall are the two ends of the free-fall ramp, blended over the first second of
        /// falling.
        /// </summary>
        [SerializeField] private Vector3 m_gravityGrabbed = Vector3.zero;
        [SerializeField] private Vector3 m_gravity = Vector3.zero;
        [SerializeField] private Vector3 m_gravityFall = Vector3.zero;
        /// <summary>
        /// Pitch in degrees past which looking down, with both hands holding, adds an upward offset
        /// of m_yankHeight to the pull target. m_yankLowerSpeed is how many units per second Update
        /// shrinks that offset back toward zero.
        /// </summary>
        [SerializeField] private float m_yankAngle = 50;
        [SerializeField] private float m_yankHeight = .5f;
        [SerializeField] private float m_yankLowerSpeed = .5f;
        [SerializeField] private float m_moveSpeed = 1;
        [SerializeField] private float m_moveSpeedUnderwater = 1;
        [SerializeField] private float m_handCooldown = 0.01f;
        [SerializeField] private float m_kniveCooldown = 2f;

        /// <summary>
        /// Accumulated yaw and pitch in degrees; rotX is kept within plus or minus m_lookClamp.
        /// </summary>
        private float rotY, rotX;
        private Vector3 m_gravityCurr = Vector3.zero;
        private Vector3 m_gravityFallCurr = Vector3.zero;
        private Vector3 m_midpoint = Vector3.zero;
        private bool m_cameraEnabled = true;
        private bool m_lhandDown;
        private bool m_rhandDown;
        private bool m_lhandDownKnife;
        private bool m_rhandDownKnife;
        private Vector3 m_yankDir = Vector3.zero;
        /// <summary>
        /// Seconds spent airborne with no hand down, out of water and with no knife-mask surface
        /// within 2 units below; it drives the fall ramp and fall damage.
        /// </summary>
        private float fallingfor;
        /// <summary>
        /// Time of the last press, or of the last successful grab or stab, per hand. It is the
        /// start point for both the grab and the knife cooldowns.
        /// </summary>
        private float lastl;
        private float lastr;
        /// <summary>
        /// Knife charge per hand, as elapsed time over m_kniveCooldown; above 1 means ready, and
        /// GetKnifeTime turns it into a remaining fraction.
        /// </summary>
        private float knifetimerl;
        private float knifetimerr;

        private void Start()
        {
            m_cameraEnabled = true;
            m_lhandDown = false;
            m_rhandDown = false;
            m_lhandDownKnife = false;
            m_rhandDownKnife = false;
            m_kniveDurability = 1;
            if (!MenuShow)
            {
                Cursor.lockState = CursorLockMode.Locked;
            }
        }
        private void FixedUpdate()
        {
            if (m_cameraEnabled && !MenuShow)
            {
                // The manager's look setting picks a point between the minimum and maximum
                // sensitivity. When both bounds are equal, as in the field defaults, the setting
                // has no effect.
                var lookSpeed = Mathf.Lerp(m_lookSpeedMin, m_lookSpeedMax, m_manager.GetLookSpeed());
                rotY += Input.GetAxis("LookX") * lookSpeed;
                rotX += -Input.GetAxis("LookY") * lookSpeed;
                rotX = Mathf.Clamp(rotX, -m_lookClamp, m_lookClamp);
                playerCamera.transform.rotation = Quaternion.Euler(rotX, rotY, 0);
            }

            if (m_rhandDown || m_lhandDown)
            {
                // A positive rotX means looking down, since Euler x pitches downward in Unity.
                // Only with both hands down is the yank offset set to m_yankHeight upward, and
                // Update then decays it.
                if (rotX > m_yankAngle)
                {

                    if (m_rhandDown && m_lhandDown)
                    {
                        m_yankDir = Vector3.up * m_yankHeight;
                    }
                }
            }

            float speed = m_moveSpeed;
            if (m_manager.GetUnderWater()) speed = m_moveSpeedUnderwater;

            // With both hands held the pull goes to their midpoint, with one to that hand; the force
            // grows with distance, e.g. a target 2 m away at speed 1 gives force 2, like a spring.
            if (m_rhandDown && m_lhandDown || m_yankDir != Vector3.zero && m_rhandDown == m_lhandDown)
            {
                m_gravityCurr = m_gravityGrabbed;
                Vector3 dir = m_yankDir + m_midpoint - playerBody.transform.position;
                playerBody.AddForce(dir * speed);
            }
            else if (m_rhandDown)
            {
                m_gravityCurr = m_gravityGrabbed;
                Vector3 dir = m_yankDir + m_rHand.transform.position - playerBody.transform.position;
                playerBody.AddForce(dir * speed);
            }
            else if (m_lhandDown)
            {
                m_gravityCurr = m_gravityGrabbed;
                Vector3 dir = m_yankDir + m_lHand.transform.position - playerBody.transform.position;
                playerBody.AddForce(dir * speed);
            }

            //Fall
            if (!m_lhandDown && !m_rhandDown)
            {
                if (m_manager.GetUnderWater())
                {
                    m_gravityCurr = m_gravityGrabbed;
                }
                else
                    m_gravityCurr = m_gravityFallCurr;
            }

            // Gravity is applied every fixed step on top of any pull. Its value is whichever one
            // the branches above, or Update's fall ramp, last chose.
            playerBody.AddForce(m_gravityCurr);
        }

        public void ResetVals(Vector3 toPos, Quaternion rot)
        {
            playerBody.position = toPos;
            playerCamera.transform.rotation = rot;
            // DeltaAngle maps the read-back pitch into the range -180 to 180, e.g. 350 becomes
            // -10, so FixedUpdate's clamp keeps working.
            rotY = playerCamera.transform.eulerAngles.y;
            rotX = Mathf.DeltaAngle(0, playerCamera.transform.eulerAngles.x);

            m_rHand.SetOut(false);
            m_rHand.SetKnifeMode(false);
            m_rhandDownKnife = false;
            m_rhandDown = false;

            m_lHand.SetOut(false);
            m_lHand.SetKnifeMode(false);
            m_lhandDownKnife = false;
            m_lhandDown = false;

            // Both hands move to the new spot so the midpoint, and any later pull, starts there
            // rather than at the old location.
            m_lHand.transform.position = toPos;
            m_rHand.transform.position = toPos;
            m_midpoint = toPos;
            // Clearing the fall time means falling before the teleport neither ramps gravity nor
            // counts toward fall damage on the next collision.
            fallingfor = 0;

        }
        private void Update()
        {
            if (m_rhandDown || m_lhandDown)
            {
                // While holding, the yank offset shrinks toward zero; e.g. a 0.5 offset at
                // m_yankLowerSpeed 0.5 fades in one second, unless FixedUpdate sets it again
                // because the player is still looking down.
                m_yankDir = Vector3.MoveTowards(m_yankDir, Vector3.zero, m_yankLowerSpeed * Time.deltaTime);
            }
            else
            {
                m_yankDir = Vector3.zero;
            }

            // This is checked once per frame, so a 0.5 hit that takes durability from 0.3 to -0.2
            // still costs only one knife. The next knife starts at 1, and the excess is not
            // carried over.
            if(m_kniveDurability <= 0)
            {
                m_kniveDurability = 1;
                m_knivesAvailable--;
            }

            // The midpoint lies between the hand transforms, which stay where they last gripped
            // even after release.
            m_midpoint = Vector3.Lerp(m_lHand.transform.position, m_rHand.transform.position, 0.5f);

            var knife = Input.GetButton("Knife");
            var reticle = m_manager.GetReticleOffset();
            // The two rays pass through viewport points at reticle and 1 - reticle, mirrored about
            // screen center; e.g. an offset of 0.45 aims at 0.45 and 0.55.
            var lRay = Camera.main.ViewportPointToRay(new Vector3(reticle, 0.5f));
            var rRay = Camera.main.ViewportPointToRay(new Vector3(1 - reticle, 0.5f));
            // Cursor states are refreshed before the early return, so the reticle keeps updating
            // while the camera or menu blocks input.
            m_manager.SetLRetState(GripAble(lRay));
            m_manager.SetRRetState(GripAble(rRay));

            if (!m_cameraEnabled || MenuShow) return;


            // Pressing the knife button tries an interaction on the left ray, then the right. A
            // successful open, pickup or close skips the rest of the frame, including hand
            // handling.
            if (Input.GetButtonDown("Knife"))
            {
                if (ActivateInteractable(lRay))
                {
                    return;
                }
                if (ActivateInteractable(rRay))
                {
                    return;
                }
            }

            //L
            if (Input.GetButtonDown("LHand") && !m_lhandDown)
            {
                lastl = Time.time;
            }
            else if (Input.GetButton("LHand") && !m_lhandDown)
            {
                // Knife mode needs at least one knife. FindKnifeGrip additionally needs one that
                // is not already stuck in a surface.
                if (knife && m_knivesAvailable > 0)
                {
                    // Charge fraction shown to the player; e.g. holding for 1 s with
                    // m_kniveCooldown 2 gives 0.5.
                    knifetimerl = (Time.time - lastl) / m_kniveCooldown;
                    if (Time.time - lastl > m_kniveCooldown)
                    {
                        if (FindKnifeGrip(lRay, out Collider grip, out Vector3 gripPoint, out Vector3 gripNorm, out bool soft))
                        {
                            knifetimerl = 0;
                            lastl = Time.time;
                            m_lHand.UpdatePosition(gripPoint, gripNorm);
                            // A soft surface takes the knife and holds like a grip, costing 0.1
                            // durability. The hand stays down and counts toward GetKnivesInUse.
                            if (soft)
                            {
                                m_kniveDurability -= 0.1f;
                                m_lHand.SetOut(true);
                                m_lHand.SetKnifeMode(true);
                                m_lhandDown = true;
                                m_lhandDownKnife = true;

                                AppManager.Instance.GetAudio().PostEvent("Knife", this.m_lHand.gameObject);
                            }
                            else
                            {
                                // Hard hits are checked in order: a web effect on the collider
                                // itself, then an enemy or an ending in its parents, and only the
                                // first match acts. The hand is not held down, so a hard stab is a
                                // single hit.
                                var fx = grip.gameObject.GetComponent<FXWebCut>();
                                var enemy = grip.gameObject.GetComponentInParent<EnemyAI>();
                                var ending = grip.gameObject.GetComponentInParent<FXEnding>();
                                if (fx)
                                {
                                    m_kniveDurability -= 0.5f;
                                    fx.Break();
                                    AppManager.Instance.GetAudio().PostEvent("Knife", this.m_lHand.gameObject);
                                    m_lHand.SetKnifeEnemy();
                                }
                                else if (enemy)
                                {
                                    m_kniveDurability -= 0.5f;
                                    enemy.Hit();
                                    AppManager.Instance.GetAudio().PostEvent("Knife", this.m_lHand.gameObject);
                                    m_lHand.SetKnifeEnemy();
                                }
                                else if (ending)
                                {
                                    // Reaching the ending loads the outro and returns, skipping
                                    // the right hand and the fall check this frame.
                                    AppManager.Instance.LoadOutro();
                                    return;
                                }
                                else
                                {
                                    m_kniveDurability -= 0.1f;
                                    m_lHand.SetKnifeHard();
                                    AppManager.Instance.GetAudio().PostEvent("StabHard", this.m_lHand.gameObject);
                                }
                            }
                        }

                    }
                }
                else if (Time.time - lastl > m_handCooldown)
                {
                    // A plain grab waits m_handCooldown after the press, then tells the manager
                    // which collider and hand took hold.
                    if (FindGrip(lRay, out Collider grip, out Vector3 gripPoint, out Vector3 gripNorm))
                    {
                        lastl = Time.time;
                        m_lHand.UpdatePosition(gripPoint, gripNorm);
                        m_lHand.SetOut(true);
                        m_lHand.SetKnifeMode(false);
                        m_lhandDown = true;
                        m_manager.Grabbed(grip, m_lHand);
                    }
                }
            }
            else if (Input.GetButtonUp("LHand"))
            {
                knifetimerl = 0;
                m_lHand.SetOut(false);
                m_lhandDownKnife = false;
                m_lhandDown = false;
            }

            //R
            if (Input.GetButtonDown("RHand") && !m_rhandDown)
            {
                lastr = Time.time;
            }
            else if (Input.GetButton("RHand") && !m_rhandDown)
            {
                if (knife && m_knivesAvailable > 0)
                {
                    knifetimerr = (Time.time - lastr) / m_kniveCooldown;
                    if (Time.time - lastr > m_kniveCooldown)
                        if (FindKnifeGrip(rRay, out Collider grip, out Vector3 gripPoint, out Vector3 gripNorm, out bool soft))
                        {
                            knifetimerr = 0;
                            lastr = Time.time;
                            m_rHand.UpdatePosition(gripPoint, gripNorm);
                            if (soft)
                            {
                                m_kniveDurability -= 0.1f;
                                m_rHand.SetOut(true);
                                m_rHand.SetKnifeMode(true);
                                m_rhandDownKnife = true;
                                m_rhandDown = true;

                                AppManager.Instance.GetAudio().PostEvent("Knife", this.m_rHand.gameObject);
                            }
                            else
                            {
                                var fx = grip.gameObject.GetComponent<FXWebCut>();
                                var enemy = grip.gameObject.GetComponentInParent<EnemyAI>();
                                var ending = grip.gameObject.GetComponentInParent<FXEnding>();
                                if (fx)
                                {
                                    m_kniveDurability -= 0.5f;
                                    fx.Break();
                                    AppManager.Instance.GetAudio().PostEvent("Knife", this.m_rHand.gameObject);
                                    m_rHand.SetKnifeEnemy();
                                }
                                else if (enemy)
                                {
                                    m_kniveDurability -= 0.5f;
                                    enemy.Hit();
                                    AppManager.Instance.GetAudio().PostEvent("Knife", this.m_rHand.gameObject);
                                    m_rHand.SetKnifeEnemy();
                                }
                                else if (ending)
                                {
                                    AppManager.Instance.LoadOutro();
                                    return;
                                }
                                else
                                {
                                    m_kniveDurability -= 0.1f;
                                    m_rHand.SetKnifeHard();
                                    AppManager.Instance.GetAudio().PostEvent("StabHard", this.m_rHand.gameObject);
                                }
                            }
                        }
                }
                else if (Time.time - lastr > m_handCooldown)
                {
                    if (FindGrip(rRay, out Collider grip, out Vector3 gripPoint, out Vector3 gripNorm))
                    {
                        lastr = Time.time;
                        m_rHand.UpdatePosition(gripPoint, gripNorm);
                        m_rHand.SetOut(true);
                        m_rHand.SetKnifeMode(false);
                        m_rhandDown = true;
                        m_manager.Grabbed(grip, m_rHand);
                    }
                }
            }
            else if (Input.GetButtonUp("RHand"))
            {
                knifetimerr = 0;
                m_rHand.SetOut(false);
                m_rhandDownKnife = false;
                m_rhandDown = false;
            }

            // Fall time accumulates only when no hand holds, the player is out of water, and a
            // 2-unit downward ray finds nothing on the knife mask. For example, after 0.5 s the
            // fall force is halfway from m_gravity to m_gravityFall.
            if (!m_rhandDown && !m_lhandDown && !m_manager.GetUnderWater() && !Physics.Raycast(new Ray(transform.position, Vector3.down), out RaycastHit hit, 2, m_knifeMask))
            {
                fallingfor += Time.deltaTime; m_gravityFallCurr = Vector3.Lerp(m_gravity, m_gravityFall, fallingfor);
                m_gravityCurr = m_gravityFallCurr;
            }
        }

        /// <summary>
        /// Enabling releases both hands and locks the cursor. Disabling only unlocks it and leaves
        /// hand flags as they are, while FixedUpdate stops reading look input and Update stops
        /// reading buttons.
        /// </summary>
        public void SetCameraEnabled(bool val)
        {
            m_cameraEnabled = val;
            if (val)
            {
                m_lHand.SetOut(false);
                m_lhandDownKnife = false;
                m_lhandDown = false;
                m_rHand.SetOut(false);
                m_rhandDownKnife = false;
                m_rhandDown = false;
                Cursor.lockState = CursorLockMode.Locked;
            }
            else
            {
                Cursor.lockState = CursorLockMode.None;
            }
        }

        /// <summary>
        /// Every out value is defaulted first so each early return is valid. Stabbing fails when
        /// every available knife is already stuck; e.g. with one knife held in the left hand, the
        /// right hand cannot stab. The ray checks the knife, effect and door layers within m_reach,
        /// rejects the NoGrabNoKnife layer and doors, and reads softness from the Soft tag.
        /// </summary>
        public bool FindKnifeGrip(Ray ray, out Collider grip, out Vector3 gripPoint, out Vector3 gripNorm, out bool soft)
        {
            soft = false;
            gripNorm = Vector3.zero;
            gripPoint = Vector3.zero;
            grip = null;
            if (m_knivesAvailable - GetKnivesInUse() <= 0)
            {
                return false;
            }
            if (Physics.Raycast(ray, out RaycastHit hit, m_reach, m_knifeMask | m_fxMask | m_doorMask))
            {
                if (hit.collider.gameObject.layer == LayerMask.NameToLayer("NoGrabNoKnife"))
                {
                    return false;
                }
                if (hit.collider.GetComponent<Door>())
                {
                    return false;
                }
                soft = hit.collider.transform.tag == "Soft";
                gripNorm = hit.normal;
                gripPoint = hit.point;
                grip = hit.collider;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Reports the remaining charge of the hand further along, from 1 at the start down to 0
        /// when ready; e.g. left at 0.3 and right at 0 gives 0.7. It returns 0 when the knife
        /// button is not held or no knives remain.
        /// </summary>
        public float GetKnifeTime()
        {
            if (Input.GetButton("Knife") && m_knivesAvailable > 0)
            {
                if (knifetimerl > knifetimerr)
                {
                    return 1f - Mathf.Clamp01(knifetimerl);
                }
                else return 1f - Mathf.Clamp01(knifetimerr);
            }
            return 0;
        }

        public void AddKnife()
        {
            m_knivesAvailable++;
        }

        public float GetKniveDurability()
        {
            return m_kniveDurability;
        }

        public int GetKnivesAvailable()
        {
            return m_knivesAvailable;
        }

        public void RemoveAllKnives()
        {
            m_knivesAvailable = 0;
            // Durability is reset so the next knife added starts full.
            m_kniveDurability = 1;
        }

        public int GetKnivesInUse()
        {
            int ret = 0;
            if (m_rhandDownKnife)
                ret++;
            if (m_lhandDownKnife)
                ret++;
            return ret;
        }

        /// <summary>
        /// A hit on any of the four masks within reach yields ENABLED, or COMBAT if it is tagged
        /// Interactable, and no hit gives DISABLED. The NoGrab layers and slope checks of FindGrip
        /// are not applied here.
        /// </summary>
        public CursorState GripAble(Ray ray)
        {
            if (Physics.Raycast(ray, out RaycastHit hit, m_reach, m_handMask | m_knifeMask | m_fxMask | m_doorMask))
            {
                if (hit.collider.tag == "Interactable")
                {
                    return CursorState.COMBAT;
                }
                return CursorState.ENABLED;
            }

            return CursorState.DISABLED;
        }

        /// <summary>
        /// Checks run in order and return true on the first action: open a closed door, take a
        /// spawned knife, then close an open door. A knife pickup in view is therefore preferred
        /// over closing a door.
        /// </summary>
        public bool ActivateInteractable(Ray ray)
        {
            if (Physics.Raycast(ray, out RaycastHit hit, m_reach, m_doorMask))
            {
                var door = hit.collider.GetComponent<Door>();
                if (door && !door.open)
                {
                    door.Open(false);
                    return true;
                }
            }
            if (Physics.Raycast(ray, out RaycastHit hit2, m_reach, m_fxMask))
            {
                var knife = hit2.collider.GetComponent<KnifeSpawn>();
                if (knife && knife.IsSpawned())
                {
                    knife.TakeKnife();
                    return true;
                }
            }

            if (Physics.Raycast(ray, out RaycastHit hit3, m_reach, m_doorMask))
            {
                var door = hit3.collider.GetComponent<Door>();
                if (door && door.open)
                {
                    door.Close(false);
                    return true;
                }
            }

            return false;
        }

        public bool FindGrip(Ray ray, out Collider grip, out Vector3 gripPoint, out Vector3 gripNorm)
        {
            gripPoint = Vector3.zero;
            gripNorm = Vector3.zero;
            grip = null;
            if (Physics.Raycast(ray, out RaycastHit hit, m_reach, m_handMask))
            {

                if (hit.collider.gameObject.layer == LayerMask.NameToLayer("NoGrab"))
                {
                    return false;
                }
                if (hit.collider.gameObject.layer == LayerMask.NameToLayer("NoGrabNoKnife"))
                {
                    return false;
                }

                if (hit.collider.tag == "Interactable")
                {
                    return false;
                }

                Debug.DrawLine(ray.origin, hit.point, Color.green, 3);

                // A surface whose normal is within m_maxWallAngle of up is held directly; e.g.
                // with 50, a 30-degree slope is gripped but a vertical wall at 90 is not.
                if (Vector3.Angle(hit.normal, Vector3.up) < m_maxWallAngle)
                {
                    gripPoint = hit.point;
                    gripNorm = hit.normal;
                    grip = hit.collider;
                    return true;
                }
                // For a steep face, a sphere of radius 0.2 is cast down from 1 unit above the hit,
                // over 1.5 units, to find a ledge top. The first qualifying hit in the returned
                // array wins.
                var newray = new Ray(hit.point + Vector3.up, Vector3.down);
                foreach (var ledgeHit in Physics.SphereCastAll(newray, 0.2f, 1.5f, m_handMask))
                {
                    if (ledgeHit.collider.tag == "Interactable")
                        continue;
                    // SphereCastAll reports a zero point for colliders already overlapping the
                    // sphere at its start, so those entries are skipped.
                    if (ledgeHit.point == Vector3.zero)
                        continue;
                    Debug.DrawLine(newray.origin, ledgeHit.point, Color.yellow, 3);
                    if (Vector3.Angle(ledgeHit.normal, Vector3.up) < m_maxWallAngle)
                    {
                        gripPoint = ledgeHit.point;
                        gripNorm = ledgeHit.normal;
                        grip = ledgeHit.collider;
                        return true;
                    }
                }

            }
            return false;
        }

        /// <summary>
        /// Trigger contacts are passed to the manager, which owns their handling.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            m_manager.TriggerEnter(other);
        }

        private void OnTriggerExit(Collider other)
        {
            m_manager.TriggerExit(other);
        }

        /// <summary>
        /// Any collision resets the fall ramp to its starting force. Landing after more than 0.45 s
        /// of falling, with no hand down and out of water, costs 1.5 HP; e.g. a 0.5 s fall hurts
        /// and a 0.4 s fall does not.
        /// </summary>
        private void OnCollisionEnter(Collision other)
        {
            m_gravityFallCurr = m_gravity;
            if (fallingfor > 0.45f)
            {
                if (!m_lhandDown && !m_rhandDown && !m_manager.GetUnderWater())
                    m_manager.RemoveHP(1.5f, DamageType.FALL);
            }
            fallingfor = 0;
        }
    }
}
