/*
 * A player hand that stays hidden until first placed, then sits on the grip points the controller
 * gives it and faces back toward the camera. It also sets animator flags for reaching, knife and
 * stab reactions, and records whether it is inside a water trigger.
 */
using UnityEngine;

namespace GarnoLia.ThoseWhoCrawl
{
    public class Hand : MonoBehaviour
    {
        public bool underWater;
        [SerializeField] private Animator m_animator;
        [SerializeField] private PlayerManager manager;
        [SerializeField] private Transform handModel;
        public void Awake()
        {
            handModel.gameObject.SetActive(false);
        }

        public void UpdatePosition(Vector3 pos, Vector3 up)
        {
            handModel.gameObject.SetActive(true);
            transform.position = pos;
            // The look direction is the camera's forward reversed, so the hand model faces the
            // viewer, with the surface normal as its up.
            transform.rotation = Quaternion.LookRotation(-manager.GetController().playerCamera.transform.forward, up);
        }

        public void SetOut(bool val)
        {
            m_animator.SetBool("out", val);
        }

        public void SetKnifeMode(bool val)
        {
            m_animator.SetBool("knife", val);
        }

        public void SetKnifeHard()
        {
            m_animator.SetTrigger("hard");
        }

        public void SetKnifeEnemy()
        {
            m_animator.SetTrigger("enemy");
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.transform.tag == "Water")
            {
                // The splash plays only when the manager does not already report being under
                // water.
                if (!manager.GetUnderWater())
                    AppManager.Instance.GetAudio().PostEvent("Splash", this.gameObject);
                underWater = true;
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.transform.tag == "Water")
            {
                underWater = false;
            }
        }
    }
}
