/*
 * Shows and hides a policy text panel whose back button and back key both close the copy held by
 * the main scene manager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 隐私政策弹窗
/// </summary>
public class PopViewPrivacyPolicy : MonoBehaviour
{
    Transform popViewPrivacyPolicy;
    Button btnBack;
    Text content;
    //普通空格替换成为不换行空格
    public static readonly string no_breaking_space = "\u00A0";
    public void Init()
    {
        popViewPrivacyPolicy = transform;
        content = popViewPrivacyPolicy.Find("Contont/View/Text").GetComponent<Text>();
        btnBack = popViewPrivacyPolicy.Find("TopDetails/BtnBack").GetComponent<Button>();
        btnBack.onClick.AddListener(OnClickBtnBack);
    }

    public void OnTextChange()
    {
        // Each ordinary space is swapped for a no-break space, which stops the Text component from
        // breaking lines at those spaces. After the swap no plain spaces remain, so a second call
        // changes nothing.
        if (content.text.Contains(" "))
        {
            content.text = content.text.Replace(" ", no_breaking_space);
        }
    }

    //打开panel
    public void ShowPanel()
    {
        gameObject.SetActive(true);
    }

    //隐藏panel
    public void HidePanel()
    {
        gameObject.SetActive(false);
    }

    //退出Panel
    void OnClickBtnBack()
    {
        MainSceneManager.GetSingleton().popViewPrivacyPolicy.HidePanel();
    }

    //引导关闭后调用
    public void ViewBackKey()
    {
        OnClickBtnBack();
    }
}
