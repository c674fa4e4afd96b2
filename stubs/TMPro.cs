// Stand-in for TextMeshPro: a text keeps its string and alpha; a dropdown keeps its rows and the
// selected one. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        public string text { get; set; } = "";

        public float alpha
        {
            get { return color.a; }
            set { Color c = color; c.a = value; color = c; }
        }
    }

    public class TMP_Dropdown : MonoBehaviour
    {
        public class OptionData
        {
            public string text { get; set; }

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        int m_value;

        public List<OptionData> options { get; } = new List<OptionData>();
        public int value { get { return m_value; } }

        public void ClearOptions()
        {
            options.Clear();
            m_value = 0;
        }

        public void AddOptions(List<OptionData> list) { options.AddRange(list); }

        /// <summary>
        /// Clamped into the rows, as the dropdown does.
        /// </summary>
        public void SetValueWithoutNotify(int input) { m_value = Mathf.Clamp(input, 0, options.Count - 1); }
    }
}
