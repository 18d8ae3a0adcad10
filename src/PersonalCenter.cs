/*
 * Runs the personal profile screen: user details, the 3D model preview, head picture changes and
 * account actions. Init looks up each child control by hierarchy path, plus the sibling
 * SelectPanel and CameraPanel, and wires their clicks, so it must run before anything else.
 * ShowPanel requests user info, and OnUserInfoCallback later fills the labels, loads the head
 * picture and loads the model behind a loading overlay. A gallery head change checks the
 * extension, downscales, re-encodes as JPG and uploads; SetImageHead shows the local copy kept in
 * head before loading the server URL. Quit clears saved login state.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Text;
using System;
using System.IO;
using System.Collections.Generic;


public class PersonalCenter : MonoBehaviour
{
    /// <summary>
    /// Chosen in OnUserInfoCallback: a sex of "0" shows spriteWuman, any other value spriteMan.
    /// </summary>
    [SerializeField] Sprite spriteMan;
    [SerializeField] Sprite spriteWuman;

    /// <summary>
    /// Applied to the loaded model's local transform in SetShowModel, after the drag handler has
    /// been given the model.
    /// </summary>
    [SerializeField] Vector3 modelPos = new Vector3(0, 0.7f, 0);
    [SerializeField] Vector3 modelScale = new Vector3(0.8f, 0.8f, 0.8f);

    Transform personalCenter;
    Button btnBack;     // 返回
    Button btnHead;     // 头像
    Button btnCamera;   // 照相机
    Button btnAttention;//关注
    Button btnFans;     // 粉丝
    Button btnPraise;   // 点赞

    Button btnUserAgreement;
    Button btnPrivacyPolicy;
    Button btnQQFeedback;
    Button btnVersionInformation;
    Button btnQuit;

    Text txtName;       // 名字
    Text txtAttention;  // 关注数
    Text txtFans;       // 粉丝数
    Text txtPraise;     // 点赞数
    Image imgSex;       // 性别
    RawImage imgHead;   // 头像
    Animation topRotation;   // 头顶旋转
    string iconPath = null;
    /// <summary>
    /// Passed to the home view when the back button is pressed, so the screen returns to whichever
    /// view this field names.
    /// </summary>
    public HomeView.HomeViewType backView;
    /// <summary>
    /// A limit on pixel count, not on bytes: SizeComperssion compares it with width times height,
    /// so 250000 allows roughly a 500 by 500 picture.
    /// </summary>
    int headMaxSize = 250000;
    /// <summary>
    /// Shown while the displayed head picture is the audit icon or a fresh upload; HeadImagePass
    /// and HeadImageFailed hide it again.
    /// </summary>
    GameObject headMask;//头像审核遮罩
    GameObject selectPanel;
    RectTransform selectBG;
    Button selectGalleryBtn;
    Button selectCancelBtn;
    Button selectCamBtn;

    HeadCamPanel cameraPanel;

    HomeModelDrag modelDrag;

    /// <summary>
    /// Holds the texture made by a downscale so SetImageHead can show it at once; it stays null
    /// when the picture needed no scaling.
    /// </summary>
    public Texture2D head = null;

    public void ClearData()
    {
    }
    // 初始化
    public void Init()
    {
        personalCenter = transform;
        // Every field below is assigned only here; calling ShowPanel or any callback before Init
        // throws on the null references.
        modelDrag = personalCenter.Find("DragPanel").GetComponent<HomeModelDrag>();
        // 返回
        btnBack = personalCenter.Find("TopDetails/BtnBack").GetComponent<Button>();
        btnBack.onClick.AddListener(() =>
        {
            MainSceneManager.GetSingleton().homeView.ShowView(backView, true);
        });

        // 头像
        btnHead = personalCenter.Find("BottomDetails/ImgTop/GameObjectHead").GetComponent<Button>();
        btnHead.onClick.AddListener(() =>
        {
            selectPanel.SetActive(true);
            // The selection sheet starts 306 units below its rest position and slides up over half
            // a second; cancel runs the reverse slide and deactivates the panel when it ends.
            selectBG.anchoredPosition = new Vector2(0, -306);
            selectBG.DOAnchorPos(Vector2.zero, 0.5f);
            
            TalkingDataPlugin.TrackEvent("点击了更换头像");
            NetMngr.GetSingleton().Send("other/buriedPoint", new object[] { BuriedPointEnum.login_user_basic_info.ToString() }, null);
        });

        // 照相机
        btnCamera = personalCenter.Find("BottomDetails/ImgTop/GameObjectHead/BtnChangeHead").GetComponent<Button>();
        // The camera badge on the head picture opens the same selection sheet as the head button
        // itself.
        btnCamera.onClick.AddListener(() =>
        {
            selectPanel.SetActive(true);
            selectBG.anchoredPosition = new Vector2(0, -306);
            selectBG.DOAnchorPos(Vector2.zero, 0.5f);
            TalkingDataPlugin.TrackEvent("点击了更换头像");
            NetMngr.GetSingleton().Send("other/buriedPoint", new object[] { BuriedPointEnum.login_user_basic_info.ToString() }, null);
        });

        // 关注
        btnAttention = personalCenter.Find("BottomDetails/ImgTop/TxtAttention").GetComponent<Button>();
        btnAttention.onClick.AddListener(OnClickBtnAttention);
        // 粉丝
        btnFans = personalCenter.Find("BottomDetails/ImgTop/TxtFans").GetComponent<Button>();
        btnFans.onClick.AddListener(OnClickBtnFans);

        btnUserAgreement = personalCenter.Find("BottomDetails/ImgBottom/UserAgreement ").GetComponent<Button>();
        btnUserAgreement.onClick.AddListener(OnClickBtnUserAgreement);

        btnPrivacyPolicy = personalCenter.Find("BottomDetails/ImgBottom/PrivacyPolicy").GetComponent<Button>();
        btnPrivacyPolicy.onClick.AddListener(OnClickBtnPrivacyPolicy);

        btnQQFeedback = personalCenter.Find("BottomDetails/ImgBottom/QQFeedback").GetComponent<Button>();
        btnQQFeedback.onClick.AddListener(OnClickBtnQQFeedback);

        btnVersionInformation = personalCenter.Find("BottomDetails/ImgBottom/VersionInformation").GetComponent<Button>();
        btnVersionInformation.onClick.AddListener(OnClickBtnVersionInformation);

        btnQuit = personalCenter.Find("BottomDetails/ImgBottom/Quit").GetComponent<Button>();
        btnQuit.onClick.AddListener(OnClickBtnQuit);



        // 名字
        txtName = personalCenter.Find("BottomDetails/ImgTop/NameBox/Mask/TxtName").GetComponent<Text>();
        // 关注数
        txtAttention = personalCenter.Find("BottomDetails/ImgTop/TxtAttention").GetComponent<Text>();
        // 粉丝数
        txtFans = personalCenter.Find("BottomDetails/ImgTop/TxtFans").GetComponent<Text>();
        // 点赞数
        txtPraise = personalCenter.Find("BottomDetails/ImgTop/TxtPraise").GetComponent<Text>();
        // 性别
        imgSex = personalCenter.Find("BottomDetails/ImgTop/NameBox/ImgSex").GetComponent<Image>();
        // 头像
        imgHead = personalCenter.Find("BottomDetails/ImgTop/GameObjectHead/ImgHead").GetComponent<RawImage>();

        headMask = personalCenter.Find("BottomDetails/ImgTop/GameObjectHead/ImgHead/Mask").gameObject;
        //头顶动画旋转
        topRotation = transform.Find("BottomDetails/ImgTop").GetComponent<Animation>();

        //选择图片panel
        selectPanel = transform.parent.Find("SelectPanel").gameObject;
        selectBG = selectPanel.transform.Find("BG") as RectTransform;
        selectGalleryBtn = selectBG.transform.Find("GalleryBtn").GetComponent<Button>();
        selectCancelBtn = selectBG.transform.Find("CancelBtn").GetComponent<Button>();
        selectCamBtn = selectBG.transform.Find("CamBtn").GetComponent<Button>();

        // SelectPanel and CameraPanel are siblings of this panel, found through the parent, so
        // they stay outside this object's active state.
        cameraPanel = transform.parent.Find("CameraPanel").GetComponent<HeadCamPanel>();
        // The camera panel is handed this instance as its context.
        cameraPanel.SetContext(this);
        selectGalleryBtn.onClick.AddListener(() => { StartCoroutine(ShowGallery()); });
        selectCancelBtn.onClick.AddListener(() =>
        {
            selectBG.DOAnchorPos(new Vector2(0, -306), 0.5f).OnComplete(() =>
            {
                selectPanel.SetActive(false);
            });
        });

        selectCamBtn.onClick.AddListener(() =>
        {
            // Unlike cancel, choosing the camera hides the sheet at once, with no slide, before
            // showing the camera panel.
            selectPanel.SetActive(false);
            cameraPanel.gameObject.SetActive(true);
        });
    }

    IEnumerator ShowGallery()
    {
        // Waits one frame, so the sheet is hidden and the gallery opened on the frame after the
        // click.
        yield return 0;
        selectPanel.SetActive(false);
        OnClickBtnChangeHead();
    }
    //开启界面
    public void ShowPanel()
    {
        // The labels, head picture and model are not filled here; they arrive later through
        // OnUserInfoCallback.
        NetMngr.GetSingleton().Send("other/qqGroup", new object[0], null);
        MainSceneManager.ClearModel();
        gameObject.SetActive(true);
        ShowAnimation();
        Debug.Log("NetMngr.GetSingleton().Send");
        MainSceneNetManager.GetInstance().SendUserInfo(StaticData.userId, 4, 0);
    }
    public void OnUserInfoCallback(Hashtable hashtable)
    {
        Debug.Log("OnUserInfoCallback");
        // Replies about any other user are ignored, so this screen only ever shows the signed-in
        // user's data.
        if(hashtable["targerUserId"].ToString() != StaticData.userId)
        {
            return;
        }
        Hashtable userInfo = hashtable["userInfo"] as Hashtable;
        txtName.text = userInfo["name"].ToString();
        txtAttention.text = userInfo["followNumber"].ToString();
        txtFans.text = userInfo["fanNumber"].ToString();
        txtPraise.text = userInfo["goodNumber"].ToString();
        imgSex.sprite = userInfo["sex"].ToString() == "0" ? spriteWuman : spriteMan;
        // The key is stored globally first and then used below to load the matching model.
        StaticData.modelKey = userInfo["modelKey"].ToString();



        string headUrl;
        // An iconState of "1" shows the audit icon under the mask; a missing or different state
        // shows the normal icon with no mask.
        if (userInfo["iconState"] != null && userInfo["iconState"].ToString() == "1")
        {
            headMask.SetActive(true);
            headUrl = userInfo["auditIcon"].ToString();
        }
        else
        {
            headMask.SetActive(false);
            headUrl = userInfo["icon"].ToString();
        }

        MainSceneManager.GetSingleton().LoadTextureToUrl(headUrl, SetImgHead);

        // The overlay is destroyed in the model callback even when the model is null, because
        // SetShowModel simply returns in that case.
        GameObject loadObj = MainSceneManager.ShowLoadView(transform.Find("LoadPanel").GetComponent<RectTransform>());
        MainSceneManager.GetSingleton().LoadModel(StaticData.modelKey, "PersonalCenter", (modelObjcet) =>
        {
            SetShowModel(modelObjcet);
            if (loadObj != null)
            {
                Destroy(loadObj);
            }
        });
    }
    /// <summary>
    /// Registers the model with the drag handler, then resets its local position, scale and
    /// rotation so each load starts from the same pose.
    /// </summary>
    void SetShowModel(GameObject modelObject)
    {
        if (modelObject == null)
        {
            return;
        }
        Transform t = modelObject.transform;
        modelDrag.SetModel(t);
        t.localPosition = modelPos;
        t.localScale = modelScale;
        t.localEulerAngles = new Vector3(0, 0, 0);
        Debug.Log(modelObject.transform.parent.name);
    }
  
    void SetImgHead(Texture2D t2D)
    {
        imgHead.texture = t2D;
    }
    // 播放动画
    void ShowAnimation()
    {
        topRotation.Play();
    }
    // 关闭界面
    public void HidePanel()
    {
        gameObject.SetActive(false);
    }
    
    // 点击更换头像按钮
    void OnClickBtnChangeHead()
    {
        Debug.Log("点击了头像");
        // The picker offers every image type; the extension check below accepts png, jpg and jpeg.
        NativeGallery.GetImageFromGallery(SendImageHead, "选择照片", "image/*");
    }

    void SendImageHead(string path)
    {
        StartCoroutine(ImageComperssion(path));
    }
    IEnumerator ImageComperssion(string path)
    {
        yield return new WaitForSeconds(0.1f);
        Debug.Log(path);
        // A null or empty path, as when the picker returns nothing, ends the coroutine without
        // reading a file.
        if (path == null || path == "")
        {
            yield break;
        }
        byte[] textureBytes = File.ReadAllBytes(path);
        // The extension is whatever follows the last dot of the last path segment:
        // "/DCIM/a.photo.JPG" gives "JPG", which the case-insensitive check below accepts.
        string[] names = path.Split('/');
        string fileName = names[names.Length - 1];
        string[] hou = fileName.Split('.');
        string backgroundType = hou[hou.Length - 1];
        if (backgroundType.IndexOf("png", StringComparison.CurrentCultureIgnoreCase) < 0 && backgroundType.IndexOf("jpg", StringComparison.CurrentCultureIgnoreCase) < 0
            && backgroundType.IndexOf("jpeg", StringComparison.CurrentCultureIgnoreCase) < 0)
        {
            MainSceneManager.GetSingleton().commonPop.ShowPanel("不支持" + backgroundType + "图片", null);
            yield break;
        }
        // After this step the bytes are JPG-encoded whatever the source format, and their size is
        // capped by pixel count rather than by bytes.
        textureBytes = SizeComperssion(textureBytes, headMaxSize);
        Debug.Log(fileName + " " + backgroundType + " " + textureBytes.Length);
        // The upload reply is handed to SetImageHead.
        MainSceneManager.GetSingleton().WWWPostFileToServer(textureBytes, NetMngr.GetSingleton().http + "/kl/app/upload", "file", fileName, "image/" + backgroundType, SetImageHead);
    }
    private byte[] SizeComperssion(byte[] textureBytes, int size)
    {
        // The 100 by 100 size is only a placeholder; LoadImage resizes the texture to the decoded
        // image. Encoding happens before Destroy, which matters when no scaling was needed and the
        // same texture comes back.
        Texture2D texture = new Texture2D(100, 100);
        texture.LoadImage(textureBytes);
        byte[] jpg = SizeComperssion(texture, size).EncodeToJPG();
        Destroy(texture);
        return jpg;
    }
    /// <summary>
    /// 压缩图片
    /// </summary>
    /// <param name="texture"></param>
    /// <param name="size">压缩后的大小</param>
    /// <returns></returns>
    public Texture2D SizeComperssion(Texture2D texture, int size)
    {
        //等比例压缩
        float scale = 1;
        // The scale is the square root of the pixel ratio, so both sides shrink equally: 1000 by
        // 1000 is 1000000 pixels, above 250000, giving sqrt(0.25) = 0.5 and a 500 by 500 result.
        int inputSize = texture.width * texture.height;
        Debug.Log(inputSize);
        if (size < inputSize)
        {
            scale = Mathf.Sqrt(size / (float)inputSize);
        }
        // Images at or under the limit are returned unchanged, with head left untouched.
        if (scale == 1)
        {
            return texture;
        }
        //获取尺寸
        Debug.Log(scale);
        Texture2D target = new Texture2D(Mathf.RoundToInt(texture.width * scale), Mathf.RoundToInt(texture.height * scale));
        Debug.Log(target.width + " " + target.height);
        // Nearest-neighbour sampling: each target pixel copies the source pixel at its index
        // divided by scale, so at a scale of 0.5 target column 3 reads source column 6.
        for (int wY = 0; wY < target.width; wY++)
        {
            for (int hY = 0; hY < target.height; hY++)
            {
                int wX = Mathf.RoundToInt(wY / scale);
                int hX = Mathf.RoundToInt(hY / scale);
                // Rounding can land one past the last source row or column, so indices are clamped
                // to the edge.
                wX = wX >= texture.width ? texture.width - 1 : wX;
                hX = hX >= texture.height ? texture.height - 1 : hX;
                UnityEngine.Color color = texture.GetPixel(wX, hX);
                target.SetPixel(wY, hY, color);
            }
        }
        target.Apply();
        // Kept for SetImageHead, which shows it as a preview before the server copy arrives.
        head = target;
        return target;
    }

    public void SetImageHead(object obj)
    {
        // The preview is shown once and cleared, so a later upload without downscaling does not
        // reuse an old picture.
        if (head != null)
        {
            LoadHeadImage(head);
            head = null;
        }
        // The reply is parsed as JSON; on success the returned URL replaces the preview and raises
        // the mask, and on failure a non-empty message is shown.
        Hashtable result = MiniJSON.jsonDecode(obj.ToString()) as Hashtable;
        Debug.Log(result.ToString());
        if ((bool)result["success"])
        {
            Hashtable resultObj = (Hashtable)result["result"];
            iconPath = resultObj["url"].ToString();
            Debug.Log("头像地址:" + iconPath);
            SetImageHeadCallback();
        }
        else
        {
            if (result["message"] != null && result["message"].ToString() != "")
            {
                MainSceneManager.GetSingleton().commonPop.ShowPanel(result["message"].ToString(), null);
            }
        }
    }
    public void SetImageHeadCallback()
    {
        headMask.SetActive(true);
        MainSceneManager.GetSingleton().LoadTextureToUrl(iconPath, LoadHeadImage);
    }
    public void HeadImagePass()
    {
        headMask.SetActive(false);
    }
    /// <summary>
    /// Clears the current picture before loading the given URL, so nothing stale shows while it
    /// downloads, and keeps the URL in the field.
    /// </summary>
    public void HeadImageFailed(string iconPath)
    {
        headMask.SetActive(false);
        imgHead.texture = null;
        this.iconPath = iconPath;
        MainSceneManager.GetSingleton().LoadTextureToUrl(iconPath, LoadHeadImage);
    }
    // 加载头像图片
    void LoadHeadImage(Texture texture)
    {
        imgHead.texture = texture;
    }
    // 点击关注
    void OnClickBtnAttention()
    {
        Debug.Log("点击了关注");
        TalkingDataPlugin.TrackEvent("打开关注列表");
        // The home view is hidden before the list opens, so only one of them is visible.
        MainSceneManager.GetSingleton().homeView.HideView();
        MainSceneManager.GetSingleton().watchListView.ShowView();
    }
    // 点击粉丝
    void OnClickBtnFans()
    {
        Debug.Log("点击了粉丝");
        TalkingDataPlugin.TrackEvent("打开粉丝列表");
        MainSceneManager.GetSingleton().homeView.HideView();
        MainSceneManager.GetSingleton().fanListView.ShowView();
    }
    // 点击用户协议
    void OnClickBtnUserAgreement()
    {
        Debug.Log("点击用户协议");
        TalkingDataPlugin.TrackEvent("打开用户协议");
        NetMngr.GetSingleton().Send("other/buriedPoint", new object[] { BuriedPointEnum.user_info_agreement.ToString() }, null);
        MainSceneManager.GetSingleton().popViewUserAgreement.ShowPanel();
    }

    // 点击隐私政策
    void OnClickBtnPrivacyPolicy()
    {
        Debug.Log("点击隐私政策");
        TalkingDataPlugin.TrackEvent("打开隐私政策");
        NetMngr.GetSingleton().Send("other/buriedPoint", new object[] { BuriedPointEnum.user_privacy.ToString() }, null);
        MainSceneManager.GetSingleton().popViewPrivacyPolicy.ShowPanel();
    }

    // 点击QQ反馈群
    void OnClickBtnQQFeedback()
    {
        Debug.Log("点击QQ反馈群");
        TalkingDataPlugin.TrackEvent("打开QQ粉丝群");
        MainSceneManager.GetSingleton().popViewQQFeedback.ShowPanel();
    }

    // 点击版本信息
    void OnClickBtnVersionInformation()
    {
        Debug.Log("点击版本信息");
        TalkingDataPlugin.TrackEvent("打开版本信息");
        NetMngr.GetSingleton().Send("other/buriedPoint", new object[] { BuriedPointEnum.user_app_version.ToString() }, null);
        MainSceneManager.GetSingleton().popViewVersionInformation.ShowPanel();
    }
    /// <summary>
    /// Hides every view this screen can open, then removes login state before telling the server
    /// and showing the login view.
    /// </summary>
    public void Quit()
    {
        TalkingDataPlugin.TrackEvent("退出账号");
        MainSceneManager.GetSingleton().homeView.HideView();
        MainSceneManager.GetSingleton().fanListView.HideView();
        MainSceneManager.GetSingleton().watchListView.HideView();
        MainSceneManager.GetSingleton().userDisplayView.HideView();
        MainSceneManager.GetSingleton().popViewQQFeedback.HidePanel();
        MainSceneManager.GetSingleton().popViewUserAgreement.HidePanel();
        MainSceneManager.GetSingleton().popViewVersionInformation.HidePanel();
        // With these keys gone, the guide panel's join button goes to the login view instead of a
        // token login.
        PlayerPrefs.DeleteKey("userPhone");
        PlayerPrefs.DeleteKey("token");
        Debug.Log(PlayerPrefs.GetString("token"));
        StaticData.modelId = "";
        StaticData.modelKey = "";
        StaticData.userId = "";
        MainSceneManager.GetSingleton().ClearData();
        MainSceneNetManager.GetInstance().SendLogout();
        MainSceneManager.GetSingleton().loginView.ShowView(LoginView.LoginViewType.NumberPanel);
    }

    // 退出账号
    void OnClickBtnQuit()
    {
        Debug.Log("退出账号");
        // The reconnect flag is cleared before Quit runs, and only when the user confirms.
        MainSceneManager.GetSingleton().popViewConfirm.ShowPopup("是否退出账号?", () =>
        {
            NetReconnect.IsLogin = false;
            Quit();
        });
    }
}
