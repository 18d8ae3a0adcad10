using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Socket client of the game server: TCP, UTF-8, one JSON object per line. The reading thread only
/// queues what arrives; decoding, handlers and the OnConnect / OnNetDown events run in Update.
/// </summary>
public class NetMngr : MonoBehaviour
{
    //服务器地址，由场景设置
    public string host = "";
    public int port;
    //http 服务地址
    public string http = "";

    public event Action OnConnect;
    public event Action OnNetDown;

    private static NetMngr _instance;
    private Dictionary<string, Action<Hashtable>> listeners = new Dictionary<string, Action<Hashtable>>();
    private ConcurrentQueue<Action> received = new ConcurrentQueue<Action>();
    private TcpClient client;
    private StreamWriter writer;
    private bool closed = true;
    private bool isDown;
    private float reconnectTime;
    private const float RECONNECT_DELAY = 2f;

    public static NetMngr GetSingleton()
    {
        return _instance;
    }

    /// <summary>
    /// The first copy is kept across scene loads; the copy of a reloaded scene destroys itself.
    /// </summary>
    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
        Action action;
        while (received.TryDequeue(out action))
        {
            action();
        }
        // A dropped connection is tried again every RECONNECT_DELAY seconds until SocketClose.
        if (!closed && client == null && Time.time >= reconnectTime)
        {
            Connect();
        }
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            SocketClose();
        }
    }

    public void AddListener(string route, Action<Hashtable> callback)
    {
        listeners[route] = callback;
    }

    public void RemoveListener(string route)
    {
        listeners.Remove(route);
    }

    /// <summary>
    /// Sends {"route":..,"args":[..]}; a binary payload goes as base64 in "data". Nothing is sent
    /// while there is no connection.
    /// </summary>
    public void Send(string route, object[] args, byte[] data = null)
    {
        if (writer == null)
        {
            Debug.LogWarning("网络未连接，未发送: " + route);
            return;
        }
        Hashtable msg = new Hashtable();
        msg["route"] = route;
        msg["args"] = new ArrayList(args);
        if (data != null)
        {
            msg["data"] = Convert.ToBase64String(data);
        }
        try
        {
            writer.WriteLine(MiniJSON.jsonEncode(msg));
        }
        catch (Exception e)
        {
            // The reading thread notices the broken connection and reports it.
            Debug.LogWarning("发送失败: " + route + " " + e.Message);
        }
    }

    /// <summary>
    /// Closes the connection and stops reconnecting, without raising OnNetDown.
    /// </summary>
    public void SocketClose()
    {
        closed = true;
        if (client != null)
        {
            client.Close();
        }
        client = null;
        writer = null;
    }

    /// <summary>
    /// Connects unless a connection is already open or being made.
    /// </summary>
    public void ReInit()
    {
        closed = false;
        if (client == null)
        {
            Connect();
        }
    }

    public void OpenConsole()
    {
        transform.Find("Reporter").gameObject.SetActive(true);
    }

    public void LoadTextureToUrl(string url, Action<Texture2D> callback)
    {
        StartCoroutine(IELoadTexture(url, callback));
    }

    private IEnumerator IELoadTexture(string url, Action<Texture2D> callback)
    {
        UnityWebRequest request = UnityWebRequestTexture.GetTexture(url);
        yield return request.SendWebRequest();
        if (request.isHttpError || request.isNetworkError)
        {
            Debug.LogError("加载图片出错: " + url + " " + request.error);
        }
        else
        {
            callback?.Invoke((request.downloadHandler as DownloadHandlerTexture).texture);
        }
        request.Dispose();
    }

    private void Connect()
    {
        TcpClient tcp = new TcpClient();
        client = tcp;
        string connectHost = host;
        int connectPort = port;
        new Thread(() => Receive(tcp, connectHost, connectPort)) { IsBackground = true }.Start();
    }

    /// <summary>
    /// Runs on its own thread. Everything it learns is queued with the TcpClient it belongs to, so
    /// news of a connection that has since been replaced or closed is dropped in Update.
    /// </summary>
    private void Receive(TcpClient tcp, string connectHost, int connectPort)
    {
        try
        {
            tcp.Connect(connectHost, connectPort);
            StreamReader reader = new StreamReader(tcp.GetStream(), new UTF8Encoding(false));
            received.Enqueue(() => Connected(tcp));
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string text = line;
                received.Enqueue(() => Dispatch(tcp, text));
            }
        }
        catch (Exception)
        {
        }
        received.Enqueue(() => Dropped(tcp));
    }

    private void Connected(TcpClient tcp)
    {
        if (tcp != client)
        {
            return;
        }
        writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false));
        writer.AutoFlush = true;
        writer.NewLine = "\n";
        isDown = false;
        OnConnect?.Invoke();
    }

    private void Dispatch(TcpClient tcp, string line)
    {
        Hashtable msg = tcp == client ? MiniJSON.jsonDecode(line) as Hashtable : null;
        if (msg == null)
        {
            return;
        }
        // Voice bytes arrive as base64 and are handed on as byte[].
        if (msg["byteData"] is string)
        {
            msg["byteData"] = Convert.FromBase64String((string)msg["byteData"]);
        }
        Action<Hashtable> callback;
        if (msg["route"] != null && listeners.TryGetValue(msg["route"].ToString(), out callback))
        {
            callback(msg);
        }
    }

    /// <summary>
    /// OnNetDown is raised once per outage, however many reconnect attempts fail.
    /// </summary>
    private void Dropped(TcpClient tcp)
    {
        if (tcp != client)
        {
            return;
        }
        tcp.Close();
        client = null;
        writer = null;
        reconnectTime = Time.time + RECONNECT_DELAY;
        if (!isDown)
        {
            isDown = true;
            OnNetDown?.Invoke();
        }
    }
}
