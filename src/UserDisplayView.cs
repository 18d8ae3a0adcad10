/*
 * Shows one user's profile with follow and like buttons, then returns to the panel that opened it.
 * ShowView resets both toggles, logs the opening page, sends "user/userInfo" and stores the user
 * id; OnUserInfoCallback then sets the toggles and loads the user's model. A button click only
 * sends SendFollowUser with a code picked from the current flag. The flags and sprites change only
 * when SendWatch, SendNotWatch, SendLike or SendNotLike is called with a matching targetUserId.
 * HideView reactivates the opening panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UserDisplayView : MonoBehaviour
{
    [SerializeField] private Sprite watchSprite_1;
    [SerializeField] private Sprite watchSprite_2;
    [SerializeField] private Sprite likeSprite_1;
    [SerializeField] private Sprite likeSprite_2;

    Button btnWatch;
    Button btnLike;
    Button btnBack;

    /// <summary>
    /// Current follow and like state; the click handlers read these to pick the request code.
    /// </summary>
    protected bool isWatch;
    protected bool isLike;

    GameObject buttonMask;

    /// <summary>
    /// Id of the user on show; each reply handler ignores replies whose target id differs.
    /// </summary>
    [SerializeField] protected string userId;

    /// <summary>
    /// Panel hidden when this view opened; HideView reactivates it and then clears the field.
    /// </summary>
    GameObject backView;

    public virtual void Init()
    {
        isWatch = false;
        isLike = false;

        btnWatch = transform.Find("RightItem/Attention").GetComponent<Button>();
        btnLike = transform.Find("RightItem/Like").GetComponent<Button>();
        btnBack = transform.Find("BtnBack").GetComponent<Button>();


        btnBack.onClick.AddListener(ViewBackKey);
        btnWatch.onClick.AddListener(OnBtnWatchClick);
        btnLike.onClick.AddListener(OnBtnLikeClick);

        buttonMask = transform.Find("RightItem/Mask").gameObject;

        CloseButtonMask();


        // Starts hidden until ShowView is called.
        gameObject.SetActive(false);
    }


    void OpenButtonMask()
    {
        buttonMask.SetActive(true);
    }

    void CloseButtonMask()
    {
        buttonMask.SetActive(false);
    }

    protected virtual void OnBtnWatchClick()
    {
        // Sends 1 when isWatch is set, else 0; the click does not flip isWatch, which waits for
        // SendWatch or SendNotWatch.
        if (isWatch){
            var event_ = new Dictionary<string,object>();
            event_.Add("类型","取消关注");
            event_.Add("用户Id",StaticData.userId);
            event_.Add("被取消关注用户Id",userId);
            TalkingDataPlugin.TrackEventWithParameters("关注用户", "用户展示页面", event_);

            MainSceneNetManager.GetInstance().SendFollowUser(userId, 1, 0, 0);
        }else{
            var event_ = new Dictionary<string,object>();
            event_.Add("类型","关注");
            event_.Add("用户Id",StaticData.userId);
            event_.Add("被关注用户Id",userId);
            TalkingDataPlugin.TrackEventWithParameters("关注用户", "用户展示页面", event_);

            MainSceneNetManager.GetInstance().SendFollowUser(userId, 0, 0, 0);
        }
    }

    protected virtual void OnBtnLikeClick()
    {
        // Sends 4 when isLike is set, else 3; isLike is left for SendLike or SendNotLike to
        // change.
        if (isLike)
        {
            var event_ = new Dictionary<string, object>();
            event_.Add("类型", "取消点赞");
            event_.Add("用户Id", StaticData.userId);
            event_.Add("被取消点赞用户Id", userId);
            TalkingDataPlugin.TrackEventWithParameters("点赞用户", "用户展示页面", event_);

            MainSceneNetManager.GetInstance().SendFollowUser(userId, 4, 0, 0);
        }else{
            var event_ = new Dictionary<string, object>();
            event_.Add("类型", "点赞");
            event_.Add("用户Id", StaticData.userId);
            event_.Add("被点赞用户Id", userId);
            TalkingDataPlugin.TrackEventWithParameters("点赞用户", "用户展示页面", event_);

            MainSceneNetManager.GetInstance().SendFollowUser(userId, 3, 0, 0);
        }
    }

    public void SendNotWatch(Hashtable hashtable)
    {
        // Replies for another user are ignored, so a late reply cannot change the state of the
        // user now shown.
        if (hashtable["targetUserId"].ToString() != userId)
            return;

        isWatch = false;
        btnWatch.GetComponent<Image>().sprite = watchSprite_1;
    }

    public void SendWatch(Hashtable hashtable)
    {
        if (hashtable["targetUserId"].ToString() != userId)
            return;

        isWatch = true;
        btnWatch.GetComponent<Image>().sprite = watchSprite_2;
    }

    public void SendLike(Hashtable hashtable)
    {
        if (hashtable["targetUserId"].ToString() != userId)
            return;

        isLike = true;
        btnLike.GetComponent<Image>().sprite = likeSprite_2;
    }

    public void SendNotLike(Hashtable hashtable)
    {
        if (hashtable["targetUserId"].ToString() != userId)
            return;

        isLike = false;
        btnLike.GetComponent<Image>().sprite = likeSprite_1;
    }

    public virtual void ShowView(GameObject panel, string userId, int from)
    {
        // The previous model is cleared and both toggles are reset before the new info arrives, so
        // the previous user's state is not shown while waiting.
        MainSceneManager.ClearModel();

        InitLikeAndWatch(false, false);

        backView = panel;

        gameObject.SetActive(true);

        var event_ = new Dictionary<string,object>();
        event_.Add("展示的用户Id",userId);
        // from picks the page named in the event; values outside 0 to 4 log nothing but are still
        // sent with the request.
        switch(from)
        {
            case 0:
                TalkingDataPlugin.TrackEventWithParameters("打开用户展示页面","房间页面",event_);
                break;
            case 1:
                TalkingDataPlugin.TrackEventWithParameters("打开用户展示页面","粉丝列表页面",event_);
                break;
            case 2:
                TalkingDataPlugin.TrackEventWithParameters("打开用户展示页面","关注列表页面",event_);
                break;
            case 3:
                TalkingDataPlugin.TrackEventWithParameters("打开用户展示页面","房间介绍页",event_);
                break;
            case 4:
                TalkingDataPlugin.TrackEventWithParameters("打开用户展示页面","个人信息页面",event_);
                break;
        }

        NetMngr.GetSingleton().Send("user/userInfo", new object[] { userId, from }, null);

        // Stored after the request; replies are matched against this field, while the event above
        // uses the parameter.
        this.userId = userId;

    }

    /// <summary>
    /// 初始化点赞和关注
    /// </summary>
    public void InitLikeAndWatch(bool isLike, bool isWatch)
    {
        this.isLike = isLike;
        this.isWatch = isWatch;

        // Sprite 2 marks the set state and sprite 1 the unset one, the same pairing the reply
        // handlers use.
        if (isLike)
        {
            btnLike.GetComponent<Image>().sprite = likeSprite_2;
        }else
        {
            btnLike.GetComponent<Image>().sprite = likeSprite_1;
        }

        if (isWatch)
        {
            btnWatch.GetComponent<Image>().sprite = watchSprite_2;
        }
        else
        {
            btnWatch.GetComponent<Image>().sprite = watchSprite_1;
        }
    }

    public virtual void OnUserInfoCallback(Hashtable hashtable)
    {

        if (hashtable["targerUserId"].ToString() != userId)
            return;
        Hashtable result = hashtable["userInfo"] as Hashtable;

        // Only the string "1" counts as set; any other value clears the flag.
        InitLikeAndWatch(result["isGood"].ToString() == "1", result["isFollow"].ToString() == "1");
        
        // The loading view sits under LoadPanel and is destroyed when the model load callback
        // runs; the null check covers it being gone already.
        GameObject loadObj = MainSceneManager.ShowLoadView(transform.Find("LoadPanel").GetComponent<RectTransform>());

        MainSceneManager.GetSingleton().LoadModel(result["modelKey"].ToString(), "UserDisplayView", (GameObject modelObject) =>
        {
            if (loadObj != null)
                Destroy(loadObj);
        }, null);
    }


    void SetShowModel(GameObject modelObject)
    {
        // Destroy takes effect at the end of the frame, so removing children while looping over
        // childCount still visits each one.
        Transform modelNode = GameObject.Find("ChatSceneModelNode").transform;
        for (int i = 0; i < modelNode.childCount; i++)
        {
            Destroy(modelNode.GetChild(i).gameObject);
        }

        Transform modelTransform = modelObject.transform;
        modelTransform.SetParent(modelNode);

        // An identity local transform places the model exactly on the node.
        modelTransform.localPosition = Vector3.zero;
        modelTransform.localScale = new Vector3(1f, 1f, 1f);
        modelTransform.localEulerAngles = new Vector3(0f, 0f, 0f);
    }

    public virtual void HideView()
    {
        if (backView != null)
            backView.SetActive(true);

        gameObject.SetActive(false);

        // Cleared so a second HideView does not reactivate the panel again.
        backView = null;

    }

    public void ViewBackKey()
    {
        HideView();
    }

}
