// Stand-in for Unity UI controls (UnityEngine.UI.Selectable, ColorBlock, Button, Toggle, Slider, Scrollbar, Dropdown, InputField): values kept, events fired on change.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color selectedColor { get; set; }
        public float colorMultiplier { get; set; }

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = new Color(1f, 1f, 1f, 1f),
            highlightedColor = new Color(0.9608f, 0.9608f, 0.9608f, 1f),
            pressedColor = new Color(0.7843f, 0.7843f, 0.7843f, 1f),
            selectedColor = new Color(0.9608f, 0.9608f, 0.9608f, 1f),
            colorMultiplier = 1f
        };
    }

    public class Selectable : UIBehaviour
    {
        bool m_Interactable = true;
        Graphic m_TargetGraphic;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public Graphic targetGraphic
        {
            // A control made in the editor has its own graphic as its target.
            get => m_TargetGraphic != null ? m_TargetGraphic : (m_TargetGraphic = GetComponent<Graphic>() ?? GetComponent<Image>());
            set => m_TargetGraphic = value;
        }
        /// <summary>
        /// Unity also answers false when an enclosing CanvasGroup disallows interaction; this stub
        /// reads only the control's own flag.
        /// </summary>
        public virtual bool IsInteractable() => m_Interactable;
        /// <summary>
        /// Unity's Select returns quietly when there is no current event system or one is already
        /// selecting; this stub has no such check.
        /// </summary>
        public virtual void Select() => EventSystem.current.SetSelectedGameObject(gameObject);
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        // A left click on an active, interactable button selects it and runs its listeners.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            Select();
            onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [System.Serializable]
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        bool m_IsOn;
        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);
        void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (notify) onValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [System.Serializable]
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        // The range the scene gave each slider is not known here: until the code sets one,
        // a slider keeps whatever value it is given.
        float m_Min = float.NegativeInfinity, m_Max = float.PositiveInfinity, m_Value;
        public float maxValue { get => m_Max; set { m_Max = value; Set(m_Value, true); } }
        /// <summary>
        /// Unity re-applies the current value when this flag changes, so rounding takes effect at
        /// once; this stub only stores it, so rounding waits for the next Set.
        /// </summary>
        public bool wholeNumbers { get; set; }
        public virtual float value { get => m_Value; set => Set(value, true); }
        public virtual void SetValueWithoutNotify(float input) => Set(input, false);
        protected virtual void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, m_Min, m_Max);
            if (wholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        float m_Value;
        /// <summary>
        /// Unity's Scrollbar also fires its value-changed event when the clamped value changes;
        /// this stub only stores the value.
        /// </summary>
        public float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
    }

    public class Dropdown : Selectable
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
        int m_Value;
        public int value { get => m_Value; set => Set(value, true); }
        public void SetValueWithoutNotify(int input) => Set(input, false);
        void Set(int input, bool sendCallback)
        {
            if (input == m_Value || options.Count == 0) return;
            m_Value = Mathf.Clamp(input, 0, options.Count - 1);
            if (sendCallback) onValueChanged.Invoke(m_Value);
        }
    }

    public class InputField : Selectable
    {
        [System.Serializable]
        public class OnChangeEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        string m_Text = "";
        public string text { get => m_Text; set => Set(value, true); }
        public void SetTextWithoutNotify(string input) => Set(input, false);
        void Set(string input, bool sendCallback)
        {
            input ??= "";
            if (m_Text == input) return;
            // Unity's InputField also cuts the text to its character limit before storing it; this
            // stub keeps it whole.
            m_Text = input;
            StandIn.Engine.RaiseTextShown(this, input);
            if (sendCallback) onValueChanged.Invoke(input);
        }
    }
}
