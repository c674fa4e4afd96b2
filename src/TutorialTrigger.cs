/*
 * Holds a public text string on a scene object; it has no methods.
 */
using UnityEngine;

namespace GarnoLia.ThoseWhoCrawl
{
	public class TutorialTrigger : MonoBehaviour
	{
		public string text = "Placeholder";
	}
}
