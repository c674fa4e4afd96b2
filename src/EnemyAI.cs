/*
 * Drives a crawling enemy that wanders between preset points on the navmesh, chases the player
 * once it sees or nears them, and runs away when hit or when water blocks its way. Update runs a
 * three-state machine (IDLE, FLEE, ENRAGED) every frame once a player exists, switching states
 * through Agro, DeAgro and Flee, with m_timeinState and m_seeTime as shared timers that those
 * calls reset. The body transform and the NavMeshAgent follow each other at a fixed vertical
 * offset, whichever one is driving. A coroutine steps the leg steppers in two alternating groups,
 * and the player's lamp flickers while the player's camera points toward the enemy within agro
 * range with nothing between them.
 */
using RootMotion.FinalIK;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

namespace GarnoLia.ThoseWhoCrawl
{
    public class EnemyAI : MonoBehaviour
    {
        public Vector3 KnifePoint;
        public Vector3 KnifeNorm;
        /// <summary>
        /// When false, OnEnable skips agent setup and Update stops after the lamp check, only
        /// holding the Moving animation on.
        /// </summary>
        [SerializeField] private bool m_preformAI = true;
        [SerializeField] private bool m_doAgro = true;
        /// <summary>
        /// Radius from the body that counts as "agroed" in Update and for the lamp flicker.
        /// </summary>
        [SerializeField] private float m_maxagroDist = 6.6f;
        /// <summary>
        /// Within this radius a clear line to the player makes the enemy agro at once. With both
        /// defaults at 6.6, any clear line inside agro range does so.
        /// </summary>
        [SerializeField] private float m_superAgroDist = 6.6f;
        [SerializeField] private float m_rotSpeed = 1.6f;
        /// <summary>
        /// Cooldown in seconds between attacks and door thumps, compared against Time.time -
        /// m_lastAttack.
        /// </summary>
        [SerializeField] private float m_attackSpeed = 1.6f;
        [SerializeField] private float m_attackDist = 0.3f;
        /// <summary>
        /// Distance the enemy must put between itself and the player before a flee started by Hit
        /// or by water ends.
        /// </summary>
        [SerializeField] private float m_hitDist = 0.3f;
        [SerializeField] private float m_damage = 0.3f;
        [SerializeField] private float m_damagePush = 100f;
        [SerializeField] private float m_fleeSpeed = 2f;
        [SerializeField] private float m_agroSuperSpeed = 2f;
        [SerializeField] private float m_agroSpeed = 2f;
        [SerializeField] private float m_idleSpeed = 1f;
        [Header("AI")]
        [SerializeField] private Transform m_root;
        [SerializeField] private ScreenEffectDat m_chaseDat;
        [SerializeField] private LayerMask m_worldMask;
        /// <summary>
        /// Stepper groups that take turns in LegUpdateCoroutine; each needs at least one entry,
        /// since the coroutine reads index 0 of both.
        /// </summary>
        private List<LegStepper_Full> ArmsR;
        private List<LegStepper_Full> ArmsL;
        /// <summary>
        /// Serves both as the idle wander points and as flee destinations, so it must not be empty.
        /// </summary>
        [SerializeField] private Vector3[] m_fleePos;
        [SerializeField] private NavMeshAgent m_agent;
        [SerializeField] public Transform m_body;
        [SerializeField] private Animator m_animator;
        private PlayerManager m_player;
        private state m_eState;
        private state m_lastState;
        private float m_lastAttack;
        /// <summary>
        /// Set by Flee; FLEE ends once the player is farther than this.
        /// </summary>
        private float m_requiredFlee;
        private bool m_moving;
        /// <summary>
        /// Time of the last start/stop switch; with m_stopwait it times the idle walk/pause cycle.
        /// </summary>
        private float m_laststop;
        private float m_stopwait;
        private float m_timeinState;
        /// <summary>
        /// Seconds of sight (in IDLE) or of blocked sight (in ENRAGED), reset by Agro, DeAgro and a
        /// clear line while enraged.
        /// </summary>
        private float m_seeTime;
        /// <summary>
        /// Door thumps left before giving up; the int overload of Random.Range excludes its
        /// maximum, so this is 4 or 5.
        /// </summary>
        private int m_thumps = 3;
        private enum state { IDLE, FLEE, ENRAGED }
        private LegStepper_Full[] m_steppers;
        /// <summary>
        /// Set in OnDestroy so that OnDisable, which also runs during destruction, returns early.
        /// </summary>
        private bool m_destroyed;
        private Coroutine m_legRoutine;

