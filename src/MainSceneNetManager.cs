/*
 * Carries main-scene server traffic through NetMngr. A Send method stores a caller-chosen tag in
 * the matching StatusCode field and sends the route with positional arguments. The OnRecive
 * handler that Start registers for that route then reads the tag to pick which MainSceneManager
 * view gets the reply, and resets it to 0. Replies are Hashtables with "success", an optional
 * "code" (several handlers drop "401" silently) and a nested "result" table. The login handlers
 * also switch NetReconnect.IsLogin and hide its overlay, and OnAginLogin finishes the reconnect
 * login that NetReconnect starts.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class MainSceneNetManager : MonoBehaviour
{
    /// <summary>
    /// Route names are used as keys for NetMngr.Send and for AddListener and RemoveListener, so
    /// changing one here moves sending and receiving together. The field sketches above each route
    /// follow the order in which the matching Send method packs its object array.
    /// </summary>
    public static class InterfaceChatScene
    {
        // 关注或取消所有的用户 =====
        // {
        //     "userId": "1686891",
        //     "type": 0,
        //     "fromPage": 0  (0:用户展示的个人面板 -1:别人的粉丝列表的用户面板 -2:别人的关注列表的用户面板)
        // }
        public const string FOLLOW_USER = "user/followUser";
        // {
        //     "userId": "1686891"
        //     "from": 1
        // }
        public const string GET_USER_INFO = "user/userInfo";
        // 获取形象列表
        // {
        //     "type": 0
        // }
        public const string GET_MODEL_LIST = "other/modelList";
        // 主动验证手机号是否可以登录
        // {
        //     "phone": ""
        // }
        public const string PHONE_CHECK = "login/phoneCheck";
        // 某个用户的关注列表
        // {
        //     "type": 0,
        //     "page": 1,
        //     "pageSize": 20
        // }
        public const string USER_FANS = "user/userFans";
        // token登录
        // {
        //     "phone": "",
        //     "token": ""
        // }
        public const string TOKEN_LOGIN = "login/tokenLogin";
        //房间列表
        // {
        //     "page":1,
        //     "pageSize":10,
        // }
        public const string ROOM_LIST = "room/roomList";
        //验证码验证
        // {
        //     "code": "",
        //     "type": 0
        //     "phone": ""
        // }
        public const string CODE_CHECK = "login/codeCheck";
        //注册登录
        // {
        //     "phone": "",
        //     "code": "",
        //     "inviteCode ": ""
        // }
        public const string LOGIN = "login/login";
        // 更新用户信息
        // {
        //     "type": 0,
        //     "value":""
        // }
        public const string UPDATE_USER = "user/updateUser";

        // 登出
        public const string LOGOUT = "login/logout";

        /// <summary>
        /// These two keys are registered as listeners in Start but are never passed to Send by this
        /// class, so here they are only received.
        /// </summary>
        public const string DROP_LINE = "<dropLine>";
        public const string USER_ICON_RESULT = "<userIconResult>";
    }
    /// <summary>
    /// Per-route pending-request tags. They are static, so they survive scene reloads and are
    /// shared by every instance. Only one tag is kept per route: if a second request goes out
    /// before the first reply arrives, the first reply is routed by the second caller's tag, and
    /// the second reply then finds 0.
    /// </summary>
    public static class StatusCode
    {
        public static int FOLLOW_USER;
        public static int GET_USER_INFO;
        public static int GET_MODEL_LIST;
        public static int PHONE_CHECK;
        public static int USER_FANS;
        public static int TOKEN_LOGIN;
        public static int ROOM_LIST;
        public static int CODE_CHECK;
        public static int LOGIN;
        public static int UPDATE_USER;
    }
    /// <summary>
    /// Inspector switch for the OnGUI button that overwrites the saved login.
    /// </summary>
    [SerializeField]
    private bool isDebug;
    private static MainSceneNetManager _instance;
    /// <summary>
    /// Written together with latestPara by the Send methods for follow, user info, model list,
    /// fans, room list and update user. The phone, code, login, token and logout sends leave both
    /// untouched.
    /// </summary>
    public string latestSocket; // 最近请求socket
    public object[] latestPara; // 最近请求socket
    /// <summary>
    /// Looks up the component lazily on the GameObject named "Canvas". This needs an active object
    /// with that name carrying this component. Once a value is cached, Start does not replace it.
    /// </summary>
    public static MainSceneNetManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = GameObject.Find("Canvas").GetComponent<MainSceneNetManager>();
        }
        return _instance;
    }
    /// <summary>
    /// Keeps an instance that GetInstance has already cached, so a second copy of this component
    /// does not take over the static.
    /// </summary>
    void Start()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        // Without NetMngr nothing is registered, so none of this instance's handlers can be
        // reached.
        if (NetMngr.GetSingleton() == null)
        {
            Debug.LogError("目前没有NetMngr");
            return;
        }
        // Each route gets one handler. OnDestroy removes them by route key only, so both lists
        // must name the same twelve routes.
        NetMngr.GetSingleton().AddListener(InterfaceChatScene.FOLLOW_USER, OnReciveFollowUser);
        NetMngr.GetSingleton().AddListener(InterfaceChatScene.GET_USER_INFO, OnReciveUserInfo);
        NetMngr.GetSingleton().AddListener(InterfaceChatScene.GET_MODEL_LIST, OnReciveModelList);
        NetMngr.GetSingleton().AddListener(InterfaceChatScene.LOGIN, OnReciveLoginLogin);
        NetMngr.GetSingleton().AddListener(InterfaceChatScene.TOKEN_LOGIN, OnReciveTokenLogin);
        NetMngr.GetSingleton().AddListener(InterfaceChatScene.CODE_CHECK, OnReciveCodeCheck);
        NetMngr.GetSingleton().AddListener(InterfaceChatScene.PHONE_CHECK, OnRecivePhoneCheck);
        NetMngr.GetSingleton().AddListener(InterfaceChatScene.USER_FANS, OnReciveUserFans);
        NetMngr.GetSingleton().AddListener(InterfaceChatScene.ROOM_LIST, OnReciveRoomList);
        NetMngr.GetSingleton().AddListener(InterfaceChatScene.UPDATE_USER, OnReciveUpdateUser);
        NetMngr.GetSingleton().AddListener(InterfaceChatScene.USER_ICON_RESULT, OnReciveUserIconResult);
        NetMngr.GetSingleton().AddListener(InterfaceChatScene.DROP_LINE, OnDropLine);
    }
    /// <summary>
    /// Mirrors Start, so that after a scene change NetMngr no longer holds handlers of this
    /// destroyed component.
    /// </summary>
    void OnDestroy()
    {
        if (NetMngr.GetSingleton() == null) return; // Start registered nothing
        NetMngr.GetSingleton().RemoveListener(InterfaceChatScene.FOLLOW_USER);
        NetMngr.GetSingleton().RemoveListener(InterfaceChatScene.GET_USER_INFO);
        NetMngr.GetSingleton().RemoveListener(InterfaceChatScene.GET_MODEL_LIST);
        NetMngr.GetSingleton().RemoveListener(InterfaceChatScene.LOGIN);
        NetMngr.GetSingleton().RemoveListener(InterfaceChatScene.TOKEN_LOGIN);
        NetMngr.GetSingleton().RemoveListener(InterfaceChatScene.CODE_CHECK);
        NetMngr.GetSingleton().RemoveListener(InterfaceChatScene.PHONE_CHECK);
        NetMngr.GetSingleton().RemoveListener(InterfaceChatScene.ROOM_LIST);
        NetMngr.GetSingleton().RemoveListener(InterfaceChatScene.USER_FANS);
        NetMngr.GetSingleton().RemoveListener(InterfaceChatScene.UPDATE_USER);
        NetMngr.GetSingleton().RemoveListener(InterfaceChatScene.USER_ICON_RESULT);
        NetMngr.GetSingleton().RemoveListener(InterfaceChatScene.DROP_LINE);
    }
    /// <summary>
    /// Handles the server's drop-line event, and acts only on a success payload. Clearing IsLogin
    /// first stops NetReconnect from sending an automatic login on the next connect. The popup's
    /// callback sets StaticData.quitRoom to 2 and loads build scene 0.
    /// </summary>
    private void OnDropLine(Hashtable hashtable)
    {
        if (!(bool)hashtable["success"])
        {
            return;
        }
        Hashtable result = hashtable["result"] as Hashtable;
        NetReconnect.IsLogin = false;
        MainSceneManager.GetSingleton().commonPop.ShowPanel(result["message"].ToString(), () =>
        {
            StaticData.quitRoom = 2;
            SceneManager.LoadScene(0);
        });
    }
    /// <summary>
    /// Dispatches by the fromPage read from result. 0 goes to the user display panel, which splits
    /// further on type; -1 goes to the fan list and -2 to the watch list. Any other value is
    /// ignored, and StatusCode.FOLLOW_USER is not read here.
    /// </summary>
    private void OnReciveFollowUser(Hashtable hashtable)
    {
        // A 401 code returns before success is read, so that reply changes nothing.
        if (hashtable["code"] != null && hashtable["code"].ToString() == "401")
        {
            return;
        }
        if (!(bool)hashtable["success"])
        {
            return;
        }
        Hashtable result = hashtable["result"] as Hashtable;
        int fromPage = Convert.ToInt32(result["fromPage"].ToString());
        if (fromPage == 0)
        {
            // Types 0 and 1 go to watch and unwatch, 3 and 4 to like and unlike. Type 2 or any
            // other value makes no call. Example: fromPage 0 with type 3 reaches SendLike.
            switch (Convert.ToInt32(result["type"].ToString()))
            {
                case 0:
                    MainSceneManager.GetSingleton().userDisplayView.SendWatch(result);
                    break;
                case 1:
                    MainSceneManager.GetSingleton().userDisplayView.SendNotWatch(result);
                    break;
                case 3:
                    MainSceneManager.GetSingleton().userDisplayView.SendLike(result);
                    break;
                case 4:
                    MainSceneManager.GetSingleton().userDisplayView.SendNotLike(result);
                    break;
            }
        }
        else if (fromPage == -1)
        {
            MainSceneManager.GetSingleton().fanListView.OnRemoveFan(result);
        }
        else if (fromPage == -2)
        {
            MainSceneManager.GetSingleton().watchListView.OnRemoveFan(result);
        }

    }
    /// <summary>
    /// Forwards the raw reply, whether it succeeded or not, to the panel that sent it: tag 1 to the
    /// guide panel, tag 2 to the login view. Any other tag only logs an error, including 0 from a
    /// reply that arrives after the tag was cleared.
    /// </summary>
    private void OnRecivePhoneCheck(Hashtable hashtable)
    {
        if (StatusCode.PHONE_CHECK == 1)
        {
            Debug.Log("MainSceneManager.GetSingleton().guidPanel.SendPhoneNumberComplete");
            MainSceneManager.GetSingleton().guidPanel.SendPhoneNumberComplete(hashtable);
        }
        else if (StatusCode.PHONE_CHECK == 2)
        {
            Debug.Log("MainSceneManager.GetSingleton().loginView.SendPhoneNumberComplete");
            MainSceneManager.GetSingleton().loginView.SendPhoneNumberComplete(hashtable);
        }
        else
        {
            Debug.LogError("未知状态");
        }
        StatusCode.PHONE_CHECK = 0;
    }
    /// <summary>
    /// Routing uses result["from"], not StatusCode.GET_USER_INFO. From 1 and 2 both reach the user
    /// display view, 4 reaches the personal panel, and 3 or any other value is dropped.
    /// </summary>
    private void OnReciveUserInfo(Hashtable hashtable)
    {
        if (hashtable["code"] != null && hashtable["code"].ToString() == "401")
        {
            return;
        }
        Debug.Log("接收到用户信息");
        if (!(bool)hashtable["success"])
        {
            return;
        }
        Hashtable result = hashtable["result"] as Hashtable;
        int from = Convert.ToInt32(result["from"].ToString());
        switch (from)
        {
            case 1:
                MainSceneManager.GetSingleton().userDisplayView.OnUserInfoCallback(result);
                break;
            case 2:
                MainSceneManager.GetSingleton().userDisplayView.OnUserInfoCallback(result);
                break;
            case 4:
                MainSceneManager.GetSingleton().homeView.personalPanel.OnUserInfoCallback(result);
                break;
        }
    }
    /// <summary>
    /// Only tag 1 is handled, and the login view gets the full reply whether it succeeded or not.
    /// Any other tag is cleared with no call.
    /// </summary>
    private void OnReciveCodeCheck(Hashtable hashtable)
    {
        if (StatusCode.CODE_CHECK == 1)
        {
            Debug.Log("MainSceneManager.GetSingleton().loginView.SendInviteCodeComplete");
            MainSceneManager.GetSingleton().loginView.SendInviteCodeComplete(hashtable);
        }
        StatusCode.CODE_CHECK = 0;
    }
    /// <summary>
    /// Runs in a fixed order: hide the reconnect overlay, then on success mark the user logged in,
    /// open the console if asked and clear the login view, then pass the reply on for tag 1. The
    /// view is called on failure too, so failure handling is left to SendVerificationComplete.
    /// </summary>
    private void OnReciveLoginLogin(Hashtable hashtable)
    {
        // This is the overlay NetReconnect shows while a reconnect login is in flight. Hiding it
        // before the success check clears it for both outcomes.
        GameObject.Find("UINetReconnect").transform.GetChild(0).gameObject.SetActive(false);
        if ((bool)hashtable["success"])
        {
            NetReconnect.IsLogin = true;
            Hashtable result = hashtable["result"] as Hashtable;
            // openConsole is optional in both login replies.
            if (result["openConsole"] != null && result["openConsole"].ToString() == "1")
            {
                NetMngr.GetSingleton().OpenConsole();
            }
            MainSceneManager.GetSingleton().loginView.ClearData();
        }
        if (StatusCode.LOGIN == 1)
        {
            Debug.Log("MainSceneManager.GetSingleton().loginView.SendVerificationComplete");
            MainSceneManager.GetSingleton().loginView.SendVerificationComplete(hashtable);
        }
        StatusCode.LOGIN = 0;
    }
    /// <summary>
    /// Does the same overlay and login-state steps as OnReciveLoginLogin, then routes by tag: 1 to
    /// the guide panel, 2 to OnAginLogin. Other tags only get the reset.
    /// </summary>
    private void OnReciveTokenLogin(Hashtable hashtable)
    {
        GameObject.Find("UINetReconnect").transform.GetChild(0).gameObject.SetActive(false);
        if ((bool)hashtable["success"])
        {
            NetReconnect.IsLogin = true;
            Hashtable result = hashtable["result"] as Hashtable;
            if (result["openConsole"] != null && result["openConsole"].ToString() == "1")
            {
                NetMngr.GetSingleton().OpenConsole();
            }
        }
        if (StatusCode.TOKEN_LOGIN == 1)
        {
            MainSceneManager.GetSingleton().guidPanel.OnTokenLoginCallback(hashtable);
        }
        else if (StatusCode.TOKEN_LOGIN == 2)
        {
            // Tag 2 is the value NetReconnect.Update passes to SendTokenLogin, so this branch
            // completes a reconnect in the Main scene.
            OnAginLogin(hashtable);
        }
        StatusCode.TOKEN_LOGIN = 0;
    }
    /// <summary>
    /// Every reply that is not 401 goes to all three login view callbacks, whichever screen sent
    /// it. The tag is cleared here but not read.
    /// </summary>
    private void OnReciveUpdateUser(Hashtable hashtable)
    {
        if (hashtable["code"] != null && hashtable["code"].ToString() == "401")
        {
            return;
        }
        MainSceneManager.GetSingleton().loginView.SendUserInfoComplete(hashtable);
        MainSceneManager.GetSingleton().loginView.SaveVisualizeComplete(hashtable);
        MainSceneManager.GetSingleton().loginView.SendGenderSeletdComplete(hashtable);
        StatusCode.UPDATE_USER = 0;
    }
    /// <summary>
    /// Tag 1 sends the list to the login view, tag 2 to the home view's adorn panel, and any other
    /// tag drops it. Replies that are not 401 are forwarded even when success is false.
    /// </summary>
    private void OnReciveModelList(Hashtable hashtable)
    {
        if (hashtable["code"] != null && hashtable["code"].ToString() == "401")
        {
            return;
        }
        if (StatusCode.GET_MODEL_LIST == 1)
        {
            Debug.Log("MainSceneManager.GetSingleton().loginView.SendModelListComplete");
            MainSceneManager.GetSingleton().loginView.SendModelListComplete(hashtable);
        }
        else if (StatusCode.GET_MODEL_LIST == 2)
        {
            Debug.Log("MainSceneManager.GetSingleton().homeView.adornPanel.SendModeListCallback");
            MainSceneManager.GetSingleton().homeView.adornPanel.SendModeListCallback(hashtable);
        }
        StatusCode.GET_MODEL_LIST = 0;
    }
    private void OnReciveUserFans(Hashtable hashtable)
    {

    }
    /// <summary>
    /// Two independent steps: the home view is called only for tag 1, but the home panel's list is
    /// updated for every successful reply.
    /// </summary>
    private void OnReciveRoomList(Hashtable hashtable)
    {
        if (hashtable["code"] != null && hashtable["code"].ToString() == "401")
        {
            return;
        }
        if (!(bool)hashtable["success"])
        {
            return;
        }
        Hashtable result = hashtable["result"] as Hashtable;
        if (StatusCode.ROOM_LIST == 1)
        {
            Debug.Log("MainSceneManager.GetSingleton().homeView.SendRoomListCallback");
            MainSceneManager.GetSingleton().homeView.SendRoomListCallback(hashtable);
        }
        // The text of result["current"] decides reset or append. Example: a reply with current 1
        // replaces the list, and a following reply with current 2 is appended to it.
        if (result["current"].ToString() == "1")
        {
            Debug.Log("MainSceneManager.GetSingleton().homeView.homePanel.ResetRoomList");
            MainSceneManager.GetSingleton().homeView.homePanel.ResetRoomList(hashtable);
        }
        else
        {
            Debug.Log("MainSceneManager.GetSingleton().homeView.homePanel.AddRoomList");
            MainSceneManager.GetSingleton().homeView.homePanel.AddRoomList(hashtable);
        }

        StatusCode.ROOM_LIST = 0;
    }
    /// <summary>
    /// Handles the head image result. When result["success"] has the text "0", the personal panel
    /// gets the failed url and the reason is shown in a popup. Any other value counts as passed.
    /// </summary>
    private void OnReciveUserIconResult(Hashtable hashtable)
    {
        if (hashtable["code"] != null && hashtable["code"].ToString() == "401")
        {
            return;
        }
        if (!(bool)hashtable["success"])
        {
            return;
        }
        Hashtable result = hashtable["result"] as Hashtable;

        if (result["success"].ToString() == "0")
        {
            MainSceneManager.GetSingleton().homeView.personalPanel.HeadImageFailed(result["url"].ToString());
            MainSceneManager.GetSingleton().commonPop.ShowPanel(result["reason"].ToString(), null);
        }
        else
        {
            MainSceneManager.GetSingleton().homeView.personalPanel.HeadImagePass();
        }
    }
    /// <summary>
    /// Finishes the reconnect token login. On failure it clears IsLogin, hides the home view, opens
    /// the phone-number login panel and shows the server message. On success it writes phone and
    /// token back to the PlayerPrefs keys NetReconnect reads for the next reconnect, and refreshes
    /// the StaticData user fields.
    /// </summary>
    public void OnAginLogin(Hashtable hashtable)
    {
        if (!(bool)hashtable["success"])
        {
            NetReconnect.IsLogin = false;
            MainSceneManager.GetSingleton().homeView.HideView();
            MainSceneManager.GetSingleton().loginView.ShowView(LoginView.LoginViewType.NumberPanel);
            MainSceneManager.GetSingleton().commonPop.ShowPanel(hashtable["message"].ToString());
        }
        else
        {
            Hashtable result = hashtable["result"] as Hashtable;
            PlayerPrefs.SetString("userPhone", result["phone"].ToString());
            PlayerPrefs.SetString("token", result["token"].ToString());
            StaticData.userId = result["userId"].ToString();
            StaticData.userPhone = result["phone"].ToString();
            StaticData.modelId = result["modelId"].ToString();
        }
    }
    private void OnReciveAll(Hashtable hashtable)
    {
        if ((bool)hashtable["success"])
        {
            return;
        }
        if (hashtable["code"] != null)
        {
            if (hashtable["code"].ToString() == "401")
            {
                return;
            }
        }
    }
    /// <summary>
    /// Shared pattern of the recording sends: remember the route and arguments, set the tag, then
    /// send. The tag is written before Send so it is already set when the reply handler reads it.
    /// </summary>
    public void SendFollowUser(string userId, int type, int fromPage, int statusCode)
    {
        latestSocket = MainSceneNetManager.InterfaceChatScene.FOLLOW_USER;
        latestPara = new object[] { userId, type, fromPage };
        MainSceneNetManager.StatusCode.FOLLOW_USER = statusCode;
        NetMngr.GetSingleton().Send(InterfaceChatScene.FOLLOW_USER, new object[] { userId, type, fromPage });
    }
    public void SendUserInfo(string userId, int from, int statusCode)
    {
        latestSocket = MainSceneNetManager.InterfaceChatScene.GET_USER_INFO;
        latestPara = new object[] { userId, from };
        MainSceneNetManager.StatusCode.GET_USER_INFO = statusCode;
        NetMngr.GetSingleton().Send(InterfaceChatScene.GET_USER_INFO, new object[] { userId, from });
    }
    public void SendModelList(int type, int statusCode)
    {
        latestSocket = MainSceneNetManager.InterfaceChatScene.GET_MODEL_LIST;
        latestPara = new object[] { type };
        MainSceneNetManager.StatusCode.GET_MODEL_LIST = statusCode;
        NetMngr.GetSingleton().Send(InterfaceChatScene.GET_MODEL_LIST, new object[] { type });
    }
    /// <summary>
    /// The login-flow sends set only the tag, leaving latestSocket and latestPara as the last
    /// recorded request.
    /// </summary>
    public void SendPhoneCheck(string phone, int statusCode)
    {
        MainSceneNetManager.StatusCode.PHONE_CHECK = statusCode;
        NetMngr.GetSingleton().Send(InterfaceChatScene.PHONE_CHECK, new object[] { phone });
    }
    /// <summary>
    /// pageSize defaults to 20 and the tag to 0.
    /// </summary>
    public void SendUserFans(int type, int page, int pageSize = 20, int statusCode = 0)
    {
        latestSocket = MainSceneNetManager.InterfaceChatScene.USER_FANS;
        latestPara = new object[] { type, page, pageSize };
        MainSceneNetManager.StatusCode.USER_FANS = statusCode;
        NetMngr.GetSingleton().Send(InterfaceChatScene.USER_FANS, new object[] { type, page, pageSize });
    }
    public void SendTokenLogin(string phone, string token, int statusCode)
    {
        MainSceneNetManager.StatusCode.TOKEN_LOGIN = statusCode;
        NetMngr.GetSingleton().Send(InterfaceChatScene.TOKEN_LOGIN, new object[] { phone, token });
    }
    public void SendRoomList(int page, int pageSize, int statusCode)
    {
        latestSocket = MainSceneNetManager.InterfaceChatScene.ROOM_LIST;
        latestPara = new object[] { page, pageSize };
        MainSceneNetManager.StatusCode.ROOM_LIST = statusCode;
        NetMngr.GetSingleton().Send(InterfaceChatScene.ROOM_LIST, new object[] { page, pageSize });
    }
    public void SendCodeCheck(string code, int type, string phone, int statusCode)
    {
        MainSceneNetManager.StatusCode.CODE_CHECK = statusCode;
        NetMngr.GetSingleton().Send(InterfaceChatScene.CODE_CHECK, new object[] { code, type, phone });
    }
    public void SendLoginLogin(string phone, string code, string inviteCode, int statusCode)
    {
        MainSceneNetManager.StatusCode.LOGIN = statusCode;
        NetMngr.GetSingleton().Send(InterfaceChatScene.LOGIN, new object[] { phone, code, inviteCode });
    }
    public void SendUpdateUser(int type, string value, int statusCode)
    {
        latestSocket = MainSceneNetManager.InterfaceChatScene.UPDATE_USER;
        latestPara = new object[] { type, value };
        MainSceneNetManager.StatusCode.UPDATE_USER = statusCode;
        NetMngr.GetSingleton().Send(InterfaceChatScene.UPDATE_USER, new object[] { type, value });
    }
    /// <summary>
    /// This overload takes no tag, so StatusCode.UPDATE_USER keeps whatever value it had.
    /// </summary>
    public void SendUpdateUser(int type, string value)
    {
        latestSocket = MainSceneNetManager.InterfaceChatScene.UPDATE_USER;
        latestPara = new object[] { type, value };
        NetMngr.GetSingleton().Send(InterfaceChatScene.UPDATE_USER, new object[] { type, value });
    }
    /// <summary>
    /// Sends an empty argument array and changes no local state; IsLogin is left as it is.
    /// </summary>
    public void SendLogout()
    {
        NetMngr.GetSingleton().Send(InterfaceChatScene.LOGOUT, new object[0]);
    }
    /// <summary>
    /// The debug button appears only when isDebug is set in the Inspector.
    /// </summary>
    private void OnGUI()
    {
        if (!isDebug)
        {
            return;
        }
        if (GUI.Button(new Rect(10, 10, 200, 50), "清除账号"))
        {
            // Overwrites the saved phone and token, so the next token login, including
            // NetReconnect's automatic one, sends these values instead of the real account's.
            PlayerPrefs.SetString("userPhone", "10000000000");
            PlayerPrefs.SetString("token", "fdfijasofihpasdyfadjsntfqlwehpdfjdfjadsk");
        }
    }
}
