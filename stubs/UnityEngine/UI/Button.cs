// Engine stand-in: UnityEngine.UI.Button: a click on an active, interactable button raises onClick (no Unity code).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
        public virtual void OnPointerClick(PointerEventData eventData) { if (Clickable) onClick.Invoke(); }
    }
}