        private void OnEnable()
        {
            m_destroyed = false;
            m_thumps = UnityEngine.Random.Range(4, 6);
            ArmsL = new List<LegStepper_Full>();
            ArmsR = new List<LegStepper_Full>();
            // The first stepper found goes to the left group, the second to the right, and each
            // later one goes to either side at random. With four steppers, a possible split is
            // L={0,3}, R={1,2}.
            m_steppers = m_root.GetComponentsInChildren<LegStepper_Full>();
            int count = 2;
            foreach (var item in m_steppers)
            {
                if (count == 2)
                {
                    ArmsL.Add(item);
                }
                else if (count == 1)
                {
                    ArmsR.Add(item);
                }
                else
                {
                    float rand = UnityEngine.Random.Range(0f, 1.0f);
                    if (rand > 0.5f)
                    {
                        ArmsL.Add(item);
                    }
                    else
                    {
                        ArmsR.Add(item);
                    }
                }
                count--;
                // Each stepper is initialised against the shared root before the leg coroutine
                // starts moving it.
                item.Init(m_root);
            }

            m_legRoutine = StartCoroutine(LegUpdateCoroutine());
            if (m_preformAI)
            {
                m_player = AppManager.Instance.GetPlayer();
                m_agent.enabled = true;
                // Starts wandering toward a random preset point right away.
                m_agent.SetDestination(GetRandomNav());
            }
        }

        private void OnDestroy()
        {
            m_destroyed = true;
        }

        private void OnDisable()
        {
            // Teardown runs only when this component alone is disabled on an active object;
            // destruction or an inactive object or parent returns before DeInit and before the
            // coroutine stops.
            if (m_destroyed)
            {
                return;
            }
            if (transform.parent && !transform.parent.gameObject.activeSelf)
            {
                return;
            }
            if (!gameObject.activeSelf)
            {
                return;
            }
            foreach (var item in m_steppers)
            {
                item.DeInit(m_root);
            }
            if (m_legRoutine != null)
            {
                StopCoroutine(m_legRoutine);
                m_legRoutine = null;
            }
        }

