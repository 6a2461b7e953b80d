// Stand-in for TextMeshPro's dropdown (TMPro.TMP_Dropdown): options, value and caption kept, onValueChanged fired on change.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        [System.Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }
        [System.Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public List<OptionData> options { get; set; } = new List<OptionData>();

        TMP_Text m_CaptionText;
        // A dropdown made in the editor shows its choice in a child "Label".
        public TMP_Text captionText
        {
            get
            {
                // When no caption is set, this stub makes a child "Label" with a TextMeshProUGUI
                // on first read. TextMeshPro's own getter only returns the assigned text, which
                // may be null.
                if (m_CaptionText == null)
                {
                    var label = new GameObject("Label");
                    label.transform.SetParent(transform, false);
                    m_CaptionText = label.AddComponent<TextMeshProUGUI>();
                }
                return m_CaptionText;
            }
            set => m_CaptionText = value;
        }

        int m_Value;
        public int value { get => m_Value; set => SetValue(value, true); }
        public void SetValueWithoutNotify(int input) => SetValue(input, false);
        void SetValue(int input, bool sendCallback)
        {
            if (input == m_Value || options.Count == 0) return;
            m_Value = Mathf.Clamp(input, 0, options.Count - 1);
            RefreshShownValue();
            if (sendCallback) onValueChanged.Invoke(m_Value);
        }

        public void RefreshShownValue()
        {
            OptionData data = options.Count > 0 && m_Value >= 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)] : null;
            captionText.text = data?.text ?? "";
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }
    }
}
