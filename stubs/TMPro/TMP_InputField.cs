// Stand-in for TextMeshPro's input field (TMPro.TMP_InputField): text kept, onValueChanged fired on change, focused while selected.
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        [System.Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public OnValidateInput onValidateInput { get; set; }
        /// <summary>
        /// This stub only stores contentType, characterLimit and onValidateInput, and SetText
        /// ignores them. TextMeshPro uses them to limit and filter what is typed.
        /// </summary>
        public ContentType contentType { get; set; }
        public int characterLimit { get; set; }
        // The field being edited is the selected one.
        public bool isFocused => EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject;

        string m_Text = "";
        public string text { get => m_Text; set => SetText(value, true); }
        public void SetTextWithoutNotify(string input) => SetText(input, false);
        void SetText(string value, bool sendCallback)
        {
            if (m_Text == value) return;
            m_Text = (value ?? "").Replace("\0", "");
            UnityEngine.StandIn.Engine.RaiseTextShown(this, m_Text);
            if (sendCallback) onValueChanged.Invoke(m_Text);
        }
    }
}
