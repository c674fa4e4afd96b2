/*
 * Animates a web door by stepping a texture offset through m_frames while toggling a
 * NavMeshObstacle and a blocking collider. Frames 0 to 3 play the opening and frame 7 rests open;
 * closing counts 7 down to the closed rest frame 4, and frame 8 shows the lock. Open acts only at
 * frame 4 or 8 unless forced, and Close acts only at frame 7. Update runs both animations and
 * closes the door once the player has come near and then walked away.
 */
using UnityEngine;
using UnityEngine.AI;

namespace GarnoLia.ThoseWhoCrawl
{
    public class Door : MonoBehaviour
    {
        [SerializeField]
        private Material doorTransparent;

        [SerializeField]
        private Material doorOpaque;

        [SerializeField]
        private bool m_oneUse;

        [SerializeField]
        private float m_closeDist;

        [SerializeField]
        private float m_closeStartDist;

        [SerializeField]
        private bool m_locked;

        /// <summary>
        /// Set true as soon as Open runs, before the animation ends; DoorAnimUtil reads it to skip
        /// doors that are already open.
        /// </summary>
        public bool open;

        [SerializeField]
        private float m_speed;

        [SerializeField]
        private Vector4[] m_frames;

        private Renderer m_renderer;
        [SerializeField]
        private Collider m_blockCollider;
        private MaterialPropertyBlock m_materialBlock;
        private float m_lastFrame;
        private int m_currentFrame;

        private NavMeshObstacle m_obs;
        private PlayerManager m_player;
        /// <summary>
        /// Set once the player comes within m_closeStartDist after opening, and cleared again by
        /// Open and Close.
        /// </summary>
        private bool closeStart;

        private bool defaultOpen;
        private bool defaultLocked;


        private void Start()
        {
            defaultOpen = open;
            defaultLocked = m_locked;

            m_obs = GetComponent<NavMeshObstacle>();
            m_renderer = GetComponent<Renderer>();
            m_materialBlock = new MaterialPropertyBlock();
            // This collider is separate from m_blockCollider; one-use doors turn it off after
            // opening, and Reset turns it back on.
            GetComponent<Collider>().enabled = true;
            m_lastFrame = 0f;
            if (open)
            {
                m_renderer.material = doorTransparent;
                
                m_obs.enabled = false;
                m_blockCollider.enabled = false;
                SetFrame(7);
            }
            else
            {
                m_renderer.material = doorOpaque;

                m_obs.enabled = true;
                m_blockCollider.enabled = true;
                SetFrame(4);
            }
        }

        private void Update()
        {
            if (AppManager.Instance == null) return;

            if (m_player == null)
            {
                m_player = AppManager.Instance.GetPlayer();
                return;
            }

            if (open == true)
            {
                // Example: with m_speed 0.1, frames 1, 2 and 3 appear at 0.1, 0.2 and 0.3 s after
                // Open, and the rest frame 7 at 0.4 s.
                if ((Time.time - m_lastFrame) >= m_speed)
                {
                    if (m_currentFrame < 3)
                    {
                        SetFrame(m_currentFrame + 1);
                    }
                    else
                    {
                        SetFrame(7);
                        if (m_oneUse)
                        {
                            GetComponent<Collider>().enabled = false;
                        }
                    }
                }

                // With m_closeStartDist 1 and m_closeDist 3, the player must come within 1 unit
                // and then move beyond 3 units before the door closes; one-use doors stay open.
                if (closeStart && Vector3.Distance(m_player.GetPlayerBody().position, transform.position) > m_closeDist)
                {
                    if (!m_oneUse)
                    {
                        Close();
                    }
                }
                else if (Vector3.Distance(m_player.GetPlayerBody().position, transform.position) < m_closeStartDist)
                {
                    closeStart = true;
                }
            }
            else
            {
                if (m_locked)
                {
                    // Reapplied on every frame while locked, overriding whatever frame was set
                    // before.
                    SetFrame(8);
                }
                else if ((Time.time - m_lastFrame) >= m_speed && m_currentFrame > 4)
                {
                    SetFrame(m_currentFrame - 1);
                }
            }
        }

        /// <summary>
        /// Restores the starting lock and open state; a closed door needs force because one-use
        /// doors would otherwise refuse to close. A door still turning is first put at rest in
        /// the state it was turning to, so that Open or Close can act on it.
        /// </summary>
        public void Reset()
        {
            GetComponent<Collider>().enabled = true;
            m_locked = defaultLocked;
            SetFrame(open ? 7 : 4);
            open = defaultOpen;
            if (open)
            {
                Open();
            }
            else
            {
                Close(true);
            }
        }

        [ContextMenu("Open")]
        public void Open(bool force = false)
        {
            // Unforced calls are ignored while the door is mid-animation or already resting open.
            if ((m_currentFrame != 4 && m_currentFrame != 8) && !force) return;

            if (force)
            {
                m_locked = false;
            }

            if (m_locked)
            {
                // A locked door opens only if the player has at least one knife, in which case
                // RemoveAllKnives is called and the lock is cleared; with no knives the method
                // returns before any state changes.
                if (AppManager.Instance.GetPlayer().GetController().GetKnivesAvailable() > 0)
                {
                    AppManager.Instance.GetPlayer().GetController().RemoveAllKnives();
                    AppManager.Instance.GetAudio().PostEvent("Damage_Fall", gameObject);
                    m_locked = false;
                }
                else
                {
                    return;
                }
            }

            AppManager.Instance.GetAudio().PostEvent("Web", gameObject);

            m_obs.enabled = false;
            m_blockCollider.enabled = false;
            open = true;
            SetFrame(0);
            closeStart = false;
            m_renderer.material = doorTransparent;

        }

        [ContextMenu("Close")]
        public bool Close(bool force = false)
        {
            // force lifts only the one-use restriction, not the frame check, so a door not resting
            // at frame 7 cannot be closed; the return value tells whether it closed.
            if (m_currentFrame != 7 || (m_oneUse && !force)) return false;

            AppManager.Instance.GetAudio().PostEvent("Web", gameObject);
            m_obs.enabled = true;
            m_blockCollider.enabled = true;
            open = false;
            // Restarts the frame timer so Update counts 7, 6, 5, 4, one frame per m_speed seconds.
            SetFrame(7);
            closeStart = false;
            m_renderer.material = doorOpaque;
            return true;
        }

        private void SetFrame(int index)
        {
            m_lastFrame = Time.time;
            m_currentFrame = index;
            // index is not range-checked, so m_frames needs at least 9 entries to cover frames 0
            // to 8.
            m_materialBlock.SetVector("_MainOffset", m_frames[index]);
            m_renderer.SetPropertyBlock(m_materialBlock);
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(transform.position, m_closeDist);
            Gizmos.DrawWireSphere(transform.position, m_closeStartDist);
        }
    }
}
