/*
 * Fills a dropdown with the screen's resolutions, one entry per width and height, in reverse
 * order, with the saved resolution preselected. Choosing an entry saves it and rebuilds the list.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace GarnoLia.ThoseWhoCrawl
{
    public class ResPanner : MonoBehaviour
    {
        [SerializeField]
        private TMP_Dropdown m_dropDown;

        private List<Resolution> m_resolutions;


        public void Start()
        {
            m_resolutions = new();
            UpdateOptions();
        }

        public void UpdateOptions()
        {
            m_resolutions.Clear();
            m_dropDown.ClearOptions();
            List<TMP_Dropdown.OptionData> options = new();

            int count = 0;
            // Fallback selection when the saved resolution is not listed: the last entry, which is
            // the top row once the list is reversed.
            int index = Screen.resolutions.Length - 1;

            foreach (Resolution res in Screen.resolutions)
            {
                bool found = false;
                // Entries that differ only in refresh rate count as duplicates, and the first one
                // seen is kept.
                foreach (Resolution res2 in m_resolutions)
                {
                    if (res.width == res2.width && res.height == res2.height)
                    {
                        found = true;
                    }
                }

                if (!found)
                {
                    m_resolutions.Add(res);
                    options.Add(new TMP_Dropdown.OptionData(res.width.ToString() + " x " + res.height.ToString()));
                    if (res.height == AppManager.Instance.GetOptions().GetResolutionY() && res.width == AppManager.Instance.GetOptions().GetResolutionX())
                    {
                        // index is the position in m_resolutions, before the reversal.
                        index = count;
                    }
                    count++;
                }
            }
            options.Reverse();

            m_dropDown.AddOptions(options);
            // Maps to the reversed list: with 3 unique entries and the saved one at index 1, the
            // value is 3-1-1 = 1. If duplicates leave the fallback index above count-1, for
            // example 4 with 3 entries, Max clamps the result to 0.
            m_dropDown.SetValueWithoutNotify(Mathf.Max(0, count - 1 - index));
        }

        public void OnValueChanged(int index)
        {
            // Undoes the reversal, so dropdown row 0 is the last entry of m_resolutions.
            AppManager.Instance.GetOptions().SetResolution(m_resolutions[m_resolutions.Count - 1 - index].width, m_resolutions[m_resolutions.Count - 1 - index].height);
            UpdateOptions();
        }
    }
}
