/*
 * Version information page: Init wires the back button and starts the page hidden, and ShowPanel
 * and HidePanel toggle the GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopViewVersionInformation : MonoBehaviour {

    private Transform popViewVersionInformation;

    private Button btnBack;
    /// <summary>
    /// 初始化
    /// </summary>
    public void Init() {
        popViewVersionInformation = transform;
        btnBack = popViewVersionInformation.Find("TopDetails/BtnBack").GetComponent<Button>();
        btnBack.onClick.AddListener(OnClickBtnBack);
        // Init leaves the page inactive until ShowPanel is called.
        gameObject.SetActive(false);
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
    /// 返回
    /// </summary>
    private void OnClickBtnBack() {
        // Goes through MainSceneManager's popViewVersionInformation reference rather than calling
        // HidePanel on this instance.
        MainSceneManager.GetSingleton().popViewVersionInformation.HidePanel();
    }
}
