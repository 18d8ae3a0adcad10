/*
 * Runs the main scene: on Start it hides the performance reporter and registers itself as the
 * static instance. It then finds and initializes each UI view under ViewPanel and picks the
 * opening view from StaticData.quitRoom. Addressable models are placed under ChatSceneModelNode,
 * with StaticData.showModelKey stamping the latest request so that only that request's model is
 * kept. Images pass through a memory dictionary capped by a FIFO queue, then a PNG folder on disk
 * tracked by a JSON-lines index, then the network, and each hit is copied into the faster levels.
 * The class also posts files to a server, draws debug buttons and routes the Escape key to the
 * topmost open view.
 */
using DG.Tweening;
using GIFHead;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

//主界面管理 单例
public class MainSceneManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Init, which runs from Start and not Awake, so GetSingleton returns null until
    /// this component's Start has run; the static helpers and failure callbacks below reach the
    /// views through it.
    /// </summary>
    public static MainSceneManager G_MainSceneManager;
    Transform m_transform;//子物体transform

    public LoginView loginView; //登录界面
    public GuidPanel guidPanel; //引导界面
    public HomeView homeView;   //首页界面
    public FanListView fanListView; //粉丝排行榜界面
    public WatchListView watchListView; //观众排行榜界面
    public UserDisplayView userDisplayView; //用户信息展示界面
    public PopViewUserAgreement popViewUserAgreement;
    public PopViewPrivacyPolicy popViewPrivacyPolicy;
    public PopViewVersionInformation popViewVersionInformation;
    public PopViewQQFeedback popViewQQFeedback;

    public PopViewCommon commonPop;//公共弹框 提示错误信息

    public GameObject loadPanel;    //加载界面

    public SharePhotosPanel sharePhotosPanel;
    public PhotoFilter photoFilter;

    public PopViewConfirm popViewConfirm;   //确认界面 通用
    [SerializeField]
    GameObject reporter;    //打包用的性能检测

    public bool isDebug;    //是否开启Debug模式

    /// <summary>
    /// Upper bound for textureTemp; an add that pushes the count past it evicts one entry, so with
    /// 50 the count goes from 51 back to 50.
    /// </summary>
    private int memoryImageMaxCount = 50;

    /// <summary>
    /// Holds URLs in the order they entered textureTemp; DequeueTextureToDic pops its front to
    /// decide which texture the memory cache drops.
    /// </summary>
    private Queue<string> textureQueue = new Queue<string>();
    public static MainSceneManager GetSingleton()   //获取单例
    {
        return G_MainSceneManager;
    }
    private void Awake()
    {
        //初始化AAS服务
        GetAssetFromAAS.Init(isSuccess =>
        {
            //初始化成功，加载男女模型
            if (isSuccess)
            {
                // Runs only after addressable init reports success; both default models download
                // as coroutines on this component, and each result is handed to the matching
                // SexModel setter. If init fails, neither model is requested.
                StartCoroutine(GetAssetFromAAS.DownloadObj(StaticData.defaultFemaleKey, SexModel.GetInstance().SetFemale));
                StartCoroutine(GetAssetFromAAS.DownloadObj(StaticData.defaultMaleKey, SexModel.GetInstance().SetMale));

            }
        });
    }
    void Start()
    {
        Init();
    }
    public void Init()
    {
        Debug.Log("MainSceneManager初始化");
        // When the serialized field is unset, a fixed scene path is tried instead; either way the
        // performance reporter ends up inactive.
        if(reporter == null)    //用来关闭性能检测
        {
            var go = GameObject.Find("NetMager/Reporter");
            if (go != null)
            {
                go.SetActive(false);
            }
        }
        else
        {
            reporter.SetActive(false);
        }

        // Drops GIF head references left from a previous load of this scene before any view can
        // request new ones.
        if (GIFHead.LoadTexture.GetSingleton() != null) //清空之前所有的图片引用
        {
            GIFHead.LoadTexture.GetSingleton().ClearHeadOfAll();
        }

        // Must run before LoadTextureToUrl is used, since the disk cache paths and textureIndex
        // are only set there.
        TextureLoadInit();  //图片二级缓存初始化
        G_MainSceneManager = this;
        this.m_transform = this.transform;

        // Each view is found by its path under ViewPanel and initialized in turn; if a child is
        // missing or renamed, Find returns null, the GetComponent call throws, and the rest of
        // Init does not run.
        popViewConfirm = this.m_transform.Find("ViewPanel/PopViewConfirm").GetComponent<PopViewConfirm>();
        popViewConfirm.Init();

        guidPanel = m_transform.Find("ViewPanel/GuidePanel").GetComponent<GuidPanel>();
        guidPanel.Init();

        loginView = m_transform.Find("ViewPanel/LoginView").GetComponent<LoginView>();
        loginView.Init();

        homeView = m_transform.Find("ViewPanel/HomeView").GetComponent<HomeView>();
        homeView.Init();

        fanListView = m_transform.Find("ViewPanel/FanListView").GetComponent<FanListView>();
        fanListView.Init();

        watchListView = m_transform.Find("ViewPanel/WatchListView").GetComponent<WatchListView>();
        watchListView.Init();

        userDisplayView = m_transform.Find("ViewPanel/UserDisplayView").GetComponent<UserDisplayView>();
        userDisplayView.Init();

        popViewUserAgreement = m_transform.Find("ViewPanel/PopViewUserAgreement").GetComponent<PopViewUserAgreement>();
        popViewUserAgreement.Init();

        popViewPrivacyPolicy = m_transform.Find("ViewPanel/PopViewPrivacyPolicy").GetComponent<PopViewPrivacyPolicy>();
        popViewPrivacyPolicy.Init();

        popViewVersionInformation = m_transform.Find("ViewPanel/PopViewVersionInformation").GetComponent<PopViewVersionInformation>();
        popViewVersionInformation.Init();

        popViewQQFeedback = m_transform.Find("ViewPanel/PopViewQQFeedback").GetComponent<PopViewQQFeedback>();
        popViewQQFeedback.Init();

        commonPop = m_transform.Find("ViewPanel/PopViewCommon").GetComponent<PopViewCommon>();
        commonPop.Init();

        if (StaticData.isDebug) //测试模式显示提示信息
        {
            commonPop.ShowPanel("调试模式", null);
        }

        // quitRoom 2 is set by CloseServer just before the scene reloads, so the new Init opens
        // the login number panel; 1 opens the home view; any other value shows the guide panel.
        if (StaticData.quitRoom == 2)   //如果服务器关闭了显示登录界面
        {
            loginView.ShowView(LoginView.LoginViewType.NumberPanel, null);
        }
        else if (StaticData.quitRoom == 1)  //重新登陆显示主页
        {
            homeView.ShowView((GameObject)null);
        }
        else   //直接开启
        {
            guidPanel.ShowView();
        }
        Debug.Log("MainSceneManager初始化完成");

    }
    /// <summary>
    /// Goes through the registered instance rather than this, so it clears whichever instance Init
    /// last registered.
    /// </summary>
    public void ClearData() //清空数据
    {
        GetSingleton().loginView.ClearData();
        GetSingleton().homeView.ClearData();
    }
    public void CloseServer(string message) //服务器维护，关闭服务器的同时需要弹框提示
    {

        NetReconnect.IsLogin = false;   //停止重连机制的连接
        // The scene reloads only after the user dismisses the popup; quitRoom is a static field,
        // so its new value of 2 survives the reload and steers the next Init to the login panel.
        GetSingleton().commonPop.ShowPanel(message, () =>
        {
            StaticData.quitRoom = 2;    //标志位改变，重新启动的时候执行直接开启登录面板
            SceneManager.LoadScene(0);
        }); //弹框

    }
    /// <summary>
    /// 展示空闲模型
    /// </summary>
    /// <param name="rect">展示的父物体</param>
    /// <returns></returns>
    public static GameObject ShowLoadView(RectTransform rect)
    {
        // Destroy is deferred to the end of the frame, so childCount stays fixed during this loop
        // and each old child is visited once.
        for (int i = 0; i < rect.childCount; i++)
        {
            Destroy(rect.GetChild(i).gameObject);
        }

        // The prefab is stretched to fill the parent with 0–1 anchors and zero offsets, so it
        // follows the parent's size rather than its own.
        GameObject g = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/MainScene/LoadItem"));
        var r = g.GetComponent<RectTransform>();
        r.SetParent(rect);

        //缩放和偏移初始化
        r.localScale = new Vector3(1, 1, 1);
        r.anchorMax = new Vector2(1, 1);
        r.anchorMin = new Vector2(0, 0);
        r.offsetMin = Vector2.zero;
        r.offsetMax = Vector2.zero;

        return g;
    }

    public static void ClearModel() //清理空格中的模型
    {
        Debug.Log("清除模型");
        // The node is found by name on each call; if no active object named ChatSceneModelNode
        // exists, reading .transform throws.
        Transform EmptyGridTransform = GameObject.Find("ChatSceneModelNode").transform; //空格中的模型节点
        for (int i = 0; i < EmptyGridTransform.childCount; i++)
        {
            Destroy(EmptyGridTransform.GetChild(i).gameObject);
        }
    }

    public static void LoadModel(string key, Vector3 pos, Vector3 scale, Action callback = null)    //加载空格中的模型
    {
        Debug.Log("加载模型 " + key);
        // Because the stamp is set before the async load starts, the latest request wins: if
        // LoadModel("A") and then LoadModel("B") run before A arrives, the stamp reads "B" and
        // ShowModel destroys A when it returns.
        StaticData.showModelKey = key;  //标志位更改为当前key值，用于后续路过实例化时使用
        GetAssetFromAAS.GetInstantiateObj<GameObject>(key, modelObject => { ShowModel(modelObject, key, pos, scale, callback); });
    }


    public static void ShowModel(GameObject modelObject, string key, Vector3 pos, Vector3 scale, Action callback = null)    //加载空格中的模型
    {
        // Runs first in every case, whether the model turns out current or stale, and before it is
        // parented.
        callback?.Invoke();
        if (StaticData.showModelKey == key) //标志位是我要加载的模型
        {
            Transform EmptyGridTransform = GameObject.Find("ChatSceneModelNode").transform; //空格中的模型节点

            // Clears whatever is already in the node so that only the newly arrived model remains
            // there.
            for (int i = 0; i < EmptyGridTransform.childCount; i++)
            {
                Destroy(EmptyGridTransform.GetChild(i).gameObject);
            }
            Transform transform = modelObject.transform;    //实例化模型数据
            transform.SetParent(EmptyGridTransform);
            transform.localPosition = pos;
            transform.localScale = scale;
            transform.localEulerAngles = new Vector3(0, 0, 0);
            Debug.Log("模型加载完成 " + key);
        }
        else
        {
            Debug.Log("模型过期，删除模型 " + key);
            Destroy(modelObject);
        }
        

    }
    public void LoadModel(string key, string Id, Action<GameObject> callback = null, Action<float> callback2 = null)
    {
        Debug.Log("加载模型 " + key);
        // The stamp combines key and Id, so the same asset requested for two Ids counts as two
        // separate requests; key "Frey" with Id "7" stamps "Frey7".
        StaticData.showModelKey = key + Id;
        // Downloads the addressable and instantiates it on success; progress values are logged and
        // passed on to callback2. On failure the common popup is shown if the singleton exists,
        // and callback is never called.
        StartCoroutine(GetAssetFromAAS.DownloadObj(key, () => { InstantiateModel(key, Id, callback); }, f => { Debug.Log("进度" + f);callback2?.Invoke(f); }, () => { if (GetSingleton() != null) { GetSingleton().commonPop.ShowPanel("模型加载失败", null); }; }));
    }
    public static void InstantiateModel(string key, string Id, Action<GameObject> callback)
    {
        Debug.Log("加载模型");
        GetAssetFromAAS.GetInstantiateObj<GameObject>(key, modelObject => { ShowModel(modelObject, key, Id, callback); });
    }
    public static void ShowModel(GameObject modelObject, string key, string Id, Action<GameObject> callback = null)    //加载空格中的模型
    {
        // Unlike the overload with position and scale, this one places the model at the origin
        // with unit scale and reports through callback: the instance when it is current, or null
        // after a stale one is destroyed, so callers must handle null.
        if (StaticData.showModelKey == key+Id) //标志位是我要加载的模型
        {
            Transform EmptyGridTransform = GameObject.Find("ChatSceneModelNode").transform; //空格中的模型节点

            for (int i = 0; i < EmptyGridTransform.childCount; i++)
            {
                Destroy(EmptyGridTransform.GetChild(i).gameObject);
            }
            Transform transform = modelObject.transform;    //实例化模型数据
            transform.SetParent(EmptyGridTransform);
            transform.localPosition = Vector3.zero;
            transform.localScale = new Vector3(1, 1, 1);
            transform.localEulerAngles = new Vector3(0, 0, 0);
            Debug.Log("模型加载完成 " + key);
            callback?.Invoke(modelObject);
        }
        else
        {
            Debug.Log("模型过期，删除模型 " + key);
            Destroy(modelObject);
            callback?.Invoke(null);
        }
    }
    //下载资源
    public void LoadTextureToUrl(string url, Action<Texture2D, string> callback, string id)
    {
        // Routes through the cached loader and tags each result with the caller's id, so one
        // handler can tell apart the replies to several requests.
        LoadTextureToUrl(url, (texture2d) =>
        {
            callback?.Invoke(texture2d, id);
        });
    }

    private IEnumerator LoadTextureByWebRequest(string url, Action<Texture2D, string> callback, string id)
    {  
        UnityWebRequest webRequest = new UnityWebRequest(url);
        var tex = new DownloadHandlerTexture(true);
        webRequest.downloadHandler = tex;
        yield return webRequest.SendWebRequest();

        if (!webRequest.isNetworkError)
        {
            callback?.Invoke(tex.texture, id);
        }
        else
        {
            Debug.Log("下载失败");
        }
    }
    private void OnGUI()
    {
        // Controlled by this inspector field, which is separate from StaticData.isDebug used in
        // Init.
        if (isDebug)
        {
            if (GUI.Button(new Rect(10, 10, 200, 50), "测试"))
            {
                // Runs the whole shutdown flow: the popup, then quitRoom 2 and a reload of scene 0
                // once the popup is dismissed.
                CloseServer("关闭服务器");
            }
            if (GUI.Button(new Rect(10, 60, 200, 50), "测试加载模型"))
            {
                var asyncOperationHandle = Addressables.GetDownloadSizeAsync("Frey");
                asyncOperationHandle.Completed += (data) =>
                {

                    Debug.Log("文件大小为 " + data.Result);
                    Debug.Log(data.Status);
                    Debug.Log(data.IsValid());
                };
                asyncOperationHandle = Addressables.GetDownloadSizeAsync("Frey");
                asyncOperationHandle.Destroyed += (data) => {
                    Debug.Log(data.Status);

                };

            }
        }
    }

    //post和文件发送给服务器
    public void WWWPostFileToServer(byte[] b, string url, string str, string fileName, string fileType, Action<object> action)
    {
        StartCoroutine(WWWPostFileToServerCor(b, url, str, fileName, fileType, action));
    }
    private IEnumerator WWWPostFileToServerCor(byte[] b, string url, string str, string fileName, string fileType, Action<object> action)
    {
        // The file is sent under the field name given in str, alongside the current userId; on
        // success the action receives the server's raw reply text.
        WWWForm form = new WWWForm();
        form.AddBinaryData(str, b, fileName, fileType);
        form.AddField("userId", StaticData.userId);
        
        using (WWW www = new WWW(url, form))
        {
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("上传失败" + www.error);
                // A failed upload reaches the action as a failed reply.
                action(MiniJSON.jsonEncode(new Hashtable { { "success", false }, { "message", "上传失败" + www.error } }));
            }
            else
            {
                Debug.Log("上传成功" + www.text.ToString());
                action(www.text.ToString());
            }
        }

    }

    #region 图片三级缓存
    private string TextureIndexPath;//索引存放的路径
    private string TexturePath;//图片存储的文件夹路径
    private Dictionary<string, string> textureIndex; //索引表 key 原始请求路径，vslue 本地存储路径
    private Dictionary<string, Texture2D> textureTemp;//内存缓存
    public void TextureLoadInit()
    {
        // Images are stored as PNG files under persistentDataPath/Temp/Texture/, and index.log
        // holds one JSON line per entry mapping the request URL to the local file.
        TextureIndexPath = Application.persistentDataPath + "/Temp/Texture/index.log";
        TexturePath = Application.persistentDataPath + "/Temp/Texture/";
        if (!Directory.Exists(TexturePath))
        {
            Directory.CreateDirectory(TexturePath);
        }
        // An empty index file makes ReadAllLines return zero lines, so a first run starts with an
        // empty dictionary.
        if (!File.Exists(TextureIndexPath))//不存在
        {
            File.WriteAllText(TextureIndexPath, "");
        }




        textureIndex = ArrayToDictionary(File.ReadAllLines(TextureIndexPath));

        Debug.Log(textureIndex.Count);
        // Trims the index once it exceeds 100 entries, removing from the start of the dictionary's
        // enumeration. Trace with 101 entries: x becomes 21, and the post-decrement test only
        // breaks once x was already -1, so 23 keys and their files are removed and 78 remain.
        if (textureIndex.Count > 100)
        {
            int x = textureIndex.Count;
            x -= 80;


            List<string> vs = new List<string>();
            foreach (var key in textureIndex.Keys)
            {
                Debug.Log(key);
                if (File.Exists(textureIndex[key]))
                {
                    File.Delete(textureIndex[key]);
                }
                vs.Add(key);
                if (x-- < 0)
                {
                    break;
                }
            }



            // Keys are collected first and removed after the loop, because a Dictionary cannot
            // change while it is being enumerated.
            foreach (var item in vs)
            {
                textureIndex.Remove(item);
            }
            ChangeTextureIndex(DictionaryToArray(textureIndex));
        }
    }

    //先从内存中获取，如果获取到了就返回，否则的话就继续
    //从硬盘里面获取，如果获取到了，就返回，并重新加载环存中
    //如果没有就从请求获取返回，并加载到内存和本地硬盘中
    public void LoadTextureToUrl(string url, Action<Texture2D> callback)//一二级缓存
    {
        //先从内存缓存中获取
        var memoryTexture = GetTextureToMemory(url);
        // Lookup order is memory, then disk, then network; a disk hit is copied into memory, and a
        // network hit into both memory and disk.
        if (memoryTexture != null)
        {
            callback?.Invoke(memoryTexture);
            return;
        }
        //查找本地硬盘是否存在缓存图片，存在的话开始加载
        var localPath = FindTextureLoadPath(url);
        Debug.Log(localPath);
        // A disk hit loads asynchronously through a file URI, so the callback fires later, and not
        // at all if the read fails.
        if (localPath != null && localPath !="")
        {
            LoadTextureFromTemp(localPath, (t2d) =>
            {
                callback?.Invoke(t2d);
                AddTextureToMemory(url, t2d);
            });
            return;

        }
        //从原始请求路径加载，然后缓存到硬盘和内存中
        LoadTextureFromUrl(url, (t2d) =>
        {

            // The callback runs before the texture is cached; if the download fails, neither the
            // callback nor the caching happens.
            callback?.Invoke(t2d);
            AddTextureToMemory(url, t2d);
            AddTextureToTemp(url, t2d);

        });

    }
    //从内存中获取
    public Texture2D GetTextureToMemory(string url)
    {
        if (url == null || url == "")
        {
            Debug.LogError("url为空");
            return null;
        }

        // textureTemp is created lazily by AddTextureToDic, so until the first add every lookup
        // misses.
        if (textureTemp != null&&textureTemp.ContainsKey(url))
        {
            var tempTexture = textureTemp[url];

            return tempTexture;
        }
        return null;
    }
    //添加到内存中
    public void AddTextureToMemory(string url, Texture2D t2d)
    {
        if (t2d == null || url == null || url == "")
        {
            return;
        }

        AddTextureToDic(url, t2d);

        // One eviction per add is enough to keep the count at memoryImageMaxCount or below, since
        // each add inserts at most one entry.
        if (textureTemp.Count > memoryImageMaxCount)
        {
            DequeueTextureToDic();
        }
    }
    // 字典队列操作
    private void AddTextureToDic(string url, Texture2D t2d)
    {
        if (textureTemp == null)
        {
            textureTemp = new Dictionary<string, Texture2D>();
            textureQueue = new Queue<string>();
        }

        // A repeated URL is ignored, so the queue and the dictionary stay one-to-one and the
        // texture stored first for a URL is kept.
        if (textureTemp.ContainsKey(url))
        {
            return;
        }


        textureTemp.Add(url, t2d);
        textureQueue.Enqueue(url);
    }
    private void DequeueTextureToDic()
    {
        if (textureTemp == null)
        {
            return;
        }

        // With an empty dictionary, the queue is reset so that the two stay in step.
        if (textureTemp.Count == 0)
        {
            textureQueue.Clear();
            return;
        }

        // Pops the oldest URL; nothing is removed if that URL is no longer in the dictionary.
        var removeUrl = textureQueue.Dequeue();
        if (!textureTemp.ContainsKey(removeUrl))
        {
            return;
        }
        textureTemp.Remove(removeUrl);
    }



    //从本地硬盘加载图片
    public void LoadTextureFromTemp(string localPath, Action<Texture2D> callback)
    {
        StartCoroutine(LoadTexture(localPath, callback));
    }
    private IEnumerator LoadTexture(string localPath, Action<Texture2D> callback)
    {
        var uri = "file://" + localPath;
        UnityWebRequest webRequest = new UnityWebRequest(uri);
        var tex = new DownloadHandlerTexture(true);
        webRequest.downloadHandler = tex;
        yield return webRequest.SendWebRequest();

        if (!webRequest.isNetworkError)
        {
            Debug.Log("下载完成");
            Texture2D t = tex.texture;
            callback?.Invoke(t);
        }
        else
        {
            Debug.Log("下载失败");
        }
        // The request is disposed on both outcomes, once the callback has had its texture.
        webRequest.Dispose();
    }
    //添加到本地硬盘
    public void AddTextureToTemp(string url, Texture2D t2d)
    {
        if (t2d == null || url == null || url == "")
        {
            return;
        }
        if (textureIndex == null)
        {
            textureIndex = new Dictionary<string, string>();
        }

        if (textureIndex.ContainsKey(url))
        {
            return;
        }

        // The file is named from the current tick count and indexed under the original URL; the
        // whole index file is rewritten on every add, so each write grows with the number of
        // entries.
        var localPath = TexturePath + System.DateTime.Now.Ticks.ToString() + ".png";
        textureIndex.Add(url, localPath);
        File.WriteAllBytes(localPath, t2d.EncodeToPNG());

        ChangeTextureIndex(DictionaryToArray(textureIndex));
    }
    string FindTextureLoadPath(string path)
    {
        if (path == null)
        {
            return null;
        }
        if (textureIndex == null)
        {
            return null;
        }
        if (!textureIndex.ContainsKey(path))
        {
            return null;
        }
        var localPath = textureIndex[path];
        // If the indexed file has gone, the entry is dropped and the index rewritten, and the null
        // return makes the caller fall back to the network.
        if (File.Exists(localPath))
        {
            return localPath;
        }
        textureIndex.Remove(path);
        ChangeTextureIndex(DictionaryToArray(textureIndex));
        return null;
    }
    private void ChangeTextureIndex(string[] index)
    {
        File.WriteAllLines(TextureIndexPath, index);
    }
    //string[] 转成字典
    public Dictionary<string, string> ArrayToDictionary(string[] list)
    {
        if (list == null)
        {
            return null;
        }
        Dictionary<string, string> dic = new Dictionary<string, string>();
        for (int i = 0; i < list.Length; i++)
        {
            // Each line must decode to a JSON object with url and localPath; for a duplicate URL
            // the later line wins through indexer assignment, and a line that does not decode to a
            // Hashtable leaves hashtable null and throws.
            Hashtable hashtable = MiniJSON.jsonDecode(list[i]) as Hashtable;

            dic[hashtable["url"].ToString()] = hashtable["localPath"].ToString();
        }
        return dic;
    }
    //字典转字符串数组
    public string[] DictionaryToArray(Dictionary<string, string> dic)
    {
        if (dic == null)
        {
            return null;
        }
        var index = 0;
        // Sized to Count and filled in enumeration order, one JSON line per entry, in the same
        // format that ArrayToDictionary reads back.
        var list = new string[dic.Count];
        foreach (var item in dic.Keys)
        {

            var h = new Hashtable();
            h.Add("url", item);
            h.Add("localPath", dic[item]);

            list[index] = MiniJSON.jsonEncode(h);
            index++;
        }

        return list;
    }
    #endregion


    //从请求获取 获取到存进硬盘
    public void LoadTextureFromUrl(string path, Action<Texture2D> callback)
    {

        StartCoroutine(LoadTextureByWebRequest(path, callback));
    }
    private IEnumerator LoadTextureByWebRequest(string url, Action<Texture2D> callback)
    {
        UnityWebRequest webRequest = new UnityWebRequest(url);
        var tex = new DownloadHandlerTexture(true);
        webRequest.downloadHandler = tex;
        yield return webRequest.SendWebRequest();

        // Unlike the disk loader, HTTP error codes also count as failure here; on any failure the
        // callback is not called.
        if (!webRequest.isNetworkError && !webRequest.isHttpError)
        {
            Debug.Log("下载完成");
            callback?.Invoke(tex.texture);
        }
        else
        {
            Debug.Log("下载失败");
        }
        webRequest.Dispose();
    }

    private void Update()
    {
        //escape键按下if里面的条件都不满足的情况往下执行
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape is ignored while any overlay is visible: the reconnect panel's first child,
            // the confirm popup, the common popup, the feedback popup or the version popup.
            if (!transform.parent.Find("UINetReconnect").GetChild(0).gameObject.activeSelf && !popViewConfirm.gameObject.activeSelf
                && !commonPop.gameObject.activeSelf && !popViewQQFeedback.gameObject.activeSelf && !popViewVersionInformation.gameObject.activeSelf)
            {
                // Views are checked in priority order and only the first active one handles the
                // key, so a popup over a list view is closed first.
                if (popViewPrivacyPolicy.gameObject.activeSelf) //检测隐私策略界面
                {
                    popViewPrivacyPolicy.ViewBackKey();
                }
                else if (popViewUserAgreement.gameObject.activeSelf)    //检测用户协议界面
                {
                    popViewUserAgreement.ViewBackKey();
                }
                else if (watchListView.gameObject.activeSelf)   //检测观众列表界面
                {
                    watchListView.ViewBackKey();
                }
                else if (fanListView.gameObject.activeSelf) //检测粉丝列表界面
                {
                    fanListView.ViewBackKey();
                }

                else if (userDisplayView.gameObject.activeSelf) //检测用户信息界面
                {
                    userDisplayView.ViewBackKey();
                }
                else if (!guidPanel.gameObject.activeSelf)  //首次界面如果没有就开始查询登录、首页界面
                {
                    // Only reached when the guide panel is hidden; while the guide shows, Escape
                    // does nothing.
                    if (loginView.gameObject.activeSelf)
                    {
                        loginView.ViewBackKey();
                    }
                    else if (homeView.gameObject.activeSelf)
                    {
                    }
                }
            }
        }
    }
}
