/*
 * Force-opens the door at the given index, bypassing Door's frame and lock checks; out-of-range
 * indexes and doors already open are ignored.
 */
using UnityEngine;

namespace GarnoLia.ThoseWhoCrawl
{
    public class DoorAnimUtil : MonoBehaviour
    {
        [SerializeField]
        private Door[] m_doors;
        
        public void OpenDoor(int index)
        {
            if (index < 0 || index >= m_doors.Length) return;
            if (m_doors[index].open) return;
            m_doors[index].Open(true);
        }
    }
}
