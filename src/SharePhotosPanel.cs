/*
 * Shows the filtered photo with buttons to save it to device storage or share it to WeChat, WeChat
 * Moments or QQ, plus a background tap that returns to the filter panel. Opening plays a two-step
 * slide-in of the bottom bar and its icon row, and background taps stay disabled until the second
 * tween ends. Sharing encodes the photo sprite's texture to one reused JPG file and passes its
 * path to the share library. Saving writes a PNG, passes its path to the Android activity, and
 * closes the whole camera view after two popups. Start must have run before any share button
 * works, since it sets up the share instance and its result handler.
 */
using cn.sharesdk.unity3d;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 照片拍摄分享页面
/// </summary>
public class SharePhotosPanel : MonoBehaviour
{
    Transform sharePhotosPanel;
    Transform bottomDetails;
    Transform fourGameObject;
    Button btnBack;
    Button btnSave;
    Button btnWeChat;
    Button btnCircleOfFriends;
    Button btnQQ;
    Button btnImage;
    Image photoImg;
    ShareSDK shareSDK;

    public void Init()
    {
        sharePhotosPanel = transform;

        photoImg = sharePhotosPanel.Find("PhotoImg").GetComponent<Image>();

        bottomDetails = sharePhotosPanel.Find("BottomDetails");
        fourGameObject = sharePhotosPanel.Find("BottomDetails/FourGameObject");
        btnBack = sharePhotosPanel.Find("TopDetails/BtnBack").GetComponent<Button>();
        btnBack.onClick.AddListener(HidePanel);

        btnSave = sharePhotosPanel.Find("BottomDetails/FourGameObject/ImgSaveTheLocal").GetComponent<Button>();
        btnSave.onClick.AddListener(OnClickBtnSave);
        btnWeChat = sharePhotosPanel.Find("BottomDetails/FourGameObject/ImgWeChat").GetComponent<Button>();
        btnWeChat.onClick.AddListener(OnClickBtnWeChat);
        btnCircleOfFriends = sharePhotosPanel.Find("BottomDetails/FourGameObject/ImgCircleOfFriends ").GetComponent<Button>();
        btnCircleOfFriends.onClick.AddListener(OnClickBtnCircleOfFriends);
        btnQQ = sharePhotosPanel.Find("BottomDetails/FourGameObject/ImgQQ").GetComponent<Button>();
        btnQQ.onClick.AddListener(OnClickBtnQQ);
        btnImage = sharePhotosPanel.Find("Bg").GetComponent<Button>();
        btnImage.onClick.AddListener(OnClickImage);
        gameObject.SetActive(false);
    }
    private void Start()
    {
        // The policy grant result is submitted before any sharing, and the result of every share
        // comes back through ShareResultHandler.
        shareSDK = ShareSDK.GetInstance();
        shareSDK.GetComponent<MobSDK>().submitPolicyGrantResult(true);
        shareSDK.shareHandler = this.ShareResultHandler;//分享回调
    }
    void ShareResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)//分享回调方法
    {
        // Only success, failure and cancel are logged; other states are ignored. On failure, the
        // error stack and message are read from the result table.
        if (state == ResponseState.Success)
        {
            print("share result :");
            print(MiniJSON.jsonEncode(result));
        }
        else if (state == ResponseState.Fail)
        {
            print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
        }
        else if (state == ResponseState.Cancel)
        {
            print("cancel !");
        }
    }
    ///<summary>
    ///获取图片
    /// </summary>
    public Image GetPhotoImg()
    {
        // PhotoFilter sets this image's sprite after rendering a save, and every share and save
        // reads its texture from here.
        return photoImg;
    }

    //显示面板
    public void ShowPanel()
    {
        gameObject.SetActive(true);
        ShowAnimation();
    }

    //布局面板显示动画
    void ShowAnimation()
    {
        // Both bars are reset to their off-screen positions first, so every opening starts from
        // the same place. The background button stays disabled until the icon row finishes
        // bouncing, so hiding cannot begin mid-animation.
        btnImage.interactable = false;
        ((RectTransform)bottomDetails).anchoredPosition = new Vector2(0, -320);
        ((RectTransform)fourGameObject).anchoredPosition = new Vector2(0, -77);
        ((RectTransform)bottomDetails).DOAnchorPos(new Vector2(0, 0), 0.5f);
        // The icon row waits the same 0.5 s that the bottom bar takes, so it rises from -77 to 160
        // only after the bar is in place.
        StartCoroutine(moveFourGameObject(0.5f));
    }
    IEnumerator moveFourGameObject(float t)
    {
        yield return new WaitForSeconds(t);
        ((RectTransform)fourGameObject).DOAnchorPos(new Vector2(0, 160), 0.5f).SetEase(Ease.OutBounce).OnComplete(
       () =>
       {
           btnImage.interactable = true;
       });
    }
    //布局面板隐藏动画
    void HideAnimation()
    {
        ((RectTransform)bottomDetails).DOAnchorPos(new Vector2(0, -317), 0.7f);
        // The wait matches the 0.7 s slide-down; only then is the icon row reset to -77 and the
        // panels switched, so the filter panel appears after the bar has left.
        StartCoroutine(HideTPanelAndShowPanel(0.7f));
    }
    //隐藏四个按钮
    IEnumerator HideTPanelAndShowPanel(float t)
    {
        yield return new WaitForSeconds(t);
        ((RectTransform)fourGameObject).DOAnchorPos(new Vector2(0, -77), 0.1f);
        ChatSceneManager.GetSingleton().m_SharePhotosPanel.HidePanel();
        // The filter panel's ShowPanel turns the no-filter toggle back on, so the photo comes back
        // without a filter.
        ChatSceneManager.GetSingleton().m_PhotoFilter.ShowPanel();
    }

    //隐藏panel
    void HidePanel()
    {
        gameObject.SetActive(false);
    }

    //保存到本地
    void OnClickBtnSave()
    {
        Debug.Log("点击了本地保存");
        // Saving happens only on confirm. The camera view is closed only when the follow-up popup
        // is dismissed, inside its hide callback.
        ChatSceneManager.GetSingleton().confirmPopup.ShowPopup("是否保存照片?", () =>
        {
            SavePhotoImage();
            ChatSceneManager.GetSingleton().commonPopup.ShowPanel("已保存到/DCIM/Galsatec/", () =>
            {
                //然后退出截图页面
                HidePanel();
                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic.Add("渠道", "保存本地");
                TalkingDataPlugin.TrackEventWithParameters("分享照片", "分享页面", dic);
                NetMngr.GetSingleton().Send("other/buriedPoint", new object[] { BuriedPointEnum.room_photo_save_local_button.ToString() }, null);
                //关闭截图
                ChatSceneManager.GetSingleton().m_CameraPanel.ViewBackKey();
            });
        });

    }

    //分享到微信
    void OnClickBtnWeChat()
    {
        Debug.Log("点击了微信");
        // The three share handlers differ only in tracking label and target platform.
        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Add("渠道", "微信");
        TalkingDataPlugin.TrackEventWithParameters("分享照片", "分享页面", dic);
        NetMngr.GetSingleton().Send("other/buriedPoint", new object[] { BuriedPointEnum.room_photo_save_wechat_button.ToString() }, null);
        string path = WriteShareImg();
        ShareContent content = new ShareContent();
        content.SetImagePath(path);
        content.SetShareType((int)ContentType.Image);
        shareSDK.ShareContent(PlatformType.WeChat, content);
    }

    //分享到朋友圈
    void OnClickBtnCircleOfFriends()
    {
        Debug.Log("点击了朋友圈");
        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Add("渠道", "朋友圈");
        TalkingDataPlugin.TrackEventWithParameters("分享照片", "分享页面", dic);
        NetMngr.GetSingleton().Send("other/buriedPoint", new object[] { BuriedPointEnum.room_photo_save_wechat_moments_button.ToString() }, null);
        string path = WriteShareImg();
        ShareContent content = new ShareContent();
        content.SetImagePath(path);
        content.SetShareType((int)ContentType.Image);
        shareSDK.ShareContent(PlatformType.WeChatMoments, content);
    }

    //分享到qq
    void OnClickBtnQQ()
    {
        Debug.Log("点击了QQ");
        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Add("渠道", "QQ");
        TalkingDataPlugin.TrackEventWithParameters("分享照片", "分享页面", dic);
        NetMngr.GetSingleton().Send("other/buriedPoint", new object[] { BuriedPointEnum.room_photo_save_qq_button.ToString() }, null);
        string path = WriteShareImg();
        ShareContent content = new ShareContent();
        content.SetImagePath(path);
        content.SetShareType((int)ContentType.Image);
        shareSDK.ShareContent(PlatformType.QQ, content);
    }

    #region 写入图片并保存
    string WriteShareImg(string imgPath = "")
    {
        // One fixed file under the persistent data path is reused for every share, and any
        // existing file is deleted before the new bytes are written.
        var filePath = Application.persistentDataPath + "/screenshot.jpg";
        //如果存档下有这个文件 删除
        if (System.IO.File.Exists(filePath))
        {
            System.IO.File.Delete(filePath);
        }
        // JPG carries no alpha, which fits the RGB24 texture the filter panel produces.
        byte[] bytes = photoImg.sprite.texture.EncodeToJPG();
        System.IO.File.WriteAllBytes(filePath, bytes);
        Debug.Log(filePath);
        return filePath;
    }

    /// <summary>
    /// 保存图片
    /// </summary>
    string SavePhotoImage()
    {
        Debug.Log("保存本地");

        string filePath = "/storage/emulated/0/DCIM/Galsatec/";
        // Each save is named after the current tick count, so saves made at different moments get
        // different names.
        string fileName = filePath + System.DateTime.Now.Ticks + ".png";

        if (!System.IO.Directory.Exists(filePath))
        {
            System.IO.Directory.CreateDirectory(filePath);
        }

        //写入
        System.IO.File.WriteAllBytes(fileName, photoImg.sprite.texture.EncodeToPNG());
        var jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        // The PNG is fully written before this call, so ScanImg receives the path of a complete
        // file.
        jo.Call("ScanImg", fileName);
        return fileName;
    }


    #endregion

    //退出
    void OnClickImage()
    {
        Debug.Log("点击照片");
        // A background tap is the way back to the filter panel, and it is blocked while the
        // opening animation runs.
        HideAnimation();
    }

    //引导关闭后调用
    public void ViewBackKey()
    {
        // The back key hides the panel at once, without the slide-down or the switch back to the
        // filter panel.
        this.HidePanel();
    }
}
