/*
 * Runs a step-by-step login and onboarding flow on one Unity object. The steps are phone number,
 * an optional invite code, an SMS verification code, gender, choice of a character model, and
 * finally nickname and birthday. Each step is a LoginData panel, and ShowView hides all six
 * panels, shows one, and records the panel its back button returns to. Button handlers send
 * requests through MainSceneNetManager. The public methods ending in Complete take a reply
 * Hashtable and choose the next panel, while flag fields make some of them ignore replies this
 * view did not ask for. Init must run first, because it finds every control by hierarchy path and
 * builds the panel array.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class LoginView : MonoBehaviour
{
    /// <summary>
    /// Prefab copied once per model in LoadVisualizeData; each copy needs a SkinItem component and
    /// children named Toggle and Text.
    /// </summary>
    [SerializeField] private GameObject visualize;
    /// <summary>
    /// Null until the first model list reply is parsed; rebuilt from scratch on every later reply,
    /// and indexed by currentModelIndex.
    /// </summary>
    private List<ModelInfo> modelList;

    private Transform m_transform;

    //选号面板
    private NumberData numberPanel;

    //邀请码面板
    private InviteCodeData inviteCodePanel;

    //验证码面板
    private VerificationData verificationPanel;

    //信息面板
    private InfoData infoPanel;

    //性别面板
    private GenderData genderPanel;

    //形象面板
    private VisualizeData visualizePanel;

    /// <summary>
    /// Holds all six panels so ShowView and HideView can hide each of them before showing one; a
    /// panel left out of this array would stay visible across steps.
    /// </summary>
    private LoginData[] loginViews;

    private GameObject m_ModelManager;

    /// <summary>
    /// Taken from the invite input by SendInviteCode even when empty; SendVerification only sends
    /// it when non-empty, and a successful verification that reaches the gender step clears it.
    /// </summary>
    private string inviteCode;

    /// <summary>
    /// Seconds left before the verification code can be requested again; CountDown decrements it
    /// once per second.
    /// </summary>
    private int AgainTime;

    /// <summary>
    /// -1 means no model is selected yet; LoadVisualizeData resets it to -1 so the first selection
    /// after a rebuild is not reported as a user choice.
    /// </summary>
    private int currentModelIndex;

    private bool isRegister;

    /// <summary>
    /// Set when the phone check reply reports sex as "1"; a later successful verification then
    /// skips the gender panel.
    /// </summary>
    private bool isSex;

    private bool isPlayer;

    /// <summary>
    /// Set when the phone check reply reports info as "1"; a later successful verification goes
    /// straight to the home view.
    /// </summary>
    private bool isInfo;

    /// <summary>
    /// True only between SaveVisualize sending its update and SaveVisualizeComplete handling a
    /// reply.
    /// </summary>
    private bool isVisualizeComplete;

    private bool isGenderSeletdComplete;

    /// <summary>
    /// Counts pending profile replies: -1 means none, SendUserInfo sets 1 for its two requests, and
    /// the callback steps it down to 0 and then back to -1.
    /// </summary>
    private int isUserInfo = -1;

    /// <summary>
    /// Lets the birthday picker's Init run only on the first opening.
    /// </summary>
    private bool isFrist = true;

    /// <summary>
    /// Unticks the agreement box, so the user has to accept it again before SendPhoneNumber will
    /// proceed.
    /// </summary>
    public void ClearData()
    {
        numberPanel.toggle.isOn = false;
    }

    //初始化
    public void Init()
    {
        // Every Find below is relative to this object; a renamed child makes Find return null and
        // the GetComponent call after it throws.
        m_transform = transform;

        //选号面板
        numberPanel = new NumberData();
        numberPanel.panel = m_transform.Find("NumberPanel").gameObject;
        numberPanel.btnNext = m_transform.Find("NumberPanel/BtnNext").GetComponent<Button>();
        numberPanel.btnPrivacy = m_transform.Find("NumberPanel/UserAgreement/UserAgreement/BtnPrivacy").GetComponent<Button>();
        numberPanel.btnPrivacy.onClick.AddListener(OpenPrivacyPolicy);
        numberPanel.btnUserAgre = m_transform.Find("NumberPanel/UserAgreement/UserAgreement/BtnUserAgre").GetComponent<Button>();
        numberPanel.btnUserAgre.onClick.AddListener(OpenUserAgreement);
        numberPanel.toggle = m_transform.Find("NumberPanel/UserAgreement/Explain/Toggle").GetComponent<Toggle>();
        // Starts unticked; SendPhoneNumber refuses to continue until it is ticked.
        numberPanel.toggle.isOn = false;
        numberPanel.phoneNum = m_transform.Find("NumberPanel/InputField").GetComponent<InputField>();
        numberPanel.btnClear = m_transform.Find("NumberPanel/InputField/Button").gameObject;

        // Keeps the clear button's visibility in step with whether the field has text.
        numberPanel.phoneNum.onValueChanged.AddListener(OnPhoneNumChanged);
        numberPanel.btnNext.onClick.AddListener(SendPhoneNumber);
        numberPanel.btnClear.GetComponent<Button>().onClick.AddListener(ClearInput);

        //邀请码面板
        inviteCodePanel = new InviteCodeData();
        inviteCodePanel.panel = m_transform.Find("InviteCodePanel").gameObject;
        inviteCodePanel.btnBack = m_transform.Find("InviteCodePanel/BtnBack").GetComponent<Button>();
        inviteCodePanel.btnNext = m_transform.Find("InviteCodePanel/BtnNext").GetComponent<Button>();
        inviteCodePanel.inviteCode = m_transform.Find("InviteCodePanel/InputField").GetComponent<InputField>();

        inviteCodePanel.btnNext.onClick.AddListener(SendInviteCode);
        // Returns to whichever panel ShowView recorded as the back panel; in the shown flow that
        // is the number panel.
        inviteCodePanel.btnBack.onClick.AddListener(() =>
        {
            HideView();
            inviteCodePanel.backPanel.ShowPanel();
        });

        //验证码面板
        verificationPanel = new VerificationData();
        verificationPanel.panel = m_transform.Find("VerificationPanel").gameObject;
        verificationPanel.btnBack = m_transform.Find("VerificationPanel/BtnBack").GetComponent<Button>();
        verificationPanel.btnNext = m_transform.Find("VerificationPanel/BtnNext").GetComponent<Button>();
        verificationPanel.verificationCode = m_transform.Find("VerificationPanel/InputField").GetComponent<InputField>();
        verificationPanel.btnAgain = m_transform.Find("VerificationPanel/AgainText/Again").GetComponent<Button>();

        verificationPanel.btnAgain.onClick.AddListener(OnBtnAgainClick);
        verificationPanel.btnNext.onClick.AddListener(SendVerification);
        // The back panel is the number panel or the invite code panel, depending on which one led
        // here.
        verificationPanel.btnBack.onClick.AddListener(() =>
        {
            HideView();
            verificationPanel.backPanel.ShowPanel();
        });

        //性别面板
        genderPanel = new GenderData();
        genderPanel.panel = m_transform.Find("GenderPanel").gameObject;
        genderPanel.btnBack = m_transform.Find("GenderPanel/Top/BtnBack").GetComponent<Button>();
        genderPanel.btnSexFemale = m_transform.Find("GenderPanel/BtnSexFemale").GetComponent<Button>();
        genderPanel.btnSexMale = m_transform.Find("GenderPanel/BtnSexMale").GetComponent<Button>();

        // Male sends type 1 and female sends 0; SendGenderSeletd passes the number to the server
        // as text.
        genderPanel.btnSexMale.onClick.AddListener(() =>
        {
            SendGenderSeletd(1);
        });
        genderPanel.btnSexFemale.onClick.AddListener(() =>
        {
            SendGenderSeletd(0);
        });

        // GameObject.Find only finds active scene objects by name, so SexObject and
        // ChatSceneModelNode must be active when Init runs; SexObject is then hidden until the
        // gender panel shows it.
        genderPanel.sexObject = GameObject.Find("SexObject");
        genderPanel.sexObject.SetActive(false);
        genderPanel.player = GameObject.Find("ChatSceneModelNode");

        genderPanel.btnBack.onClick.AddListener(() =>
        {
            HideView();
            // Reached with no back panel (token login, or a code login that skips gender): go to the phone-number panel.
            if (genderPanel.backPanel == null)
            {
                numberPanel.ShowPanel();
            }
            else
            {
                // The back panel is the verification panel: shown through ShowView, its new code
                // gets a countdown.
                ShowView(LoginViewType.VerificationPanel);
            }
        });

        //形象面板
        visualizePanel = new VisualizeData();
        visualizePanel.panel = m_transform.Find("VisualizePanel").gameObject;
        visualizePanel.btnBack = m_transform.Find("VisualizePanel/Top/BtnBack").GetComponent<Button>();
        visualizePanel.btnSave = m_transform.Find("VisualizePanel/Bottom/BtnSave").GetComponent<Button>();
        // Fallback target for the visualize back button when no back panel has been recorded.
        visualizePanel.backTwo = genderPanel;
        visualizePanel.btnSave.onClick.AddListener(SaveVisualize);
        visualizePanel.btnBack.onClick.AddListener(() =>
        {
            HideView();
            if (visualizePanel.backPanel == null)
            {
                visualizePanel.backTwo.ShowPanel();
            }
            else
            {
                visualizePanel.backPanel.ShowPanel();
            }
        });

        //信息面板
        infoPanel = new InfoData();
        infoPanel.panel = m_transform.Find("InfoPanel").gameObject;
        infoPanel.btnBack = m_transform.Find("InfoPanel/Top/BtnBack").GetComponent<Button>();
        // The back panel is the visualize panel, passed in by SaveVisualizeComplete.
        infoPanel.btnBack.onClick.AddListener(() =>
        {
            HideView();
            infoPanel.backPanel.ShowPanel();
        });
        infoPanel.btnBirthdey = m_transform.Find("InfoPanel/Birthdey/Button").GetComponent<Button>();
        infoPanel.btnBirthdey.onClick.AddListener(OnBirthdeyClick);
        infoPanel.btnJoin = m_transform.Find("InfoPanel/BtnJoin").GetComponent<Button>();
        infoPanel.timeSelect = m_transform.Find("InfoPanel/TimePanel");
        // The date picker stays hidden until the birthday button opens it.
        infoPanel.timeSelect.gameObject.SetActive(false);
        infoPanel.timeBox = m_transform.Find("InfoPanel/TimePanel/BottomTime/TimeBox").GetComponent<TimeSelectBox>();
        infoPanel.btnSaveBirtdey = m_transform.Find("InfoPanel/TimePanel/BottomTime/BtnSure").GetComponent<Button>();
        infoPanel.btnSaveBirtdey.onClick.AddListener(SaveBirthdey);
        infoPanel.btnJoin.onClick.AddListener(SendUserInfo);
        infoPanel.nameInput = m_transform.Find("InfoPanel/Name/InputField").GetComponent<InputField>();

        // Every panel in this array is hidden by ShowView and HideView; a new panel must be added
        // here as well.
        loginViews = new LoginData[] { numberPanel, inviteCodePanel, verificationPanel, genderPanel, visualizePanel, infoPanel };

        // Hidden after setup; ShowView activates the object again.
        gameObject.SetActive(false);
    }

    //打开隐私政策
    private void OpenPrivacyPolicy()
    {
        MainSceneManager.GetSingleton().popViewPrivacyPolicy.ShowPanel();
    }

    //打开用户协议
    private void OpenUserAgreement()
    {
        MainSceneManager.GetSingleton().popViewUserAgreement.ShowPanel();
    }

    private void SendPhoneNumber()
    {
        // The agreement check comes first, so an unticked box is reported even when the number is
        // also too short.
        if (!numberPanel.toggle.isOn)
        {
            MainSceneManager.GetSingleton().commonPop.ShowPanel("请勾选同意用户协议");
            return;
        }

        string userPhone = numberPanel.phoneNum.text;
        // The number is stored before validation, so StaticData.userPhone holds whatever was typed
        // even if the length check below rejects it.
        StaticData.userPhone = userPhone;

        // Only the length is checked here: any text of 11 or more characters passes.
        if (userPhone.Length < 11)
        {
            MainSceneManager.GetSingleton().commonPop.ShowPanel("请输入正确的手机号");
            return;
        }

        Dictionary<string, object> event_value = new Dictionary<string, object>();
        event_value.Add("手机号", userPhone);
        Debug.Log("埋点 phoneCode = " + userPhone + " 登录手机号下一步 填手机号页面");
        // Records an analytics event with the phone number before the check request is sent.
        TalkingDataPlugin.TrackEventWithParameters("登录手机号下一步", "填手机号页面", event_value);

        MainSceneNetManager.GetInstance().SendPhoneCheck(userPhone, 2);
    }

    //当输入框值发生改变时
    private void OnPhoneNumChanged(string inputStr)
    {
        // Shows the clear button for any non-empty text and hides it when the field is emptied.
        if (inputStr.Length > 0)
        {
            numberPanel.btnClear.SetActive(true);
        }
        else
        {
            numberPanel.btnClear.SetActive(false);
        }
    }

    private void ClearInput()
    {
        numberPanel.phoneNum.text = "";
    }

    /// <summary>
    /// 发送登录请求回调
    /// </summary>
    public void SendPhoneNumberComplete(Hashtable hashtable)
    {
        // In debug builds the invite panel is shown at once, and the reply is still processed
        // below.
        if (StaticData.isDebug)
        {
            ShowView(LoginViewType.InviteCodePanel, numberPanel);
        }

        if (hashtable["success"] == null)
        {
            Debug.LogError("请求数据异常");
        }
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
            Hashtable hashtableResult = hashtable["result"] as Hashtable;
            // Each flag is true only when its field reads "1"; for example sex "1" with info "0"
            // later sends a verified user to the model panel, skipping gender.
            isRegister = hashtableResult["isOk"].ToString() == "1";
            isSex = hashtableResult["sex"].ToString() == "1";
            isPlayer = hashtableResult["model"].ToString() == "1";
            isInfo = hashtableResult["info"].ToString() == "1";

            // isOk "0" leads to the invite code panel first; any other value goes straight to
            // verification.
            if (hashtableResult["isOk"].ToString() == "0")
            {
                ShowView(LoginViewType.InviteCodePanel, numberPanel);
            }
            else
            {
                ShowView(LoginViewType.VerificationPanel, numberPanel);
            }
        }
    }

    //邀请码
    private void SendInviteCode()
    {
        string userInviteCode = inviteCodePanel.inviteCode.text;
        inviteCode = userInviteCode;

        // The empty check comes after inviteCode has been assigned, so the field keeps the empty
        // text.
        if (userInviteCode == "")
        {
            MainSceneManager.GetSingleton().commonPop.ShowPanel("邀请码不能为空");
            return;
        }

        Dictionary<string, object> event_value = new Dictionary<string, object>();
        event_value.Add("邀请码", userInviteCode);

        TalkingDataPlugin.TrackEventWithParameters("登录邀请码下一步", "填邀请码页面", event_value);

        MainSceneNetManager.GetInstance().SendCodeCheck(userInviteCode, 1, StaticData.userPhone, 1);
    }

    //邀请码回调
    public void SendInviteCodeComplete(Hashtable hashtable)
    {
        if (StaticData.isDebug)
        {
            ShowView(LoginViewType.VerificationPanel, inviteCodePanel);
        }

        // A null reply is logged and ignored; the debug branch above may already have moved on.
        if (hashtable == null)
        {
            Debug.Log("请求数据异常");
            return;
        }
        if (!(bool)hashtable["success"])
        {
            MainSceneManager.GetSingleton().commonPop.ShowPanel(hashtable["message"].ToString());
        }
        else
        {
            ShowView(LoginViewType.VerificationPanel, inviteCodePanel);
        }
    }

    //验证码
    private void SendVerification()
    {
        string verCode = verificationPanel.verificationCode.text;

        // Anything other than exactly 6 characters is ignored without a message.
        if (verCode.Length != 6)
        {
            return;
        }

        Dictionary<string, object> event_value = new Dictionary<string, object>();
        event_value.Add("手机号", StaticData.userPhone);
        event_value.Add("验证码", verCode);

        // A null or empty invite code is sent as an empty string, and the code is left out of the
        // analytics data.
        if (inviteCode == null || inviteCode == "")
        {
            //没有邀请码
            MainSceneNetManager.GetInstance().SendLoginLogin(StaticData.userPhone, verCode, "", 1);
        }
        else
        {
            //有邀请码
            event_value.Add("邀请码", inviteCode);
            MainSceneNetManager.GetInstance().SendLoginLogin(StaticData.userPhone, verCode, inviteCode, 1);
        }

        // The analytics event is sent after the login request, with or without the invite code.
        TalkingDataPlugin.TrackEventWithParameters("登录验证码下一步", "验证码页面", event_value);

    }
    //验证码回调
    public void SendVerificationComplete(Hashtable hashtable)
    {
        if (StaticData.isDebug)
        {
            ShowView(LoginViewType.GenderPanel, verificationPanel);
        }

        // A failed reply shows the server's message and leaves the user on the verification panel.
        if (!(bool)hashtable["success"])
        {
            MainSceneManager.GetSingleton().commonPop.ShowPanel(hashtable["message"].ToString());
        }
        else
        {
            Hashtable hashtableResult = hashtable["result"] as Hashtable;
            // The user id, token and model id come from the result table, and the phone and token
            // are then written to PlayerPrefs.
            StaticData.userId = hashtableResult["userId"].ToString();
            StaticData.token = hashtableResult["token"].ToString();
            StaticData.modelId = hashtableResult["modelId"].ToString();

            PlayerPrefs.SetString("userPhone", StaticData.userPhone);
            PlayerPrefs.SetString("token", StaticData.token);

            // isInfo is tested first: a finished profile skips both the gender and model steps;
            // otherwise a known gender skips only the gender step.
            if (isInfo)
            {
                gameObject.SetActive(false);
                MainSceneManager.GetSingleton().homeView.ShowView(gameObject);
                return;
            }

            if (isSex)
            {
                isGenderSeletdComplete = true;
                // Setting the flag and passing null makes SendGenderSeletdComplete go to the model
                // panel as if a gender update had just succeeded.
                SendGenderSeletdComplete(null);
                return;
            }

            ShowView(LoginViewType.GenderPanel, verificationPanel);
            // The invite code is cleared only on this path, after the gender panel is shown.
            inviteCode = "";
        }
    }
    //头像昵称生日发送
    private void SendUserInfo()
    {
        string userName = infoPanel.nameInput.text;
        // The birthday is read from the button label, which stays empty until SaveBirthdey writes
        // the picked date into it.
        string userBirthdey = infoPanel.btnBirthdey.transform.Find("Text").GetComponent<Text>().text;
        if (userBirthdey.Length == 0)
        {
            MainSceneManager.GetSingleton().commonPop.ShowPanel("生日不能为空");
            return;
        }

        // Nickname length must be 2 to 12 characters, checked before the character rule below.
        if (userName.Length < 2)
        {
            MainSceneManager.GetSingleton().commonPop.ShowPanel("昵称不能少于2个字");
            return;
        }

        if (userName.Length > 12)
        {
            MainSceneManager.GetSingleton().commonPop.ShowPanel("昵称不能超过12个字");
            return;
        }

        // Allows only characters in the common CJK range plus ASCII letters and digits; for
        // example "ab12" passes and "a b" fails because of the space.
        Regex rg = new Regex("^[\u4E00-\u9FA5A-Za-z0-9]+$");
        if (!rg.Match(userName).Success)
        {
            MainSceneManager.GetSingleton().commonPop.ShowPanel("昵称中不能有特殊符号");
            return;
        }

        Debug.Log(userName + " " + userBirthdey);

        Dictionary<string, object> event_value = new Dictionary<string, object>();
        event_value.Add("昵称", userName);
        event_value.Add("生日", userBirthdey);

        TalkingDataPlugin.TrackEventWithParameters("欢迎加入", "登录设置信息页面", event_value);

        // Set before sending because two replies are expected, one for the name and one for the
        // birthday.
        isUserInfo = 1;
        // Two separate update requests are sent, the name first and the birthday second.
        MainSceneNetManager.GetInstance().SendUpdateUser(2, userName, 2);
        MainSceneNetManager.GetInstance().SendUpdateUser(3, userBirthdey, 2);
    }
    //头像昵称生日接收
    public void SendUserInfoComplete(Hashtable hashtable)
    {
        // With no profile update pending, replies to other update requests are ignored here.
        if (isUserInfo == -1)
        {
            return;
        }

        // A failure resets the counter to -1, so the second reply is then ignored and the user
        // stays on the info panel.
        if (!(bool)hashtable["success"])
        {
            MainSceneManager.GetSingleton().commonPop.ShowPanel(hashtable["message"].ToString());
            isUserInfo = -1;
        }
        else
        {
            // Trace: the first success turns 1 into 0 and returns; the second success finds 0,
            // resets to -1 and opens the home view.
            if (isUserInfo != 0)
            {
                isUserInfo -= 1;
                return;
            }
            isUserInfo = -1;
            MainSceneManager.GetSingleton().homeView.ShowView(gameObject);
        }
    }

    private void SaveVisualize()
    {
        Debug.Log("保存模型");
        if (modelList == null || currentModelIndex == -1) return; // the list has not come yet
        Dictionary<string, object> event_value = new Dictionary<string, object>();
        event_value.Add("模型Id", modelList[currentModelIndex].id);

        TalkingDataPlugin.TrackEventWithParameters("确认形象", "登录选择形象页面", event_value);

        isVisualizeComplete = true;
        // Sends the id of the model whose toggle is currently on.
        MainSceneNetManager.GetInstance().SendUpdateUser(1, modelList[currentModelIndex].id, 1);
    }

    public void SaveVisualizeComplete(Hashtable hashtable)
    {
        // Ignores update replies that SaveVisualize did not trigger.
        if (!isVisualizeComplete)
        {
            return;
        }
        isVisualizeComplete = false;
        // The chosen id is stored before success is checked; only a successful reply moves on to
        // the info panel.
        StaticData.modelId = modelList[currentModelIndex].id;

        if ((bool)hashtable["success"])
        {
            ShowView(LoginViewType.InfoPanel, visualizePanel);
        }
    }

    private void LoadVisualizeData()
    {
        Transform content = m_transform.Find("VisualizePanel/Bottom/Scroll View/Viewport/Content");
        // One toggle per model, filled in the loop below.
        visualizePanel.toggles = new Toggle[modelList.Count];

        // Destroy takes effect at the end of the frame, so childCount stays fixed while this loop
        // removes the old items.
        for (int i = 0; i < content.childCount; i++)
        {
            Destroy(content.GetChild(i).gameObject);
        }

        // Defaults to the first model; a model whose id matches StaticData.modelId takes its
        // place, for example a match in the third entry gives 2.
        int toggleOn = 0;
        for (int i = 0; i < visualizePanel.toggles.Length; i++)
        {
            Transform item = Instantiate(visualize).transform;
            item.SetParent(content);
            SkinItem skinItem = item.GetComponent<SkinItem>();
            skinItem.LoadTexture(modelList[i].icon);
            // The SkinItem is told the download size for the model's key through its LoadInit
            // callback.
            GetAssetFromAAS.GetDownloadSize(modelList[i].key, skinItem.LoadInit);
            visualizePanel.toggles[i] = item.Find("Toggle").GetComponent<Toggle>();
            visualizePanel.toggles[i].group = content.GetComponent<ToggleGroup>();
            // A per-iteration copy, so each listener captures its own index instead of the loop
            // variable.
            int index = i;

            if (modelList[i].id == StaticData.modelId)
            {
                toggleOn = i;
            }

            visualizePanel.toggles[i].onValueChanged.AddListener((bool isOn) => { OnTogglesChanged(isOn, index); });
            item.Find("Text").GetComponent<Text>().text = modelList[i].name;
            item.localScale = new Vector3(1, 1, 1);
        }

        // Reset so the selection below counts as the first one: it is not reported to analytics,
        // and the same-index check cannot skip it.
        currentModelIndex = -1;
        // Setting isOn on a toggle that is already on raises no change event, so the handler is
        // called directly in that case.
        if (visualizePanel.toggles[toggleOn].isOn)
        {
            OnTogglesChanged(true, toggleOn);
        }
        else
        {
            visualizePanel.toggles[toggleOn].isOn = true;
        }
    }

    private void OnTogglesChanged(bool isOn, int index)
    {
        if (!isOn)
        {
            // A deselected item's label turns grey; nothing else happens for the off event.
            visualizePanel.toggles[index].transform.parent.Find("Text").GetComponent<Text>().color = new Color(130 / 255f, 130 / 255f, 130 / 255f);
            return;
        }

        // Re-selecting the model already chosen does not reload it.
        if (index == currentModelIndex)
        {
            return;
        }

        // Only changes after the first selection are reported, both to analytics and to the
        // buriedPoint request.
        if (currentModelIndex != -1)
        {
            Dictionary<string, object> event_value = new Dictionary<string, object>();
            event_value.Add("模型Id", modelList[index].id);

            TalkingDataPlugin.TrackEventWithParameters("选择形象", "登录选择形象页面", event_value);

            NetMngr.GetSingleton().Send("other/buriedPoint", new object[] { "login_choose_model", StaticData.userId, "{modelKey:" + modelList[index].key + "}" });
        }
        // The index is recorded before the load starts, so SaveVisualize uses it even while the
        // model is still loading.
        currentModelIndex = index;
        SkinItem skinItem = visualizePanel.toggles[index].transform.parent.GetComponent<SkinItem>();
        visualizePanel.toggles[index].transform.parent.Find("Text").GetComponent<Text>().color = new Color(255 / 255f, 130 / 255f, 183 / 255f);
        skinItem.StartDownload();
        Debug.Log("加载模型 " + index);
        // Loads the model by key; the SkinItem receives progress updates and is marked complete
        // when the loaded object arrives.
        MainSceneManager.GetSingleton().LoadModel(modelList[index].key, "LoginView", (modelObject) =>
        {
            skinItem.DownloadComplete();
        }, skinItem.LoadProgress);
    }

    private void SetShowModel(GameObject modelObject)
    {
        Transform sexModel = GameObject.Find("ChatSceneModelNode").transform;
        for (int i = 0; i < sexModel.childCount; i++)
        {
            Destroy(sexModel.GetChild(i).gameObject);
        }

        Transform sexMode = modelObject.transform;
        sexMode.SetParent(sexModel);
        sexMode.localPosition = Vector3.zero;
        sexMode.localScale = new Vector3(1, 1, 1);
        sexMode.localEulerAngles = new Vector3(0, 0, 0);
    }

    private void SendGenderSeletd(int type)
    {
        Dictionary<string, object> event_value = new Dictionary<string, object>();
        // Type 0 is labelled female in the event and any other value male.
        event_value.Add("性别", (type == 0) ? "女" : "男");

        TalkingDataPlugin.TrackEventWithParameters("设置性别", "选择性别页面", event_value);

        isGenderSeletdComplete = true;
        // isGenderSeletdComplete is set before sending, so the reply can pass the guard in
        // SendGenderSeletdComplete.
        MainSceneNetManager.GetInstance().SendUpdateUser(0, type.ToString(), 1);
    }

    public void SendGenderSeletdComplete(Hashtable hashtable)
    {
        // The flag keeps stray update replies from opening the model screen. The verification
        // callback also sets it and calls this with null when the gender is already known; a
        // refused update shows the server's message instead.
        if (!isGenderSeletdComplete)
        {
            return;
        }
        isGenderSeletdComplete = false;
        if (hashtable != null && !(bool)hashtable["success"])
        {
            MainSceneManager.GetSingleton().commonPop.ShowPanel(hashtable["message"].ToString());
            return;
        }

        Debug.Log(genderPanel.panel.name);
        // The gender panel becomes the model panel's back panel even when the gender step was
        // skipped.
        ShowView(LoginViewType.VisualizePanel, genderPanel);
        // Requests the model list; SendModelListComplete fills the panel when the reply arrives.
        MainSceneNetManager.GetInstance().SendModelList(0, 1);
    }

    public void SendModelListComplete(Hashtable hashtable)
    {
        // A failed reply leaves any earlier list and toggles in place.
        if (!(bool)hashtable["success"])
        {
            return;
        }

        Hashtable hashResult = hashtable["result"] as Hashtable;
        ArrayList arrayModels = hashResult["models"] as ArrayList;
        // Each entry's icon, id, key and name are read with ToString, so every entry needs all
        // four fields.
        modelList = new List<ModelInfo>();

        for (int i = 0; i < arrayModels.Count; i++)
        {
            Hashtable hashModel = arrayModels[i] as Hashtable;
            ModelInfo modelInfo = new ModelInfo();
            modelInfo.icon = hashModel["icon"].ToString();
            modelInfo.id = hashModel["id"].ToString();
            modelInfo.key = hashModel["key"].ToString();
            modelInfo.name = hashModel["name"].ToString();
            modelList.Add(modelInfo);
        }

        LoadVisualizeData();
    }

    private void OnBirthdeyClick()
    {
        infoPanel.timeSelect.gameObject.SetActive(true);
        if (isFrist)
        {
            isFrist = false;
            infoPanel.timeBox.Init();
        }
        // Screen sizes are ints, so the division truncates: for 1080x1920, -1920*750/1080 is
        // -1333, and halving gives -666.
        float positionY = (-Screen.height * 750 / Screen.width) / 2;
        infoPanel.timeSelect.Find("BottomTime").localPosition = new Vector3(0, positionY, 0);
        // The picker is disabled while it slides in and enabled again by StartUsing when the 0.5
        // second tween completes.
        infoPanel.timeBox.Forbidden();
        infoPanel.timeSelect.Find("BottomTime").DOLocalMove(new Vector3(0, positionY, 0), 0.5f).From().SetEase(Ease.Linear).OnComplete(infoPanel.timeBox.StartUsing);
    }

    private void SaveBirthdey()
    {
        // Writes the picked date into the label that SendUserInfo reads as the birthday.
        m_transform.Find("InfoPanel/Birthdey/Button/Text").GetComponent<Text>().text = infoPanel.timeBox.GetDate();
        // Slides the picker below the screen over 0.5 seconds and deactivates it only after the
        // tween finishes.
        infoPanel.timeSelect.Find("BottomTime").DOLocalMoveY(-Screen.height / 2 - 600, 0.5f).SetEase(Ease.Linear).
            OnComplete(() =>
            {
                infoPanel.timeSelect.gameObject.SetActive(false);
            });
    }

    private void OnBtnAgainClick()
    {
        Debug.Log("重新获取验证码");
        TalkingDataPlugin.TrackEvent("重新获取验证码");
        // Requests a new code directly, with 1 as the second argument where
        // VerificationData.ShowPanel sends 0.
        NetMngr.GetSingleton().Send("login/phoneCode", new object[] { StaticData.userPhone, 1 });
        verificationPanel.btnAgain.transform.Find("Text").GetComponent<Text>().text = "60s";
        AgainTime = 60;
        // Stops every coroutine on this behaviour, so a running countdown is replaced instead of
        // running twice.
        StopAllCoroutines();
        StartCoroutine(CountDown());
    }

    IEnumerator CountDown()
    {
        // Removing the listener disables resend during the countdown; the end of the loop adds it
        // back.
        verificationPanel.btnAgain.onClick.RemoveAllListeners();
        // Starting at 60, the label shows 59s at once and then drops by one each second; after 60
        // ticks it shows the resend text again.
        while (AgainTime > 0)
        {
            AgainTime--;
            verificationPanel.btnAgain.transform.Find("Text").GetComponent<Text>().text = AgainTime.ToString() + "s";
            yield return new WaitForSeconds(1);
        }
        verificationPanel.btnAgain.transform.Find("Text").GetComponent<Text>().text = "重新获取";
        verificationPanel.btnAgain.onClick.AddListener(OnBtnAgainClick);
    }

    /// <summary>
    /// Activates the root, hides every panel, then shows one; backPanel is recorded only when not
    /// null, so otherwise the previous back target stays.
    /// </summary>
    public void ShowView(LoginViewType type, LoginData backPanel = null)
    {
        gameObject.SetActive(true);

        for (int i = 0; i < loginViews.Length; i++)
        {
            loginViews[i].HidePanel();
        }

        switch (type)
        {
            case LoginViewType.NumberPanel:
                numberPanel.ShowPanel(backPanel);
                break;
            case LoginViewType.InviteCodePanel:
                inviteCodePanel.ShowPanel(backPanel);
                break;
            case LoginViewType.VerificationPanel:
                verificationPanel.ShowPanel(backPanel);
                // The panel's ShowPanel has already requested a code, so the countdown is
                // restarted from 60 here.
                AgainTime = 60;
                StopAllCoroutines();
                TalkingDataPlugin.TrackEvent("获取验证码");
                StartCoroutine(CountDown());
                break;
            case LoginViewType.GenderPanel:
                genderPanel.ShowPanel(backPanel);
                break;
            case LoginViewType.VisualizePanel:
                visualizePanel.ShowPanel(backPanel);
                break;
            case LoginViewType.InfoPanel:
                infoPanel.ShowPanel(backPanel);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Hides the panels but leaves the root object active.
    /// </summary>
    public void HideView()
    {
        for (int i = 0; i < loginViews.Length; i++)
        {
            loginViews[i].HidePanel();
        }
    }

    /// <summary>
    /// Handles the device back key by checking panels from last step to first; it does nothing
    /// while the common popup is open and nothing on the number panel.
    /// </summary>
    public void ViewBackKey()
    {
        if (MainSceneManager.GetSingleton().commonPop.gameObject.activeSelf)
        {
            return;
        }
        if (infoPanel.panel.activeSelf)
        {
            // An open date picker swallows the back key instead of leaving the info panel.
            if (infoPanel.timeSelect.gameObject.activeSelf)
            {
                return;
            }
            HideView();
            infoPanel.backPanel.ShowPanel();
            return;
        }
        if (visualizePanel.panel.activeSelf)
        {
            HideView();
            if (visualizePanel.backPanel == null)
            {
                visualizePanel.backTwo.ShowPanel();
            }
            else
            {
                visualizePanel.backPanel.ShowPanel();
            }
            return;
        }
        if (genderPanel.panel.activeSelf)
        {
            // Reuses the gender back button's handler, so both paths choose their target the same
            // way.
            genderPanel.btnBack.onClick.Invoke();
            return;
        }
        if (verificationPanel.panel.activeSelf)
        {
            HideView();
            verificationPanel.backPanel.ShowPanel();

            return;
        }
        if (inviteCodePanel.panel.activeSelf)
        {
            HideView();
            inviteCodePanel.backPanel.ShowPanel();
        }
    }

    public class LoginData
    {
        public GameObject panel;
        public LoginData backPanel;
        /// <summary>
        /// Shows the panel and keeps the previous back target when back is null.
        /// </summary>
        public virtual void ShowPanel(LoginData back = null)
        {
            if (back != null)
            {
                backPanel = back;
            }
            panel.SetActive(true);
        }
        public virtual void HidePanel()
        {
            panel.SetActive(false);
        }
    }

    //选号面板
    public class NumberData : LoginData
    {
        public InputField phoneNum;
        public Button btnNext;
        public Button btnPrivacy;
        public Button btnUserAgre;
        public Toggle toggle;
        public GameObject btnClear;
    }

    //邀请码面板
    public class InviteCodeData : LoginData
    {
        public InputField inviteCode;
        public Button btnNext;
        public Button btnBack;
    }

    //验证码面板
    public class VerificationData : LoginData
    {
        public InputField verificationCode;
        public Button btnNext;
        public Button btnBack;
        public Button btnAgain;
        /// <summary>
        /// Every showing requests a new code, so any path back into this panel through ShowPanel
        /// sends another request.
        /// </summary>
        public override void ShowPanel(LoginData back = null)
        {
            base.ShowPanel(back);
            Debug.Log("获取验证码");
            NetMngr.GetSingleton().Send("login/phoneCode", new object[] { StaticData.userPhone, 0 });
            btnAgain.transform.Find("Text").GetComponent<Text>().text = "60s";
        }
    }

    //信息面板
    public class InfoData : LoginData
    {
        public Button btnJoin;
        public Button btnBack;
        public InputField nameInput;
        public Button btnBirthdey;
        public Transform timeSelect;
        public Button btnSaveBirtdey;
        public TimeSelectBox timeBox;
    }

    //性别面板
    public class GenderData : LoginData
    {
        public Button btnSexMale;
        public Button btnSexFemale;
        public Button btnBack;
        public GameObject sexObject;
        public GameObject player;

        /// <summary>
        /// Showing the gender panel shows the gender object and hides the model node; HidePanel
        /// reverses this, so each HideView turns the model node back on.
        /// </summary>
        public override void ShowPanel(LoginData back = null)
        {
            base.ShowPanel(back);
            sexObject.SetActive(true);
            player.SetActive(false);
        }
        public override void HidePanel()
        {
            base.HidePanel();
            sexObject.gameObject.SetActive(false);
            player.SetActive(true);
        }
    }

    //形象面板
    public class VisualizeData : LoginData
    {
        public Button btnBack;
        public Button btnSave;
        public LoginData backTwo;
        public ToggleGroup toggleGroup;
        public Toggle[] toggles;

        public override void ShowPanel(LoginData back = null)
        {
            base.ShowPanel(back);


        }
    }

    /// <summary>
    /// Holds one model entry parsed from the model list reply; all four fields are strings.
    /// </summary>
    private class ModelInfo
    {
        public string key;
        public string id;
        public string icon;
        public string name;
    }

    /// <summary>
    /// Chooses the panel in ShowView; the switch matches by name, so the order of values does not
    /// have to match loginViews.
    /// </summary>
    public enum LoginViewType
    {
        NumberPanel, InviteCodePanel, VerificationPanel, GenderPanel, VisualizePanel, InfoPanel,
    }
}
