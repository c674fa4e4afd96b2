/*
 * A knife pickup that starts hidden and appears when the player comes within m_reSpawnDistance
 * holding no more than m_knivesRequired knives. Taking it gives the player a knife, plays an audio
 * event, slides the knife forward for m_knifetakeLength seconds, then hides it back at its spawn
 * point. Without m_doRespawn it appears only until first taken. ResetKnife clears this so it can
 * spawn again.
 */
using UnityEngine;

namespace GarnoLia.ThoseWhoCrawl {
	public class KnifeSpawn : MonoBehaviour
	{
		[SerializeField] private float m_reSpawnDistance = 1f;
		[SerializeField] private bool m_doRespawn = false;
		[SerializeField] private Transform m_postSpawn;
		[SerializeField, Min(0)] private int m_knivesRequired;
		private bool m_spawned = true;
		private MeshRenderer m_knife;
		private Collider m_col;
		private float m_knifetakeTime = 0;
		private float m_knifetakeLength = 0.25f;
		private Vector3 m_spawnPos;
		private bool m_taking = false;
		/// <summary>
		/// Makes the spawn check run once each time the player enters the radius; it is cleared
		/// when the player leaves.
		/// </summary>
		private bool m_checked;
		private int m_takes;

		// Start is called before the first frame update
		void Start() {
			// Captured before DeSpawn, which moves the knife here, as do Spawn and the end of the
			// slide.
			m_spawnPos = transform.position;
			m_col = GetComponent<Collider>();
			m_knife = GetComponent<MeshRenderer>();
			if(m_postSpawn)
				m_postSpawn.gameObject.SetActive(false);
			DeSpawn();
			m_checked = false;
			m_takes = 0;
		}

		// Update is called once per frame
		void Update() {
			if (!m_spawned)
			{
				if (m_takes == 0 || m_doRespawn)
				{
					if (Vector3.Distance(AppManager.Instance.GetPlayer().GetPlayerBody().position, transform.position) < m_reSpawnDistance)
					{
						if (!m_checked)
						{
							m_checked = true;
							// With m_knivesRequired 0, the knife appears only when the player has
							// no knives left.
							if (AppManager.Instance.GetPlayer().GetController().GetKnivesAvailable() <= m_knivesRequired)
							Spawn();
						}
					}
					else
					{
						m_checked = false;
					}
				}
			}

			if (m_taking)
			{
				float time = Time.time - m_knifetakeTime;
				// Speed grows as 6 × elapsed seconds, so over 0.25 s the knife travels about 3 ×
				// 0.25², roughly 0.19 units.
				transform.position += transform.forward * (time * 6) * Time.deltaTime;
				if (time > m_knifetakeLength)
				{
					m_knife.enabled = false;
					transform.position = m_spawnPos;
					m_taking = false;
				}
            }
		}

		public void ResetKnife()
        {
			DeSpawn();
			m_checked = false;
			m_takes = 0;
		}

		public bool IsSpawned()
        {
			return m_spawned;
        }

		public void Spawn()
        {
			if(m_postSpawn)
				m_postSpawn.gameObject.SetActive(false);
			m_spawned = true;
			transform.tag = "Interactable";
			m_knife.enabled = true;
			m_col.enabled = true;
			transform.position = m_spawnPos;
			m_taking = false;
        }

		/// <summary>
		/// With taking true the renderer stays on for the slide, m_postSpawn is shown and the take
		/// is counted; otherwise the knife is just hidden.
		/// </summary>
		public void DeSpawn(bool taking = false)
        {
			m_spawned = false;
			transform.tag = "Untagged";
			m_col.enabled = false;
			transform.position = m_spawnPos;
			m_taking = taking;
			m_knife.enabled = taking;
            if (taking)
            {
				if(m_postSpawn)
					m_postSpawn.gameObject.SetActive(true);
				m_knifetakeTime = Time.time;
				m_takes++;
			}
		}

		public void TakeKnife()
        {
            // The guard stops repeated calls from giving extra knives before the knife spawns
            // again.
            if (m_spawned)
            {
				DeSpawn(true);
				AppManager.Instance.GetPlayer().GetController().AddKnife();
				AppManager.Instance.GetAudio().PostEvent("Knife", gameObject);
            }
        }

        public void OnDrawGizmosSelected()
        {
			Gizmos.color = Color.blue;
			Gizmos.DrawWireSphere(transform.position, m_reSpawnDistance);
        }
	}
}
