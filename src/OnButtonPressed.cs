/*
 * Detects presses and long presses on this UI object and reports them through public Action
 * fields. Touch input is polled every frame in IsTouchDown. It hit-tests the first touch against
 * this object and cancels the press if the finger leaves it or drifts more than 30 pixels. Mouse
 * input arrives through OnMouseBtnDown and OnMouseBtnUp. Update then fires
 * firstLongTouchEnterEvent once and updateEvent after each further delay interval of holding,
 * while isDown, isFirstTouch and isfirstLongTouch carry the press state between frames and are
 * cleared together when a press ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using EventTriggerType = UnityEngine.EventSystems.EventTriggerType;

public class OnButtonPressed : MonoBehaviour
{
    bool isDown = false;
    /// <summary>
    /// Seconds of holding before the long press fires. It is also the interval between updateEvent
    /// calls, since lastIsDownTime moves forward on each firing.
    /// </summary>
    private float delay = 1.5f;//按住延时
    float lastIsDownTime = 0;
    float firstIsDownTime = 0;
    public Action firstTouchEvent;
    bool isFirstTouch;
    public Action exitTouchEvent;
    public Action<float> updateEvent;
    public Action firstLongTouchEnterEvent;
    private bool isfirstLongTouch;
    Vector2 losetTouchPos;

    private void Awake()
    {
    }
    //添加事件处理器   
    private void AddEventTriggerEvent(UnityAction<BaseEventData> baseEvent, EventTriggerType type, EventTrigger trigger)
    {
        EventTrigger.Entry Event = new EventTrigger.Entry();
        Event.eventID = type;
        Event.callback.AddListener(baseEvent);

        if (trigger != null)
        {
            trigger.triggers.Add(Event);
        }
    }

    void Update()
    {
        IsTouchDown();
        // Example with delay 1.5 and a press at 10 s: after 11.5 s the long press starts and
        // updateEvent gets about 0, and after 13 s it gets about 1.5.
        if (isDown && Time.time - lastIsDownTime > delay)
        {
            Debug.Log("长按");
            if (firstLongTouchEnterEvent != null && !isfirstLongTouch)
            {
                firstLongTouchEnterEvent();
                isfirstLongTouch = true;
                Debug.Log("长按开始");
            }
            if (updateEvent != null)
            {
                updateEvent(Time.time - firstIsDownTime - delay);
                Debug.Log("长按更新");
            }
            lastIsDownTime = Time.time;
        }

    }
    /// <summary>
    /// 检测是否被按压
    /// </summary>
    public void IsTouchDown()
    {
        if (Input.touchCount == 0)
        {
            // Lifting every finger ends the press silently; exitTouchEvent is not called here.
            isDown = false;
            isFirstTouch = false;
            isfirstLongTouch = false;
        }
        else if (Input.touchCount > 0)
        {
            if (!isFirstTouch && IsTouchOnThisGameobject())
            {

                if (firstTouchEvent != null)
                {
                    firstTouchEvent();
                    Debug.Log("开始按下");
                }
                losetTouchPos = Input.GetTouch(0).position;
                isFirstTouch = true;
                isDown = true;
                lastIsDownTime = Time.time;
                firstIsDownTime = Time.time;

            }
            if (IsTouchOnThisGameobject())
            {
                Vector2 lenth = losetTouchPos - Input.touches[0].position;
                float lenthLen = 30;
                // Example: a drift of (25, -40) pixels cancels because y exceeds 30; if the finger
                // is still on the object, the next frame starts a new press from there and fires
                // firstTouchEvent again.
                if (Mathf.Abs(lenth.x) > lenthLen || Mathf.Abs(lenth.y) > lenthLen)
                {
                    isDown = false;
                    isFirstTouch = false;
                    isfirstLongTouch = false;
                }
            }
            else
            {
                isDown = false;
                isFirstTouch = false;
                isfirstLongTouch = false;
            }

            // Only a Canceled phase fires exitTouchEvent; a normal lift is handled by the
            // zero-touch branch.
            if (Input.touches[0].phase == TouchPhase.Canceled && IsTouchOnThisGameobject())
            {
                if (exitTouchEvent != null)
                {
                    exitTouchEvent();
                    Debug.Log("结束长按");
                }
                isFirstTouch = false;
                isfirstLongTouch = false;
                isDown = false;
            }
        }

    }

    /// <summary>
    /// Starts a press without the hit test or drift check used for touch; the event data is
    /// ignored.
    /// </summary>
    public void OnMouseBtnDown(BaseEventData click)
    {

        if (firstTouchEvent != null)
        {
            firstTouchEvent();
            Debug.Log("PC_开始按下");
        }
        isFirstTouch = true;
        isDown = true;
        lastIsDownTime = Time.time;
        firstIsDownTime = Time.time;

        Debug.Log("PC_OnPointerDown");


    }
    public void OnMouseBtnUp(BaseEventData click)
    {
        if (exitTouchEvent != null)
        {
            exitTouchEvent();
            Debug.Log("PC_结束长按");
        }
        isFirstTouch = false;
        isfirstLongTouch = false;
        isDown = false;
        Debug.Log("PC_OnPointerExit");
    }

    /// <summary>
    /// 判断触摸的物体是否是该物体
    /// </summary>
    bool IsTouchOnThisGameobject()
    {
        PointerEventData eventData = new PointerEventData(UnityEngine.EventSystems.EventSystem.current);
        eventData.position = new Vector2(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y);
        List<RaycastResult> list = new List<RaycastResult>();
        UnityEngine.EventSystems.EventSystem.current.RaycastAll(eventData, list);

        if (list.Count == 0)
        {
            return false;
        }
        bool flag = false;
        foreach (var item in list)
        {
            // Only a hit on this exact GameObject counts, not a hit on one of its children.
            if (item.gameObject == this.gameObject)
            {
                flag = true;
            }
        }

        return flag;
    }

    public void SetDelay(float delay)
    {
        this.delay = delay;
    }
}