        private void Update()
        {
            // Nothing runs until the player exists; the frame that first finds it also returns.
            if (m_player == null)
            {
                m_player = AppManager.Instance.GetPlayer();
                return;
            }

            bool agroed = Vector3.Distance(m_body.transform.position, m_player.GetPlayerBody().position) < m_maxagroDist;
            // player loc realtive to head
            Vector3 toPlayer = m_player.GetPlayerBody().position - m_body.position;
            // A negative dot means the camera points back toward the enemy. Together with a clear
            // line, the lamp then flickers only while the enemy is also within m_maxagroDist.
            if (Vector3.Dot(toPlayer, m_player.GetController().playerCamera.transform.forward) < 0 && !Physics.Linecast(m_body.position, m_player.GetPlayerBody().position, m_worldMask))
            {
                // if player cannot see head
                m_player.SetLampFlicker(agroed); // flicker lamp
            }
            else
            {
                m_player.SetLampFlicker(false);
            }

            if (!m_preformAI)
            {
                m_animator.SetBool("Moving",true);
                return;
            }

            if (m_agent.enabled)
            {
                // While the agent is enabled it moves and the body follows 0.209 below it. While
                // it is disabled (attacking or thumping), the agent is placed back over the body
                // so the two stay in step.
                m_body.transform.position = m_agent.transform.position + new Vector3(0, -0.209f, 0);
            }
            else
            {
                m_agent.transform.position = m_body.transform.position + new Vector3(0, 0.209f, 0);
            }

            m_timeinState += Time.deltaTime;

            switch (m_eState)
            {
                case state.IDLE:
                    m_agent.enabled = true;
                    RotateToward(m_body.transform.position + m_agent.transform.forward);

                    // Picks a new wander point on arrival within 0.5 units, or after 20 seconds,
                    // so a point the agent cannot reach does not hold it forever.
                    if (Vector3.Distance(m_body.transform.position, m_agent.destination) < 0.5 || m_timeinState > 20)
                    {
                        m_timeinState = 0;
                        m_agent.enabled = true;
                        m_agent.SetDestination(GetRandomNav());
                    }

                    // Alternates walking and pausing. Each switch sets a new random wait: 1 to 19
                    // whole seconds from StartMoving, 1 to 4 from StopMoving.
                    if (Time.time - m_laststop > m_stopwait)
                    {
                        if (m_moving)
                        {
                            StopMoving();
                        }
                        else
                        {
                            StartMoving();
                        }
                    }
                    if (m_doAgro && agroed)
                    {
                        // Sight builds up only while the body faces the player with a clear line;
                        // more than 0.2 s of it triggers the chase. The superAgro check below can
                        // trigger it in the same frame without any buildup.
                        if (m_seeTime > 0.2)
                        {
                            Agro();
                        }
                        else
                        {
                            Vector3 fromPlayer = m_body.position - m_player.GetPlayerBody().position;
                            if (m_doAgro && Vector3.Dot(fromPlayer, m_body.forward) < 0)
                            {
                                if (!Physics.Linecast(m_body.position, m_player.GetPlayerBody().position, m_worldMask))
                                {
                                    m_seeTime += Time.deltaTime;
                                }
                            }

                            if (Vector3.Distance(m_body.transform.position, m_player.GetPlayerBody().position) < m_superAgroDist)
                            {
                                if (!Physics.Linecast(m_body.position, m_player.GetPlayerBody().position, m_worldMask))
                                {
                                    Agro();
                                }
                            }
                        }
                    }
                    break;
                case state.FLEE:

                    // Turns to face the player while backing away along the agent path, and leaves
                    // for IDLE once far enough or at the flee point.
                    m_agent.speed = m_fleeSpeed;
                    m_agent.enabled = true;
                    RotateToward(m_player.GetPlayerBody().position);
                    if (Vector3.Distance(m_body.transform.position, m_player.GetPlayerBody().position) > m_requiredFlee)
                    {
                        StopMoving();
                        m_eState = state.IDLE;
                        m_timeinState = 0;
                        m_lastState = state.FLEE;
                    }

                    if (Vector3.Distance(m_body.transform.position, m_agent.destination) < 0.5)
                    {
                        StopMoving();
                        m_eState = state.IDLE;
                        m_timeinState = 0;
                        m_lastState = state.FLEE;
                    }
                    break;
                case state.ENRAGED:

                    // Speed is set every frame from where the player's camera points, which
                    // overrides the idle speed that Agro's StartMoving sets.
                    m_agent.speed = GetSpeed();
                    NavMeshPath path = new NavMeshPath();
                    // Blocking checks run only after 2.5 seconds in this state, so a fresh chase
                    // is not cut short at once by a wall, door or water.
                    if (m_timeinState > 2.5f)
                        if (NavMesh.SamplePosition(m_player.GetPlayerBody().position, out NavMeshHit navHit, 10, ~0))
                        {
                            if (path.corners.Length >= 2)
                            {
                                for (int i = 1; i < path.corners.Length; i++)
                                {
                                    Debug.DrawLine(path.corners[i - 1], path.corners[i], Color.red, 3);
                                    if (Physics.Linecast(path.corners[i - 1], path.corners[i], out RaycastHit blockHit, m_worldMask))
                                    {
                                        var door = blockHit.transform.GetComponentInParent<Door>();
                                        // A closed door within twice the attack distance (0.6 with
                                        // defaults) halts the agent and is thumped once per
                                        // cooldown. The return skips the chase and give-up checks
                                        // for this frame.
                                        if (door != null && !door.open && Vector3.Distance(m_body.transform.position, door.transform.position) < m_attackDist * 2)
                                        {
                                            m_agent.enabled = false;
                                            RotateToward(m_player.GetPlayerBody().position);
                                            if (m_agent.velocity.magnitude < 0.5f)
                                            {
                                                if (Time.time - m_lastAttack > m_attackSpeed)
                                                {
                                                    ThumpDoor();
                                                }
                                            }

                                            return;
                                        }
                                        else if (blockHit.transform.gameObject.layer == LayerMask.NameToLayer("Water"))
                                        {
                                            m_timeinState = 0;
                                            Flee(m_hitDist);
                                            return;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Checks the straight line from body to player. A closed door in
                                // range is thumped, water starts a flee, and any other wall adds
                                // to m_seeTime only while the player is at least m_superAgroDist
                                // away.
                                if (Physics.Linecast(m_body.position, m_player.GetPlayerBody().position, out RaycastHit blockHit, m_worldMask))
                                {
                                    Debug.DrawLine(m_body.position, m_player.GetPlayerBody().position, Color.red, 3);
                                    var door = blockHit.transform.GetComponentInParent<Door>();
                                    if (door != null && !door.open && Vector3.Distance(m_body.transform.position, door.transform.position) < m_attackDist * 2)
                                    {
                                        m_agent.enabled = false;
                                        RotateToward(m_player.GetPlayerBody().position);
                                        if (Time.time - m_lastAttack > m_attackSpeed)
                                        {
                                            if (m_agent.velocity.magnitude < 0.5f)
                                            {
                                                ThumpDoor();
                                            }
                                        }

                                        return;
                                    }
                                    else if (blockHit.transform.gameObject.layer == LayerMask.NameToLayer("Water"))
                                    {
                                        m_timeinState = 0;
                                        Flee(m_hitDist);
                                        return;
                                    }
                                    else
                                    {
                                        if (Vector3.Distance(m_body.position, m_player.GetPlayerBody().position) >= m_superAgroDist || blockHit.transform.gameObject.layer == LayerMask.NameToLayer("Water"))
                                            m_seeTime += Time.deltaTime;
                                    }

                                }
                                else
                                {
                                    // A clear line restarts the blocked-sight timer.
                                    m_seeTime = 0;
                                }
                            }
                        }

                    // Stop wall hit
                    if (m_seeTime > 4.5)
                    {
                        DeAgro();
                        return;
                    }

                    if (Vector3.Distance(m_body.transform.position, m_player.GetPlayerBody().position) < m_attackDist)
                    {
                        // Within attack range the agent is disabled so the enemy stands still and
                        // turns to bite; Update then drags the agent to the body.
                        m_agent.enabled = false;
                        RotateToward(m_player.GetPlayerBody().position);
                        if (Time.time - m_lastAttack > m_attackSpeed)
                        {
                            Attack();
                        }
                    }
                    else
                    {
                        RotateToward(m_body.transform.position + m_agent.transform.forward);
                        m_agent.enabled = true;
                        m_agent.SetDestination(m_player.GetPlayerBody().position);

                        // A second, wider range (0.5 with the defaults) lets the enemy bite while
                        // still closing in.
                        if (Vector3.Distance(m_body.transform.position, m_player.GetPlayerBody().position) < m_attackDist+0.2)
                        {
                            if (Time.time - m_lastAttack > m_attackSpeed)
                            {
                                Attack();
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns the faster chase speed while the player's camera points toward the enemy
        /// (negative dot) and the normal one otherwise; both default to 2.
        /// </summary>
        public float GetSpeed()
        {
            Vector3 toPlayer = m_player.GetPlayerBody().position - m_body.position;
            if (Vector3.Dot(toPlayer, m_player.GetController().playerCamera.transform.forward) < 0)
            {
                Debug.DrawRay(m_player.GetPlayerBody().position, m_player.GetController().playerCamera.transform.forward, Color.yellow);
                return m_agroSuperSpeed;
            }
            else
            {
                Debug.DrawRay(m_player.GetPlayerBody().position, m_player.GetController().playerCamera.transform.forward, Color.green);
                return m_agroSpeed;
            }
        }

        public void Agro()
        {
            Debug.DrawLine(m_body.position, m_player.GetPlayerBody().position, Color.green, 2);
            // StartMoving sets the idle speed, but the ENRAGED branch replaces it with GetSpeed on
            // the next frame.
            StartMoving();
            m_lastState = m_eState;
            m_eState = state.ENRAGED;
            m_timeinState = 0;
            // Fetches the player from AppManager again instead of reusing m_player for the chase
            // screen effect.
            AppManager.Instance.GetPlayer().AddScreenEffect(m_chaseDat);
            AppManager.Instance.GetAudio().PostEvent("Enemy_Chase", m_body.gameObject);
            m_seeTime = 0;
        }

        public void DeAgro()
        {
            Debug.DrawLine(m_body.position, m_player.GetPlayerBody().position, Color.green, 2);
            // StartMoving first makes sure the agent is enabled after a chase that may have
            // disabled it for attacking or thumping.
            StartMoving();
            m_lastState = m_eState;
            m_eState = state.IDLE;
            m_timeinState = 0;
            AppManager.Instance.GetAudio().PostEvent("Enemy_Chase_End", m_body.gameObject);
            m_seeTime = 0;
        }

        public void StartMoving()
        {
            m_agent.enabled = true;
            // The int overload of Random.Range gives a whole number of seconds from 1 to 19.
            m_stopwait = UnityEngine.Random.Range(1, 20);
            m_laststop = Time.time;
            m_agent.speed = m_idleSpeed;
            m_animator.SetBool("Moving", true);
            AppManager.Instance.GetAudio().PostEvent("Enemy_Move", m_body.gameObject);
            m_moving = true;
        }

        public void StopMoving()
        {
            m_stopwait = UnityEngine.Random.Range(1, 5);
            m_laststop = Time.time;
            // Speed 0 keeps the agent enabled with its path while the enemy stands still;
            // StartMoving restores the speed.
            m_agent.speed = 0;
            m_animator.SetBool("Moving", false);
            AppManager.Instance.GetAudio().PostEvent("Enemy_Move_End", m_body.gameObject);
            m_moving = false;
        }

        public void Hit()
        {
            // Clearing the state timer here and in the water cases restarts FLEE timing from zero.
            m_timeinState = 0;
            Flee(m_hitDist);
            AppManager.Instance.GetAudio().PostEvent("Enemy_Knifed", m_body.gameObject);
        }

        private void ThumpDoor()
        {
            AppManager.Instance.GetAudio().PostEvent("Enemy_ThumpDoor", m_body.gameObject);
            // Thumps share the attack cooldown. After the counter runs out (4 or 5 thumps), it is
            // refilled and the enemy gives up the chase.
            m_lastAttack = Time.time;
            m_thumps--;
            if (m_thumps <= 0)
            {
                Debug.Log("GaveUp");
                m_thumps = UnityEngine.Random.Range(4, 6);
                DeAgro();
            }
        }

        private void Attack()
        {
            // The cooldown starts even when a wall blocks the bite, so a blocked bite still costs
            // a full cooldown.
            m_lastAttack = Time.time;
            if (!Physics.Linecast(m_body.position, m_player.GetPlayerBody().position, m_worldMask))
            {
                float dmg = m_damage;
                Vector3 toPlayer = m_player.GetPlayerBody().position - m_body.position;
                // A negative dot means the player is facing the enemy, so damage is halved. With
                // m_damage 0.3 a faced bite deals 0.15.
                if (Vector3.Dot(toPlayer, m_player.GetController().playerCamera.transform.forward) < 0)
                {
                    dmg *= 0.5f;
                }
                AppManager.Instance.GetAudio().PostEvent("Enemy_Bite", m_body.gameObject);
                m_animator.SetTrigger("attack");
                m_player.RemoveHP(dmg, DamageType.GENERIC);
                // Pushes the player's rigidbody away from the body with m_damagePush, within a
                // radius of 10.
                m_player.GetPlayerBody().GetComponent<Rigidbody>().AddExplosionForce(m_damagePush, m_body.position, 10);
            }
        }

        private void RotateToward(Vector3 target)
        {
            var targetLook = target;
            // Flattening the target height keeps the turn to yaw only.
            targetLook.y = m_body.transform.position.y;
            Quaternion targetRotation = Quaternion.LookRotation(targetLook - m_body.transform.position, Vector3.up);

            // m_rotSpeed is in degrees per second. At 1.6 and 60 fps, each frame turns about 0.027
            // degrees.
            m_body.transform.rotation = Quaternion.RotateTowards(m_body.transform.rotation, targetRotation, m_rotSpeed * Time.deltaTime);
        }

        private void Flee(float dist)
        {
            AppManager.Instance.GetAudio().PostEvent("Enemy_Chase_End", m_body.gameObject);
            m_lastState = m_eState;
            // The state switches to FLEE even if no flee point is accepted below. The agent then
            // keeps its current destination.
            m_eState = state.FLEE;
            m_requiredFlee = dist;
            m_agent.enabled = true;
            // Sorting by distance from the player and reversing tries the farthest flee point
            // first. Points at 2, 8 and 5 units are tried in the order 8, 5, 2.
            List<Vector3> sortedPath = new List<Vector3>(m_fleePos).OrderBy(s => Vector3.Distance(m_player.GetPlayerBody().position, s)).ToList();
            sortedPath.Reverse();
            foreach (var item in sortedPath)
            {
                if (GetFleePathDir(item))
                {
                    m_agent.SetDestination(item);
                    return;
                }
            }
            Debug.LogWarning("Cannot find flee");
        }

        /// <summary>
        /// Picks a uniform index; the max passed to the int overload is exclusive, so every index
        /// is valid.
        /// </summary>
        private Vector3 GetRandomNav()
        {
            return m_fleePos[UnityEngine.Random.Range(0, m_fleePos.Length)];
        }

        /// <summary>
        /// Returns true when heading toward the target moves the body away from the player.
        /// </summary>
        private bool GetFleePathDir(Vector3 target)
        {
            bool flee = false;

            Vector3 dirToTarget = Vector3.forward;
            Vector3 plrDir = m_body.position - m_player.GetPlayerBody().position;
            // The target is snapped to the navmesh within 10 units; if sampling or path
            // calculation fails, the target is rejected.
            if (NavMesh.SamplePosition(target, out NavMeshHit hit, 10, ~0))
            {
                NavMeshPath path = new NavMeshPath();
                if (NavMesh.CalculatePath(m_body.position, hit.position, ~0, path))
                {
                    // With more than two corners, the direction comes from the third corner (index
                    // 2), so a short first leg does not decide it.
                    if (path.corners.Length > 2)
                    {
                        dirToTarget = m_body.position - path.corners[2];
                        dirToTarget.Normalize();
                        // dirToTarget points from the corner back to the body, and plrDir points
                        // from the player to the body. A negative dot means the path leads away
                        // from the player. Example: player at the origin, body at (0,0,5), corner
                        // at (0,0,10) gives (0,0,-1)·(0,0,5) = -5, so the target is accepted. Red
                        // lines mark accepted paths and magenta rejected ones.
                        if (Vector3.Dot(dirToTarget, plrDir) < 0)
                        {
                            for (int i = 0; i < path.corners.Length - 1; i++)
                            {
                                Debug.DrawLine(path.corners[i], path.corners[i + 1], Color.red, 2);
                            }
                            flee = true;
                        }
                        else
                        {
                            for (int i = 0; i < path.corners.Length - 1; i++)
                            {
                                Debug.DrawLine(path.corners[i], path.corners[i + 1], Color.magenta, 2);
                            }
                        }

                    }
                    else
                    {
                        // For short paths, the raw target is used instead of the sampled point.
                        dirToTarget = m_body.position - target;
                        dirToTarget.Normalize();
                        if (Vector3.Dot(dirToTarget, plrDir) < 0)
                        {
                            Debug.DrawLine(m_body.position, target, Color.red, 2);
                            flee = true;
                        }
                        else
                        {
                            Debug.DrawLine(m_body.position, target, Color.magenta, 2);
                        }
                    }
                }
            }
            return flee;
        }

        public void Respawn()
        {
            // The agent is disabled before both transforms are reset to their parent's origin.
            // DeAgro then StopMoving leave it idle and standing still; StopMoving's short wait
            // replaces DeAgro's longer one.
            m_agent.enabled = false;
            m_body.transform.localPosition = Vector3.zero;
            m_agent.transform.localPosition = Vector3.zero;
            DeAgro();
            StopMoving();
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.red;
            foreach (var item in m_fleePos)
            {
                Gizmos.DrawSphere(item, 0.5f);
            }
            Gizmos.color = Color.green;
            // Both rings are centred on this transform, while Update measures from m_body.
            Gizmos.DrawWireSphere(transform.position, m_superAgroDist);
            Gizmos.DrawWireSphere(transform.position, m_maxagroDist);
        }

        IEnumerator LegUpdateCoroutine()
        {

            // The left group steps first. After one frame, if the first left stepper has stopped,
            // the right group steps every frame until its first stepper stops, and then the left
            // goes again. Only index 0 of each group is checked.
            while (true)
            {
                foreach (var item in ArmsL)
                {
                    item.TryMove();
                }
                yield return null;
                if (!ArmsL[0].Moving)
                {
                    do
                    {
                        foreach (var item in ArmsR)
                        {
                            item.TryMove();
                        }
                        yield return null;
                    } while (ArmsR[0].Moving);
                }
            }
        }

    }
}
