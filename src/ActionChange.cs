/*
 * Polls the sibling ToggleGroup each frame and, when the active toggle changes, invokes callback
 * with that toggle's sibling index, or -1 once no toggle is on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ActionChange : MonoBehaviour
{
    ToggleGroup tg;
    Toggle curToggle;
    public Action<int> callback;
    void Start()
    {
        tg = GetComponent<ToggleGroup>();
    }

    void Update()
    {
        var t = tg.GetFirstActiveToggle();
        if (curToggle != t)
        {
            if (t == null)
            {
                callback.Invoke(-1);
                curToggle = t;
                return;
            }
            callback.Invoke(t.transform.GetSiblingIndex());
            curToggle = t;
        }
    }
}
