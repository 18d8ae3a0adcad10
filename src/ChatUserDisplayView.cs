/*
 * Shows another user's profile in the chat scene. Init finds the secondary camera, canvas and
 * model, then switches them off. ShowView hides the caller's panels, turns the model view on and
 * sets the main and pointer cameras' culling masks to zero, saving the old values. HideView puts
 * everything back. Between those two calls, OnUserInfoCallback sets the like and follow state and
 * loads the user's model. The button handlers log an analytics event and send a request to the
 * server.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChatUserDisplayView : UserDisplayView
{
    /// <summary>
    /// The first three objects are found by name in Init and are switched on and off as one group.
    /// </summary>
    private GameObject secondaryCamera;
    private GameObject secondaryCanvas;
    private GameObject mainCanvas;
    private Camera mainCamera;
    [SerializeField]
    private GameObject player;

    private GameObject[] panels;
    /// <summary>
    /// The main camera's culling mask, saved by ShowView and written back by HideView.
    /// </summary>
    private int cameraMask;
    /// <summary>
    /// The PointerCamera's culling mask, saved and restored in the same way as cameraMask.
    /// </summary>
    private int camCullingMask1;

    public override void Init()
    {
        // GameObject.Find only returns active objects, and Init deactivates these at its end. So
        // Init has to run while they are still active, and a second call would find nothing.
        secondaryCamera = GameObject.Find("SecondaryCamera");
        if (player == null)
        {
            player = GameObject.Find("ChatSceneModelNode");
        }
        secondaryCanvas = GameObject.Find("CameraCanvas");
        // Passes the model to the ModelDrag on the canvas's BG child, so that component acts on
        // this model.
        secondaryCanvas.transform.Find("BG").GetComponent<ModelDrag>().modelGameObject = player;
        player.SetActive(false);
        secondaryCanvas.SetActive(false);
        secondaryCamera.SetActive(false);

        mainCanvas = GameObject.Find("Canvas");
        base.Init();
    }

    public void ShowView(GameObject[] panels, string userId, int from)
    {
        // The main camera is cached on first use. If none exists, the method returns before any
        // panel is hidden or any mask is changed.
        if (mainCamera == null)
        {
            mainCamera = Camera.main;
        }
        if (mainCamera == null)
        {
            return;
        }
        for (int i = 0; i < panels.Length; i++)
        {
            panels[i].SetActive(false);
        }
        secondaryCanvas.SetActive(true);
        player.SetActive(true);
        // The base class gets no panels; this class keeps its own array so HideView can switch
        // those panels back on.
        base.ShowView(null, userId, from);
        this.panels = panels;
        //修改摄像机图层，过滤其他场景物体
        cameraMask = mainCamera.cullingMask;
        mainCamera.cullingMask = 0;
        Transform cam2 = mainCamera.transform.Find("PointerCamera");
        if (cam2 != null)
        {
            camCullingMask1 = cam2.GetComponent<Camera>().cullingMask;
            cam2.GetComponent<Camera>().cullingMask = 0;
        }
        secondaryCamera.SetActive(true);
    }
    public override void OnUserInfoCallback(Hashtable hashtable)
    {
        // Ignores replies for any user other than the one currently shown.
        if (hashtable["targerUserId"].ToString() != userId)
        {
            return;
        }

        Hashtable userInfo = hashtable["userInfo"] as Hashtable;
        InitLikeAndWatch(userInfo["isGood"].ToString() == "1", userInfo["isFollow"].ToString() == "1");

        // A loading view is placed under LoadPanel and destroyed in the LoadModel callback. The
        // null check covers the case where it is already gone by then.
        GameObject loadObj = MainSceneManager.ShowLoadView(transform.Find("LoadPanel").GetComponent<RectTransform>());
        ChatSceneManager.GetSingleton().LoadModel(userInfo["modelKey"].ToString(), () =>
        {
            if (loadObj != null)
            {
                Destroy(loadObj);
            }
        });
    }

    /// <summary>
    /// Undoes ShowView: it switches off the secondary objects, shows the saved panels again and
    /// restores both camera masks.
    /// </summary>
    public override void HideView()
    {
        secondaryCamera.SetActive(false);
        player.SetActive(false);
        secondaryCanvas.SetActive(false);
        if (panels != null)
        {
            for (int i = 0; i < panels.Length; i++)
            {
                panels[i].SetActive(true);
            }
        }

        //还原相机图层
        mainCamera.cullingMask = cameraMask;
        // The pointer camera is looked up again, and its mask is restored only if it exists,
        // matching ShowView.
        Transform cam2 = mainCamera.transform.Find("PointerCamera");
        if (cam2 != null)
        {
            cam2.GetComponent<Camera>().cullingMask = camCullingMask1;
        }
        // Clearing the array means a second HideView does not switch the panels on again.
        panels = null;
        base.HideView();
    }



    /// <summary>
    /// Logs the action and sends user/followUser with a code chosen by isWatch. The isWatch flag
    /// itself is not changed here.
    /// </summary>
    protected override void OnBtnWatchClick()
    {
        if (isWatch)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("类型", "取消关注");
            data.Add("用户Id", StaticData.userId);
            data.Add("被取消关注用户Id", userId);
            TalkingDataPlugin.TrackEventWithParameters("关注用户", "用户展示页面", data);
            NetMngr.GetSingleton().Send("user/followUser", new object[] { userId, 1, 0 });
        }
        else
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("类型", "关注");
            data.Add("用户Id", StaticData.userId);
            data.Add("被关注用户Id", userId);
            TalkingDataPlugin.TrackEventWithParameters("关注用户", "用户展示页面", data);
            NetMngr.GetSingleton().Send("user/followUser", new object[] { userId, 0, 0 });
        }
    }

    /// <summary>
    /// Uses the same endpoint as OnBtnWatchClick, with a pair of codes chosen by isLike.
    /// </summary>
    protected override void OnBtnLikeClick()
    {
        if (isLike)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("类型", "取消点赞");
            data.Add("用户Id", StaticData.userId);
            data.Add("被取消点赞用户Id", userId);
            TalkingDataPlugin.TrackEventWithParameters("点赞用户", "用户展示页面", data);
            NetMngr.GetSingleton().Send("user/followUser", new object[] { userId, 4, 0 });
        }
        else
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("类型", "点赞");
            data.Add("用户Id", StaticData.userId);
            data.Add("被点赞用户Id", userId);
            TalkingDataPlugin.TrackEventWithParameters("点赞用户", "用户展示页面", data);
            NetMngr.GetSingleton().Send("user/followUser", new object[] { userId, 3, 0 });
        }
    }
}
