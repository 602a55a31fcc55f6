// Stand-in for Unity's UnityEngine.UI widgets: Image, Text, Button, Toggle, Slider, Dropdown, InputField.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI;

public abstract class Graphic : Behaviour {
    public Color color = Color.white;
    public bool raycastTarget = true;
}

public class Image : Graphic {
    public Sprite sprite;
}

public class Text : Graphic {
    public string text = string.Empty;
}

public class Selectable : Behaviour {
    /// <summary>
    /// Unity's Selectable also has an interactable flag that its click handlers check; this stub
    /// has none, so only the enabled state and active hierarchy gate input.
    /// </summary>
    protected bool IsActive() => enabled && gameObject.activeInHierarchy;
}

public class Button : Selectable, IPointerClickHandler {
    [Serializable] public class ButtonClickedEvent : UnityEvent { }

    public ButtonClickedEvent onClick = new();

    public virtual void OnPointerClick(PointerEventData eventData) {
        if ((eventData == null || eventData.button == PointerEventData.InputButton.Left) && IsActive()) onClick.Invoke();
    }
}

public class Toggle : Selectable, IPointerClickHandler {
    [Serializable] public class ToggleEvent : UnityEvent<bool> { }

    public ToggleEvent onValueChanged = new();
    bool m_IsOn;

    public bool isOn {
        get => m_IsOn;
        set {
            if (m_IsOn == value) return;
            m_IsOn = value;
            onValueChanged.Invoke(m_IsOn);
        }
    }

    public virtual void OnPointerClick(PointerEventData eventData) {
        if ((eventData == null || eventData.button == PointerEventData.InputButton.Left) && IsActive()) isOn = !isOn;
    }
}

public class Slider : Selectable {
    [Serializable] public class SliderEvent : UnityEvent<float> { }

    public SliderEvent onValueChanged = new();
    float m_MinValue, m_MaxValue = 1f, m_Value;
    bool m_WholeNumbers;

    public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value); } }
    public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); } }
    public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value); } }
    public float value { get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; set => Set(value); }

    void Set(float input) {
        float newValue = Mathf.Clamp(input, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
        if (m_WholeNumbers) newValue = Mathf.Round(newValue);
        if (m_Value == newValue) return;
        m_Value = newValue;
        onValueChanged.Invoke(newValue);
    }
}

public class Dropdown : Selectable {
    [Serializable]
    public class OptionData {
        public string text;
        public OptionData() { }
        public OptionData(string text) => this.text = text;
    }

    [Serializable] public class DropdownEvent : UnityEvent<int> { }

    public DropdownEvent onValueChanged = new();
    public List<OptionData> options = new();
    int m_Value;

    public int value {
        get => m_Value;
        set {
            int newValue = options.Count > 0 ? Mathf.Clamp(value, 0, options.Count - 1) : Math.Max(value, 0);
            if (m_Value == newValue) return;
            m_Value = newValue;
            onValueChanged.Invoke(newValue);
        }
    }

    public void AddOptions(List<string> optionNames) {
        foreach (string optionName in optionNames) options.Add(new OptionData(optionName));
    }
}

// onEndEdit is invoked by the host.
public class InputField : Selectable {
    [Serializable] public class OnChangeEvent : UnityEvent<string> { }
    [Serializable] public class SubmitEvent : UnityEvent<string> { }

    public OnChangeEvent onValueChanged = new();
    public SubmitEvent onEndEdit = new();
    string m_Text = string.Empty;

    public string text {
        get => m_Text;
        set {
            string newText = value ?? string.Empty;
            if (m_Text == newText) return;
            m_Text = newText;
            onValueChanged.Invoke(m_Text);
        }
    }
}
