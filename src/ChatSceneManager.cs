/*
 * Sets up the chat scene. The first instance becomes the shared singleton. Awake finds each child
 * panel, calls their Init methods and starts downloading the background image from
 * StaticData.sceneImg. Update routes the Escape key to the first active panel in a fixed priority
 * list, unless a reconnect or popup view is showing. LoadModel downloads a model by key, and
 * ShowModel places it under ChatSceneModelNode, with StaticData.showModelKey deciding whether a
 * finished load is still the latest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ChatSceneManager : MonoBehaviour
{
    #region 对外接口
    private static ChatSceneManager single;
    public ChatRoomPanel m_ChatRoomPanel;
    public PlayerUIFollow m_FollowUIPlayer;
    public SelectPlayer m_SelectPlayer;
    public ActionPicker m_ActionPicker;
    public ChatRoomDetailsPanel m_ChatRoomDetailsPanel;
    public CameraShoot m_CameraPanel;
    public PhotoFilter m_PhotoFilter;
    public SharePhotosPanel m_SharePhotosPanel;
    public PopViewCommon commonPopup;
    public PopViewConfirm confirmPopup;
    public ChatUserDisplayView m_UserDisplayView;
    public RawImage bg;
    private GameObject UINetReconnect;

    public static ChatSceneManager GetSingleton() { return single; }
    #endregion

    #region 单例
    /// <summary>
    /// 初始化单例
    /// </summary>
    private void InitSingle()
    {
        // The first instance keeps the slot, and any later one destroys its own GameObject.
        if (single != null)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            single = this;
        }
    }
    #endregion

    private void Awake()
    {

        InitSingle();
        // Clears all cached head images when that loader exists.
        if (GIFHead.LoadTexture.GetSingleton() != null) { GIFHead.LoadTexture.GetSingleton().ClearHeadOfAll(); }

        UINetReconnect = transform.Find("UINetReconnect").gameObject;

        m_UserDisplayView = this.transform.Find("UserDisplayView").GetComponent<ChatUserDisplayView>();
        m_UserDisplayView.Init();
        m_ChatRoomPanel = transform.Find("ChatRoomPanel").GetComponent<ChatRoomPanel>();

        m_FollowUIPlayer = transform.Find("ScnenFollow/PlayerIconFollow").GetComponent<PlayerUIFollow>();
        m_FollowUIPlayer.Init();
        m_SelectPlayer = transform.Find("SelectPlayer").GetComponent<SelectPlayer>();
        m_ActionPicker = transform.Find("ChatRoomPanel/ActionSelect").GetComponent<ActionPicker>();
        m_ChatRoomDetailsPanel = transform.Find("ChatRoomDetailsPanel").GetComponent<ChatRoomDetailsPanel>();
        m_CameraPanel = transform.Find("CameraPanel").GetComponent<CameraShoot>();
        m_PhotoFilter = transform.Find("PhotoFilter").GetComponent<PhotoFilter>();
        m_SharePhotosPanel = transform.Find("SharePhotosPanel").GetComponent<SharePhotosPanel>();
        confirmPopup = transform.Find("PopViewConfirm").GetComponent<PopViewConfirm>();
        confirmPopup.Init();
        m_SharePhotosPanel.Init();
        m_PhotoFilter.Init();
        m_CameraPanel.Init();
        m_ChatRoomDetailsPanel.Init();
        m_ActionPicker.Init();
        m_SelectPlayer.Init();
        // single is already set at this point, so panels can reach this manager through
        // GetSingleton during and after their Init.
        m_ChatRoomPanel.Init();
        commonPopup = transform.Find("PopViewCommon").GetComponent<PopViewCommon>();
        commonPopup.Init();

        bg = transform.Find("BG").GetComponent<RawImage>();
        // The background download runs alongside the rest of the scene setup.
        StartCoroutine(GetImg());
    }

    private IEnumerator GetImg()
    {
        UnityWebRequest request = UnityWebRequest.Get(StaticData.sceneImg);
        
        request.downloadHandler = new DownloadHandlerTexture();
        yield return request.SendWebRequest();
        // A failed request leaves the background as it is.
        if (!request.isNetworkError && !request.isHttpError)
            bg.texture = (request.downloadHandler as DownloadHandlerTexture).texture;
        
        // The request is disposed after success or failure to release it.
        request.Dispose();
    }



    private void Update()
    {
        // Escape is ignored while the reconnect view's first child or either popup is active.
        // Otherwise one panel handles it, checked in this order: user view, room details, player
        // select, share, filter, camera, then the chat room panel, whose handler closes the action
        // picker before leaving the room.
        if(Input.GetKeyDown(KeyCode.Escape) && !UINetReconnect.transform.GetChild(0).gameObject.activeSelf
            && !commonPopup.gameObject.activeSelf && !confirmPopup.gameObject.activeSelf)
        {
            if (m_UserDisplayView.gameObject.activeSelf)
            {
                m_UserDisplayView.ViewBackKey();
                return;
            }

            if (m_ChatRoomDetailsPanel.gameObject.activeSelf)
            {
                m_ChatRoomDetailsPanel.ViewBackKey();
                return;
            }


            if (m_SelectPlayer.gameObject.activeSelf)
            {
                m_SelectPlayer.ViewBackKey();
                return;
            }

            if (m_SharePhotosPanel.gameObject.activeSelf)
            {
                m_SharePhotosPanel.ViewBackKey();
                return;
            }

            if (m_PhotoFilter.gameObject.activeSelf)
            {
                m_PhotoFilter.ViewBackKey();
                return;
            }

            // Closing the camera also sends a tracking event and point.
            if (m_CameraPanel.gameObject.activeSelf)
            {
                #region 关闭虚拟相机
                TalkingDataPlugin.TrackEvent("关闭虚拟相机");
                NetMngr.GetSingleton().Send("other/buriedPoint", new object[] { BuriedPointEnum.room_photo_cancel_button.ToString() });
                #endregion
                m_CameraPanel.ViewBackKey();
                return;
            }

            if (m_ChatRoomPanel.gameObject.activeSelf)
            {
                m_ChatRoomPanel.ViewBackKey();
                return;
            }
        }
    }

    #region 更换模型
    /// <summary>
    /// Stores key as the latest requested model before downloading, so a slower earlier load is
    /// discarded in ShowModel. callback2 receives download progress, and callback runs once the
    /// model is instantiated.
    /// </summary>
    public void LoadModel(string key , System.Action callback = null , System.Action<float> callback2 = null)
    {
        Debug.Log("加载模型 " + key);

        StaticData.showModelKey = key;
        StartCoroutine(GetAssetFromAAS.DownloadObj(key, () => {
            InstantiateModel(key, callback);
        } ,( f ) => {
            Debug.Log("进度"+ f);
            callback2?.Invoke(f);

        }));
    }

    public static void InstantiateModel(string key, System.Action callback)
    {
        Debug.Log("加载模型");
        //不存在时再创建模型
        GetAssetFromAAS.GetInstantiateObj<GameObject>(key, (GameObject modelObject) => {
            ShowModel(modelObject, key, callback);
        });
    }

    /// <summary>
    /// callback runs before the latest-key check, so it fires even when the model is discarded.
    /// When key is still the latest, every existing child of ChatSceneModelNode is destroyed and
    /// the model is placed there at zero position, unit scale and no rotation. For example, with
    /// LoadModel("a") then LoadModel("b"), if a finishes after b was requested, a is destroyed.
    /// </summary>
    public static void  ShowModel(GameObject modelObject, string key, System.Action callback = null)
    {
        if (callback != null)
        {
            callback();
        }

        //是否是最新模型
        if (StaticData.showModelKey == key)
        {
            Transform 人像节点 = GameObject.Find("ChatSceneModelNode").transform;
            // Destroy takes effect at frame end, so childCount stays fixed and the loop reaches
            // every old child.
            for (int i = 0; i < 人像节点.childCount;i++) Destroy(人像节点.GetChild(i).gameObject);
            Transform model = modelObject.transform;
            model.SetParent(人像节点); 
            model.localPosition = Vector3.zero;
            model.localScale = new Vector3(1f, 1f, 1f);
            model.localEulerAngles = new Vector3(0, 0, 0);
            Debug.Log("模型加载完成 " + key);
        }
        else
        {

            Debug.Log("模型过期，删除模型 " + key);

            //过期了
            Destroy(modelObject);
        }
    }

    #endregion

}
