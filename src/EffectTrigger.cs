/*
 * Holds screen effects for entering and for exiting, plus whether exiting clears them.
 */
using UnityEngine;

namespace GarnoLia.ThoseWhoCrawl
{
    public class EffectTrigger : MonoBehaviour
    {
        public ScreenEffectDat[] effectEnter;

        public ScreenEffectDat[] effectExit;

        public bool clearonexit = true;
    }
}
