/*
 * Turns a vertical drag on a UI element into "up" or "down" callbacks. It records the pointer
 * position on PointerDown through an EventTrigger and compares it with the position on PointerUp.
 * Movement smaller than m_Quivering pixels in either direction fires nothing.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class MouseDragUpOrDown : MonoBehaviour
{
    [SerializeField] private Vector2 m_OldMousePos = Vector2.zero;
    /// <summary>
    /// The threshold is in screen pixels, the same units as Input.mousePosition.
    /// </summary>
    [SerializeField] private float m_Quivering = 30f; //过滤点击时的轻微误差

    private Action ActMousUp;
    private Action ActMousDown;

    private void Awake()
    {
        EventTrigger eventTrigger = GetComponent<EventTrigger>();
        if (eventTrigger == null)
        {
            eventTrigger = gameObject.AddComponent<EventTrigger>();
        }
        //Event Trigger 立体碰撞器不能使用，鼠标位置，UI可用
        UnityEngine.Events.UnityAction<BaseEventData> listenerDown = new UnityEngine.Events.UnityAction<BaseEventData>(OnPointerDown);
        Tools.GetSingleton().AddEventTriggerEvent(listenerDown, EventTriggerType.PointerDown, eventTrigger);
        UnityEngine.Events.UnityAction<BaseEventData> listenerUp = new UnityEngine.Events.UnityAction<BaseEventData>(OnPointerUp);
        Tools.GetSingleton().AddEventTriggerEvent(listenerUp, EventTriggerType.PointerUp, eventTrigger);
    }

    /// <summary>
    /// 添加回调
    /// </summary>
    /// <param name="mousUp"></param>
    /// <param name="mousDown"></param>
    public void AddMousMoveListener(Action mousUp, Action mousDown)
    {
        // Replaces any earlier pair of callbacks; only one pair is kept.
        ActMousUp = mousUp;
        ActMousDown = mousDown;
    }

    private void OnPointerDown(BaseEventData eventData)
    {
        m_OldMousePos = Input.mousePosition;
    }

    private void OnPointerUp(BaseEventData eventData)
    {
        Vector2 v2Up = Input.mousePosition;
        // For example, a press at y=100 fires up on release at y≥130 and down at y≤70. A release
        // at y=115 fires neither.
        if (v2Up.y >= (m_OldMousePos.y + m_Quivering))
        {
            ActMousUp?.Invoke();
        }
        else if (v2Up.y <= (m_OldMousePos.y - m_Quivering))
        {
            ActMousDown?.Invoke();
        }
    }
}
