/*
 * Plays one of the assigned particle systems, chosen by its array index.
 */
using UnityEngine;

namespace GarnoLia.ThoseWhoCrawl
{
	public class ParticleAnimUtil : MonoBehaviour
	{
		[SerializeField] private ParticleSystem[] m_system;

		public void PlayParticle(int offset = 0)
		{
			m_system[offset].Play();
		}
	}
}
