// Stand-in for the Unity engine, written from what src/ calls: buttons, toggles and sliders that
// the host presses by invoking their events or setting their values.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class ToggleGroup : UIBehaviour
    {
        internal readonly HashSet<Toggle> m_Toggles = new HashSet<Toggle>();

        public bool allowSwitchOff { get; set; }
    }

    /// <summary>
    /// Turning a grouped toggle on turns the others off; the one toggle on stays on unless the
    /// group allows switching off. A toggle joins its group when set or enabled.
    /// </summary>
    public class Toggle : Selectable
    {
        bool m_IsOn;
        ToggleGroup m_Group;

        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                m_Group?.m_Toggles.Remove(this);
                m_Group = value;
                m_Group?.m_Toggles.Add(this);
            }
        }

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (value || !m_Group || m_Group.allowSwitchOff)
                    Set(value);
            }
        }

        void Set(bool value)
        {
            if (value == m_IsOn)
                return;
            m_IsOn = value;
            if (value && m_Group)
                foreach (var other in m_Group.m_Toggles.ToArray())
                    if (other != this)
                        other.Set(false);
            onValueChanged.Invoke(value);
        }

        void OnEnable() => m_Group?.m_Toggles.Add(this);
    }

    public class Slider : Selectable
    {
        float m_Value;

        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();

        public float value
        {
            get => m_Value;
            set
            {
                value = Mathf.Clamp01(value);
                if (value == m_Value)
                    return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
