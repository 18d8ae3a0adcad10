/*
 * User agreement page with a back button. Init caches the text and wires the button, and the page
 * is shown and hidden by toggling its GameObject.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopViewUserAgreement : MonoBehaviour {

    private Transform popViewUserAgreement;

    private Button btnBack;

    private Text contont;
    public static readonly string no_breaking_space = "\u00A0"; 
    /// <summary>
    /// 初始化
    /// </summary>
    public void Init() {
        popViewUserAgreement = transform;
        contont = popViewUserAgreement.Find("Contont/View/Text").GetComponent<Text>();
        btnBack = popViewUserAgreement.Find("TopDetails/BtnBack").GetComponent<Button>();
        btnBack.onClick.AddListener(OnClickBtnBack);
    }
   
    /// <summary>
    /// 用户使用协议的文字变化
    /// </summary>
    public void OnTextChange()
    {
        // The check skips reassigning the text when no space is present.
        if (contont.text.Contains(" "))
        {
            // Ordinary spaces become U+00A0 no-break spaces, so line wrapping no longer treats
            // them as break points.
            contont.text = contont.text.Replace(" ", no_breaking_space);
        }
    }
    /// <summary>
    /// 显示面板
    /// </summary>
    public void ShowPanel() {
        gameObject.SetActive(true);
    }
    /// <summary>
    /// 隐藏面板
    /// </summary>
    public void HidePanel() {
        gameObject.SetActive(false);
    }
    /// <summary>
    /// 返回按钮回调
    /// </summary>
    private void OnClickBtnBack() {
        // Hides through MainSceneManager's popViewUserAgreement reference; ViewBackKey reuses this
        // path.
        MainSceneManager.GetSingleton().popViewUserAgreement.HidePanel();
    }
    /// <summary>
    /// 界面返回按钮
    /// </summary>
    public void ViewBackKey()
    {
        OnClickBtnBack();
    }
}
