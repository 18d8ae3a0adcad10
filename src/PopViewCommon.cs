using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 普通弹窗
/// </summary>
public class PopViewCommon : MonoBehaviour
{
    Transform popViewCommon;
    Button btn;
    Text txt;
    //关闭的回调 方法
    Action hideCallback = null;
    public void Init()
    {
        popViewCommon = transform;
        btn = popViewCommon.Find("Btn").GetComponent<Button>();
        btn.onClick.AddListener(HidePanel);
        txt = popViewCommon.Find("Txt").GetComponent<Text>();
        gameObject.SetActive(false);
    }

    //打开panel 需要填写显示文字
    public void ShowPanel(string content, Action hideCallback = null)
    {
        // Replaces any callback still pending from an earlier ShowPanel.
        this.hideCallback = hideCallback;
        gameObject.SetActive(true);
        txt.text = content;
    }

    //关闭panel
    public void HidePanel()
    {
        // The callback runs after the popup hides, so it may open other panels or this popup again.
        Action callback = hideCallback;
        gameObject.SetActive(false);
        hideCallback = null;
        if (callback != null)
        {
            callback();
        }
    }
}
