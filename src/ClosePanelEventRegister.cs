/*
 * Closes a panel when a touch lands outside it. RegisterEvent activates this object and stores the
 * panel and callback. Each frame, Update raycasts the first touch through the current EventSystem,
 * and if UI is hit but not the target, it invokes the callback once, clears both fields and
 * deactivates itself. LogoutEvent cancels the registration and hides the target without calling
 * back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;


public class ClosePanelEventRegister : MonoBehaviour
{
    public GameObject target;
    public System.Action callback;
    private bool isStratTouch;

    void Start()
    {
    }

    void Update()
    {
        if(target == null || callback == null)
        {
            return;
        }
        PointerEventData data = new PointerEventData(EventSystem.current);
        if(Input.touches.Length == 0)
        {
            return;
        }
        data.position = new Vector2(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y);
        isStratTouch = false;
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(data, results);
        Debug.Log("ClosePanelEventRegister:  " + results.Count);
        // A touch that hits no UI at all is ignored, so tapping empty screen space leaves the
        // panel open.
        if (results.Count == 0)
        {
            return;
        }
        else
        {
            bool isDetectTarget = false;
            foreach (var item in results)
            {
                if(item.gameObject == target)
                {
                    isDetectTarget = true;
                }
            }
            if (!isDetectTarget)
            {
                Debug.Log("333333");
                callback();
                target = null;
                callback = null;
                this.gameObject.SetActive(false);
            }
        }
    }

    public void RegisterEvent(GameObject go, System.Action action)
    {
        this.gameObject.SetActive(true);
        callback = action;
        target = go;
        Debug.Log("222222");
    }

    public void LogoutEvent()
    {
        this.gameObject.SetActive(false);
        if (target != null)
        {
            target.SetActive(false);
        }
        callback = null;
        target = null;
        isStratTouch = false;
    }

}
