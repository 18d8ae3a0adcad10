// Engine stand-in: UnityEngine.UI.Toggle: isOn raises onValueChanged on change; a group keeps one on (no Unity code).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        bool m_IsOn;
        ToggleGroup m_Group;
        public ToggleEvent onValueChanged { get; } = new ToggleEvent();

        // Only enabled toggles on active objects take part in their group.
        bool InGroup => m_Group != null && m_Group.toggles.Contains(this);

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                if (m_Group != null) m_Group.toggles.Remove(this);
                m_Group = value;
                if (m_Group == null || !isActiveAndEnabled) return;
                m_Group.toggles.Add(this);
                if (m_IsOn) m_Group.NotifyToggleOn(this);
            }
        }

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                // The last toggle on in a group stays on.
                if (!value && m_IsOn && InGroup && !m_Group.toggles.Exists(t => t != this && t.m_IsOn)) value = true;
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (value && InGroup) m_Group.NotifyToggleOn(this);
                onValueChanged.Invoke(value);
            }
        }

        void OnEnable() { if (m_Group != null && !m_Group.toggles.Contains(this)) m_Group.toggles.Add(this); }
        void OnDisable() { if (m_Group != null) m_Group.toggles.Remove(this); }

        public virtual void OnPointerClick(PointerEventData eventData) { if (Clickable) isOn = !isOn; }
    }
}
