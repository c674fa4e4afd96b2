/*
 * Holds public settings on a scene object; it has no methods.
 */
using UnityEngine;

namespace GarnoLia.ThoseWhoCrawl
{
    public class LoadTrigger : MonoBehaviour
    {
        public bool outro = false;
        public int subLevelIndex = -1;
        public bool save = true;
    }
}
