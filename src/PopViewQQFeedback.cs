/*
 * Pop-up listing QQ groups for feedback. Init registers OnQQCodeCallback for the "other/qqGroup"
 * network message and hides the panel. Each successful reply replaces the list with one QQCodeItem
 * per group. Items call back into ShowCopySuccess, which flashes a copied notice and fades it out
 * in a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopViewQQFeedback : MonoBehaviour
{

    private Transform popViewQQFeedback;

    private Button btnBack;

    private Button btnCopyQQ;

    [SerializeField]
    private GameObject cell;

    private CanvasGroup copySuccess;

    private Transform content;

    private Text txtQQ;

    private Coroutine coroutine;

    private bool notData = true;
    /// <summary>
    /// 初始化
    /// </summary>
    public void Init() {
        popViewQQFeedback = transform;
        btnBack = popViewQQFeedback.Find("Window/BtnBack").GetComponent<Button>();
        btnBack.onClick.AddListener(OnClickBtnBack);
        content = popViewQQFeedback.Find("Window/Scroll View/Viewport/Content");
        copySuccess = popViewQQFeedback.Find("CopySuccess").GetComponent<CanvasGroup>();
        copySuccess.alpha = 0;
        NetMngr.GetSingleton().AddListener("other/qqGroup", OnQQCodeCallback);
        gameObject.SetActive(false);
    }
    /// <summary>
    /// 显示面板
    /// </summary>
    public void ShowPanel() {
        copySuccess.alpha = 0;
        gameObject.SetActive(true);
        
    }
    /// <summary>
    /// 显示复制成功
    /// </summary>
    public void ShowCopySuccess() {
        // Stopping a running fade first keeps two coroutines from lowering the alpha at the same
        // time.
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
        copySuccess.alpha = 1;
        coroutine = StartCoroutine(HideCopySuccess());
    }
    /// <summary>
    /// 隐藏复制成功
    /// </summary>
    /// <returns></returns>
    private IEnumerator HideCopySuccess() {
        // The notice holds for 0.5 s, then ten steps of 0.1 every 0.05 s fade it out over another
        // 0.5 s.
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < 10; i++)
        {
            copySuccess.alpha -= 0.1f;
            yield return new WaitForSeconds(0.05f);
        }
        // Float subtraction may not land exactly on 0, so the alpha is set explicitly.
        copySuccess.alpha = 0;
    }
    /// <summary>
    /// 获取QQ列表回调
    /// </summary>
    /// <param name="hashtable"></param>
    private void OnQQCodeCallback(Hashtable hashtable) {
        // A failed reply leaves the current list untouched.
        if (!(bool)hashtable["success"])
            return;
        for (int i = 0; i < content.childCount; i++)
        {
            // Destroy takes effect at frame end, so the loop still sees every old child.
            Destroy(content.GetChild(i).gameObject);
        }
      
        ArrayList list = (hashtable["result"] as Hashtable)["groupList"] as ArrayList;
        
        for (int i = 0; i < list.Count; i++)
        {
            var temp = Instantiate(cell).transform;
            temp.SetParent(content);
            temp.localScale = new Vector3(1, 1, 1);
            temp.GetComponent<QQCodeItem>().Init();
            // Each item gets this panel so its copy button can show the notice.
            temp.GetComponent<QQCodeItem>().copySuccess = gameObject.GetComponent<PopViewQQFeedback>();
            temp.GetComponent<QQCodeItem>().SetData(list[i] as Hashtable);
        }
        notData = false;
    }
    /// <summary>
    /// 隐藏面板
    /// </summary>
    public void HidePanel() {
        gameObject.SetActive(false);
    }
    /// <summary>
    /// 复制QQ
    /// </summary>
    private void OnClickBtnCopyQQ() {
        GUIUtility.systemCopyBuffer = txtQQ.text;
    }
    /// <summary>
    /// 返回
    /// </summary>
    private void OnClickBtnBack() {
        // The panel is hidden through the reference held by MainSceneManager.
        MainSceneManager.GetSingleton().popViewQQFeedback.HidePanel();
    }
}
