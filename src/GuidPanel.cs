/*
 * Drives the guide screen's join button and the first steps of signing in. A click sends a token
 * login with the saved phone and token, or, when either key is missing from PlayerPrefs, opens the
 * phone-number login view and hides this panel. OnTokenLoginCallback stores the returned phone,
 * token and ids, then sends a phone check. SendPhoneNumberComplete reads that check and routes to
 * the home view or into model setup. Init must run first, since it looks up and wires the button.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GuidPanel : MonoBehaviour
{
    Button btnJoin;
    // 初始化
    public void Init()
    {
        // The button must be a direct child named BtnJoin; if it is absent, GetComponent on the
        // null result throws.
        btnJoin = transform.Find("BtnJoin").GetComponent<Button>();
        btnJoin.onClick.AddListener(OnBtnJoinClick);
    }
    // 点击立即加入按钮
    public void OnBtnJoinClick()
    {
        //判断有token是否登录
        if (PlayerPrefs.HasKey("userPhone") && PlayerPrefs.HasKey("token"))
        {
            // Both keys are needed; a saved phone without a token takes the login branch instead.
            MainSceneNetManager.GetInstance().SendTokenLogin(PlayerPrefs.GetString("userPhone"), PlayerPrefs.GetString("token"), 1);
        }
        else
        {
            // 跳转到登录
            MainSceneManager.GetSingleton().loginView.ShowView(LoginView.LoginViewType.NumberPanel);
            HideView();
        }
    }
    #region Token登录回调

    public void OnTokenLoginCallback(Hashtable hashtable)
    {
        if ((bool)hashtable["success"])
        {
            Hashtable result = hashtable["result"] as Hashtable;
            Debug.Log(result["token"] != null);
            // Saving phone and token here is what lets a later join click take the token path
            // instead of the login view.
            PlayerPrefs.SetString("userPhone", result["phone"].ToString());
            PlayerPrefs.SetString("token", result["token"].ToString());
            Debug.Log(PlayerPrefs.HasKey("token"));
            StaticData.token = result["token"].ToString();
            StaticData.userId = result["userId"].ToString();
            StaticData.userPhone = result["phone"].ToString();
            StaticData.modelId = result["modelId"].ToString();
            MainSceneNetManager.StatusCode.PHONE_CHECK = 1;
            Debug.Log("发送手机号验证");
            MainSceneNetManager.GetInstance().SendPhoneCheck(result["phone"].ToString(), 1);
        }
        else
        {
            //跳转到登录
            MainSceneManager.GetSingleton().loginView.ShowView(LoginView.LoginViewType.NumberPanel);
            HideView();
        }
    }
    public void SendPhoneNumberComplete(Hashtable hashtable)
    {
        // In debug builds the invite code panel opens first, but the method keeps going, so the
        // branches below still run afterwards.
        if (StaticData.isDebug)
        {
            MainSceneManager.GetSingleton().loginView.ShowView(LoginView.LoginViewType.InviteCodePanel);
        }
        Debug.Log(hashtable.toJson());
        if (hashtable["success"] == null)
        {
            Debug.LogError("请求数据异常");
        }
        // On failure the server message is shown in a popup; with no message it only logs and
        // leaves the panel as it is.
        if (!(bool)hashtable["success"])
        {
            if (hashtable["message"] == null)
            {
                Debug.LogError("message为空");
                return;
            }
            MainSceneManager.GetSingleton().commonPop.ShowPanel(hashtable["message"].ToString());
        }
        else
        {
            Hashtable result = hashtable["result"] as Hashtable;
            Debug.Log(result.toJson());
            // Only an info of "1" goes straight to the home view; every other value hides this
            // panel and leads into model setup.
            if (result["info"].ToString() == "1")
            {
                // 显示主界面
                MainSceneManager.GetSingleton().homeView.ShowView(gameObject);
            }
            else
            {
                // 跳转到创建模型 隐藏当前界面
                gameObject.SetActive(false);
                // A sex of "1" opens the visualize panel and also requests the model list; any
                // other value asks for a gender first.
                if (result["sex"].ToString() == "1")
                {
                    MainSceneManager.GetSingleton().loginView.ShowView(LoginView.LoginViewType.VisualizePanel);
                    MainSceneNetManager.GetInstance().SendModelList(0, 1);
                }
                else
                {
                    MainSceneManager.GetSingleton().loginView.ShowView(LoginView.LoginViewType.GenderPanel);
                }
            }
        }
    }

    #endregion
    public void ShowView()
    {
        gameObject.SetActive(true);
    }

    public void HideView()
    {
        gameObject.SetActive(false);
    }
}
