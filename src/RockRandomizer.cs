/*
 * At Awake, picks a random entry of m_frames and writes it to _MainOffset through a property
 * block, so the shared material is left unchanged.
 */
using UnityEngine;

namespace GarnoLia.ThoseWhoCrawl {
	public class RockRandomizer : MonoBehaviour
	{
		[SerializeField] private Vector4[] m_frames;
		private Renderer m_renderer;
		private MaterialPropertyBlock m_materialBlock;

		private void Awake()
		{
			m_renderer = GetComponent<Renderer>();
			m_materialBlock = new MaterialPropertyBlock();
			m_materialBlock.SetVector("_MainOffset", m_frames[Random.Range(0, m_frames.Length)]);
			m_renderer.SetPropertyBlock(m_materialBlock);
		}
	}
}
