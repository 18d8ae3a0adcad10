using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopViewConfirm : MonoBehaviour
{
    private Button btnCanel = null;
    private Button btnSure = null;
    private Text message = null;

    private Action sureCallback = null;

    /// <summary>
    /// Must run before ShowPopup, which relies on the message Text found here.
    /// </summary>
    public void Init()
    {
        btnCanel = transform.Find("BtnCanel").GetComponent<Button>();
        btnSure = transform.Find("BtnSure").GetComponent<Button>();
        message = transform.Find("Txt").GetComponent<Text>();

        btnCanel.onClick.AddListener(HidePopup);
        btnSure.onClick.AddListener(() =>
        {
            // The callback is cleared and the popup hidden before it runs, so one confirmation fires
            // it only once and it may open this popup again; cancelling keeps it until the next
            // ShowPopup replaces it.
            Action callback = sureCallback;
            HidePopup();
            sureCallback = null;
            callback?.Invoke();
        });

        gameObject.SetActive(false);
    }

    /// <summary>
    /// 显示
    /// </summary>
    /// <param name="message">显示的文字</param>
    /// <param name="callback">确定回调</param>
    public void ShowPopup(string message, Action callback)
    {
        this.message.text = message;
        this.sureCallback = callback;
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// 隐藏
    /// </summary>
    public void HidePopup()
    {
        this.gameObject.SetActive(false);
    }
}
