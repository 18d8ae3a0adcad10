/*
 * Watches NetMngr's connection events but acts on them in Update: the event handlers only raise
 * flags, and Update clears each flag and shows or hides the UINetReconnect overlay. For a
 * logged-in user it also logs in again in each loaded scene. The subscription waits in a coroutine
 * until NetMngr exists. Pausing the app closes the socket, resuming reinitializes it, and a resume
 * seen before NetMngr existed is replayed after subscribing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NetReconnect : MonoBehaviour
{
    public bool IsNetConnect;
    public bool IsNetDown;
    /// <summary>
    /// Static flag shared with MainSceneNetManager, which sets it on successful logins and clears
    /// it on drop-line or a failed reconnect. A reconnect triggers an automatic login only while it
    /// is true.
    /// </summary>
    public static bool IsLogin=false;

    public bool m_GUI;

    private void Awake()
    {
        StartCoroutine("AddNetList");
    }
    private IEnumerator AddNetList()
    {
        // Polls once per frame until NetMngr exists.
        while (NetMngr.GetSingleton() == null)
        {
            yield return null;
        }
        NetMngr.GetSingleton().OnNetDown += NetDown;
        NetMngr.GetSingleton().OnConnect += NetConnect;
        Debug.Log("添加断线重连的监听");
        if (resumeMissed) NetMngr.GetSingleton().ReInit();
    }
    private void NetDown()
    {
        IsNetDown = true;
    }
    private void NetConnect()
    {
        IsNetConnect = true;
    }

    void Update()
    {
        if (IsNetConnect)
        {
            IsNetConnect = false;
            Debug.Log("网络连接");
            GameObject.Find("UINetReconnect").transform.GetChild(0).gameObject.SetActive(false);


            // The overlay is shown again and stays up until a login reply handler hides it.
            // ChatScene uses its own auto-login. Main resends the stored phone and token with tag
            // 2, so OnAginLogin handles the reply.
            if (IsLogin)
            {
                Debug.Log("场景中断线重连111");
                GameObject.Find("UINetReconnect").transform.GetChild(0).gameObject.SetActive(true);
                for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++)
                {
                    UnityEngine.SceneManagement.Scene temp = UnityEngine.SceneManagement.SceneManager.GetSceneAt(i);
                    if (temp.name== "ChatScene")
                    {
                        ChatSceneNetManager.GetInstance().SendAutoLogin();
                    }else if (temp.name == "Main")
                    {
                        MainSceneNetManager.GetInstance().SendTokenLogin(PlayerPrefs.GetString("userPhone"), PlayerPrefs.GetString("token"), 2);
                    }
                }
                
                
            }

        }
        if (IsNetDown)
        {
            IsNetDown = false;
            Debug.Log("网络断开");
            GameObject.Find("UINetReconnect").transform.GetChild(0).gameObject.SetActive(true);
        }
    }
    void OnGUI()
    {
        if (!m_GUI)
        {
            return;
        }
        if (GUILayout.Button("Load ChatScene"))
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("ChatScene");
        }
    }
    void OnDestroy()
    {
        if (NetMngr.GetSingleton() == null) return; // AddNetList subscribed nothing
        NetMngr.GetSingleton().OnNetDown -= NetDown;
        NetMngr.GetSingleton().OnConnect -= NetConnect;
    }
    bool resumeMissed; // a resume that came before NetMngr: AddNetList connects
    void OnApplicationPause(bool pause)
    {
        // Before NetMngr exists only the latest pause state is kept: a resume sets resumeMissed
        // and a later pause clears it.
        if (NetMngr.GetSingleton() == null) { resumeMissed = !pause; return; }
        if (pause)
        {//切后台
            Debug.Log("切换到后台时执行");
            NetMngr.GetSingleton().SocketClose();
        }
        else
        {//切回前台
            Debug.Log("切换到前台时执行，游戏启动时执行一次");
            NetMngr.GetSingleton().ReInit();
        }
    }
}
