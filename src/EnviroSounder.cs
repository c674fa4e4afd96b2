/*
 * Posts an ambient audio event at random intervals between m_minTime and m_maxTime. The sound
 * comes from a random point m_dist away from the listener, or, when m_dist is zero or below, from
 * this object parented to the listener.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

namespace GarnoLia.ThoseWhoCrawl
{
    public class EnviroSounder : MonoBehaviour
    {
        [SerializeField]
        private Transform m_listener;

        [SerializeField]
        private string m_event;

        [SerializeField]
        private float m_dist = 0.5f;

        [SerializeField]
        private float m_minTime;

        [SerializeField]
        private float m_maxTime;

        private float m_last;
        private float m_wait;


        private void Start()
        {
            m_last = Time.time;
            // The first sound waits the full m_maxTime; each later wait is drawn from the range,
            // for example anywhere from 2 to 6 seconds.
            m_wait = m_maxTime;
            if (m_dist <= 0)
            {
                transform.parent = m_listener;
            }
        }

        public void Update()
        {
            if (Time.time - m_wait > m_last)
            {
                if (m_dist > 0)
                {
                    transform.position = m_listener.position + UnityEngine.Random.onUnitSphere * m_dist;
                }
                AppManager.Instance.GetAudio().PostEvent(m_event, gameObject);
                m_last = Time.time;
                m_wait = UnityEngine.Random.Range(m_minTime, m_maxTime);
            }
        }


    }
}
