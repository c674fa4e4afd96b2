/*
 * Drives the screen-effect dropdown from a fixed map of profiles to display names. Picking an
 * entry looks up the profile at that position, saves it, applies it through the app manager and
 * rebuilds the list.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GarnoLia.ThoseWhoCrawl
{
    public class EffectPanner : MonoBehaviour
    {
        [SerializeField] private TMP_Dropdown m_dropDown;
        private Dictionary<eEffectProfile, string> m_dict;


        public void Start()
        {
            m_dict = new Dictionary<eEffectProfile, string>()
            {
                {eEffectProfile.None,               "No Effect"},
                {eEffectProfile.Analog,             "Analog"},
                {eEffectProfile.NightVision,        "NightVision"},
                {eEffectProfile.Pixel,              "Pixel 1"},
                {eEffectProfile.Pixel2,             "Pixel 2"},
            };

            UpdateOptions();
        }

        public void UpdateOptions()
        {
            eEffectProfile effectType = AppManager.Instance.GetOptions().GetScreenEffect();
            List<TMP_Dropdown.OptionData> list = new List<TMP_Dropdown.OptionData>();
            int index = 0;
            // This loop and ElementAt walk the same dictionary, which is never changed after
            // Start, so dropdown position i maps to the i-th entry; a stored effect not in the map
            // leaves index 0, No Effect.
            foreach (var entry in m_dict)
            {
                list.Add(new TMP_Dropdown.OptionData(entry.Value));
                if (effectType == entry.Key)
                {
                    index = list.Count - 1;
                }
            }

            m_dropDown.ClearOptions();
            m_dropDown.AddOptions(list);
            // Setting without notify keeps OnValueChanged, which calls this method, from firing
            // again.
            m_dropDown.SetValueWithoutNotify(index);
        }

        public void OnValueChanged(int index)
        {
            KeyValuePair<eEffectProfile, string> t = m_dict.ElementAt(index);


            AppManager.Instance.GetOptions().SetScreenEffect(t.Key);
            AppManager.Instance.SetEffect(t.Key);
            
            UpdateOptions();
        }
    }
}
