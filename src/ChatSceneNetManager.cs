/*
 * Connects the chat scene to the network layer. Awake registers handlers on the NetMngr singleton
 * for request replies and for keys in angle brackets, and OnDestroy removes them by the same
 * strings. Each handler unpacks the reply Hashtable, usually checking its "success" flag, and
 * passes the "result" table to MapManage, ChatSceneManager, ChatRoomPanel or another scene
 * component. The public Send methods issue the requests whose replies return through these
 * handlers. The isReconnect flag links a successful token login to the next joinRoom reply, so
 * that reply rebuilds the scene instead of running the normal first join.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ChatSceneNetManager : MonoBehaviour
{
    /// <summary>
    /// The cached instance is set by the first component whose Awake runs, or lazily by
    /// GetInstance.
    /// </summary>
    private static ChatSceneNetManager _instance;
    /// <summary>
    /// This is set only after a successful token login. OnGetRoomPlayerInfo clears it on the next
    /// joinRoom reply, so one reply takes the reconnect path.
    /// </summary>
    private bool isReconnect;

    /// <summary>
    /// Returns the cached instance. When nothing is cached, it looks up a GameObject named "Canvas"
    /// and takes its ChatSceneNetManager component, so the scene needs such an object carrying this
    /// component.
    /// </summary>
    public static ChatSceneNetManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = GameObject.Find("Canvas").GetComponent<ChatSceneNetManager>();
        }

        return _instance;
    }
    
    /// <summary>
    /// Only the first component to wake becomes the cached instance, and later ones leave it
    /// unchanged.
    /// </summary>
    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }

        // With no NetMngr, nothing is registered. OnDestroy checks the same condition before
        // removing anything.
        if (NetMngr.GetSingleton() == null)
        {
            Debug.LogError("目前没有NetMngr");
            return;
        }

        // Request routes: each key is the route string used by the matching Send method below, and
        // its callback receives the server's reply table.
        NetMngr
            .GetSingleton()
            .AddListener("user/userInfo", OnUserInfoCallback);
        NetMngr
            .GetSingleton()
            .AddListener("user/followUser", OnUserFollowCallback);
        NetMngr
            .GetSingleton()
            .AddListener("room/joinRoom", OnGetRoomPlayerInfo);
        NetMngr
            .GetSingleton()
            .AddListener("room/sendMsg", OnSendMsg);
        NetMngr
            .GetSingleton()
            .AddListener("room/quitRoom", OnSendQuitRoom);
        NetMngr
           .GetSingleton()
           .AddListener("room/roomInfo", OnGetRoomInfo);
        NetMngr
           .GetSingleton()
           .AddListener("room/withdrawMsg", OnSendWithdrawMsg);
        NetMngr
         .GetSingleton()
         .AddListener("room/clickInteractive", OnSendInteraction);
        NetMngr
         .GetSingleton()
         .AddListener("room/doAction", OnSendDoAction);
        NetMngr
         .GetSingleton()
         .AddListener("other/modelList", OnGetAnimList);
        NetMngr
         .GetSingleton()
         .AddListener("login/tokenLogin", OnAutoLogin);


        // No Send method in this class uses the keys in angle brackets. Their handlers react to
        // events such as other users chatting, joining, quitting or acting.
        NetMngr
         .GetSingleton()
         .AddListener("<chatMsgPush>", OnGetMsg);

        NetMngr
         .GetSingleton()
         .AddListener("<userJoinRoom>", OnPlayerJoinIn);

        NetMngr
         .GetSingleton()
         .AddListener("<userQuitRoom>", OnPlayerQuit);

        NetMngr
         .GetSingleton()
         .AddListener("<clickInteractive>", OnGetInteraction);

        NetMngr
         .GetSingleton()
         .AddListener("<doAction>", OnGetAction);

        NetMngr
         .GetSingleton()
         .AddListener("<dropLine>", OnDropLine);
        
        NetMngr
         .GetSingleton()
         .AddListener("<withdrawMsg>", OnGetWithdrawMsg);
        NetMngr
         .GetSingleton()
         .AddListener("<userIconResult>", OnReciveUserIconResult);
        NetMngr
        .GetSingleton()
        .AddListener("<roomEndCountdown>", OnRoomEndCountdown);
    }

    /// <summary>
    /// Removes each of the twenty keys registered in Awake, using the same strings. A key added to
    /// Awake needs a matching removal here.
    /// </summary>
    private void OnDestroy()
    {
        if (NetMngr.GetSingleton() == null) return; // Awake registered nothing
        NetMngr
            .GetSingleton()
            .RemoveListener("user/userInfo");
        NetMngr
            .GetSingleton()
            .RemoveListener("user/followUser");
        NetMngr
            .GetSingleton()
            .RemoveListener("room/joinRoom");
        NetMngr
            .GetSingleton()
            .RemoveListener("room/sendMsg");
        NetMngr
            .GetSingleton()
            .RemoveListener("room/quitRoom");
        NetMngr
           .GetSingleton()
           .RemoveListener("room/roomInfo");
        NetMngr
           .GetSingleton()
           .RemoveListener("room/withdrawMsg");
        NetMngr
         .GetSingleton()
         .RemoveListener("room/clickInteractive");
        NetMngr
         .GetSingleton()
         .RemoveListener("room/doAction");
        NetMngr
         .GetSingleton()
         .RemoveListener("login/tokenLogin");

        NetMngr
         .GetSingleton()
         .RemoveListener("<chatMsgPush>");

        NetMngr
         .GetSingleton()
         .RemoveListener("<userJoinRoom>");

        NetMngr
         .GetSingleton()
         .RemoveListener("<userQuitRoom>");

        NetMngr
         .GetSingleton()
         .RemoveListener("<clickInteractive>");

        NetMngr
         .GetSingleton()
         .RemoveListener("<doAction>");

        NetMngr
         .GetSingleton()
         .RemoveListener("<dropLine>");
        
        NetMngr
         .GetSingleton()
         .RemoveListener("<withdrawMsg>");
        NetMngr
         .GetSingleton()
         .RemoveListener("<userIconResult>");
        NetMngr
         .GetSingleton()
         .RemoveListener("other/modelList");
        NetMngr
        .GetSingleton()
        .RemoveListener("<roomEndCountdown>");
    }

    /// <summary>
    /// Handles the token login reply used for reconnecting. On success it stores the new phone and
    /// token, refreshes StaticData, flags the reconnect and asks to rejoin StaticData.chatRoomId.
    /// </summary>
    private void OnAutoLogin(Hashtable hashtable)
    {
        // The first child of UINetReconnect is hidden whatever the outcome, before success is
        // checked.
        GameObject.Find("UINetReconnect").transform.GetChild(0).gameObject.SetActive(false);
        // This is a direct unboxing cast, so the reply must hold a boolean under "success" or the
        // cast throws.
        bool success = (bool)hashtable["success"];
        if (!success)
        {
            // A failed login marks the session as logged out. Confirming the popup sets quitRoom
            // to 2 and loads scene 0.
            NetReconnect.IsLogin = false;
            ChatSceneManager.GetSingleton().commonPopup.ShowPanel(hashtable["message"].ToString(), () =>
            {
                StaticData.quitRoom = 2;
                SceneManager.LoadScene(0);
            });
            return;
        }
        NetReconnect.IsLogin = true;
        var result_data = hashtable["result"] as Hashtable;
        // SendAutoLogin reads these PlayerPrefs keys back, so a later reconnect uses the refreshed
        // token.
        PlayerPrefs.SetString("userPhone", result_data["phone"].ToString());
        PlayerPrefs.SetString("token", result_data["token"].ToString());
        StaticData.userId = result_data["userId"].ToString();
        StaticData.userPhone = result_data["phone"].ToString();
        StaticData.modelId = result_data["modelId"].ToString();


        // This must be set before SendGetRoomPlayerInfo below, so that the joinRoom reply goes to
        // GetReconnectSceneData.
        isReconnect = true;

        Debug.Log(MapManage.GetInstance());
        // MapManage is told about the reconnect before the rejoin request goes out.
        MapManage.GetInstance().OnReconnect();
        SendGetRoomPlayerInfo(StaticData.chatRoomId);
    }
    /// <summary>
    /// Failed replies are dropped without a message, and a successful result goes to the user
    /// display view.
    /// </summary>
    private void OnUserInfoCallback(Hashtable hashtable)
    {
        bool success = (bool)hashtable["success"];
        if (!success)
        {
            return;
        }
        var result_data = hashtable["result"] as Hashtable;
        ChatSceneManager.GetSingleton().m_UserDisplayView.OnUserInfoCallback(result_data);
    }

    /// <summary>
    /// The details panel receives every reply, failures included, before the success check. Only
    /// successful replies with fromPage 0 then reach the user display view.
    /// </summary>
    private void OnUserFollowCallback(Hashtable hashtable)
    {

        ChatSceneManager.GetSingleton().m_ChatRoomDetailsPanel.SendUserFollorw(hashtable);

        bool success = (bool)hashtable["success"];
        if (!success)
        {
            return;
        }
        var result_data = hashtable["result"] as Hashtable;
        // Both fields are converted from their string form, so numbers and numeric strings both
        // work. For example, fromPage 0 with type 3 calls SendLike, while type 2 or any fromPage
        // other than 0 does nothing further.
        int fromPage = System.Convert.ToInt32(result_data["fromPage"].ToString());
        switch (fromPage)
        {
            default:
                break;
            case 0:
                switch (System.Convert.ToInt32(result_data["type"].ToString()))
                {
                    case 0:
                        ChatSceneManager.GetSingleton().m_UserDisplayView.SendWatch(result_data);
                        break;
                    case 1:
                        ChatSceneManager.GetSingleton().m_UserDisplayView.SendNotWatch(result_data);
                        break;
                    case 3:
                        ChatSceneManager.GetSingleton().m_UserDisplayView.SendLike(result_data);
                        break;
                    case 4:
                        ChatSceneManager.GetSingleton().m_UserDisplayView.SendNotLike(result_data);
                        break;
                }
                break;
        }
    }


    /// <summary>
    /// Chooses between reconnect and first join. After a token login, the one pending reply
    /// rebuilds the scene and resets the flag; otherwise the normal room setup runs.
    /// </summary>
    private void OnGetRoomPlayerInfo(Hashtable data)
    {
        if (isReconnect)
        {
            isReconnect = false;
            MapManage.GetInstance().GetReconnectSceneData(data);
            return;
        }
        MapManage.GetInstance().OnGetRoomPlayerInfo(data);
    }

    private void OnSendMsg(Hashtable data)
    {
    }
    /// <summary>
    /// The scene changes to 0 only when the server confirms. A failure only logs the server
    /// message, and StaticData.quitRoom is not set on this path.
    /// </summary>
    private void OnSendQuitRoom(Hashtable data)
    {
        // bool.Parse on the string form accepts "True" or "true" in any case and throws on other
        // text.
        if (bool.Parse(data["success"].ToString()))
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        }
        else
        {
            Debug.LogError("退出房间失败，message：" + data["message"].ToString());
        }
    }


    /// <summary>
    /// Passes the room's result table to the chat room details panel, after logging any failure
    /// message.
    /// </summary>
    private void OnGetRoomInfo(Hashtable data)
    {
        if (!bool.Parse(data["success"].ToString()))
        {
            Debug.LogError("房间信息获取失败，message：" + data["message"].ToString());
        }
        var room_data = data["result"] as Hashtable;

        ChatSceneManager.GetSingleton().m_ChatRoomDetailsPanel.SetData(room_data);
    }

    private void OnSendWithdrawMsg(Hashtable data)
    {

    }

    /// <summary>
    /// Success needs no action here; a failure is only logged together with the server message.
    /// </summary>
    private void OnSendInteraction(Hashtable data)
    {
        if (!bool.Parse(data["success"].ToString()))
        {
            Debug.LogError("前往目标点失败，message：" + data["message"].ToString());
        }
    }

    private void OnSendDoAction(Hashtable data)
    {
        if (!bool.Parse(data["success"].ToString()))
        {
            Debug.LogError("做动作失败，message：" + data["message"].ToString());
        }
    }

    /// <summary>
    /// The ActionPicker is found relative to this component's transform at
    /// ChatRoomPanel/ActionSelect, and the model list requested by SendGetAnimList fills it.
    /// </summary>
    private void OnGetAnimList(Hashtable data)
    {
        if (bool.Parse(data["success"].ToString()))
        {
            var list_data = data["result"] as Hashtable;
            transform.Find("ChatRoomPanel/ActionSelect").GetComponent<ActionPicker>().SetData(list_data);
        }
        else
        {
            Debug.LogError("获取动作失败，message：" + data["message"].ToString());
        }
    }

    /// <summary>
    /// Shows a chat message delivered by the &lt;chatMsgPush&gt; key. The msgType value "0" is
    /// text, "2" is voice and "5" is a system notice; other types are ignored after the player
    /// lookup.
    /// </summary>
    private void OnGetMsg(Hashtable data)
    {
        if (bool.Parse(data["success"].ToString()))
        {
            Debug.Log("推送消息，message：" + data["message"].ToString());
            Hashtable hashtable = data["result"] as Hashtable;
            string msgType = hashtable["msgType"].ToString();
            string userId = hashtable["userId"].ToString();
            string msgId = hashtable["msgId"].ToString();

            PreloadPlayerData selfPlayerData;
            PreloadPlayerData otherPlayerData;
            SceneCharacter player;
            SceneCharacter otherPlayer;
            // Before a map exists, both players come from MapManage's preload list, where
            // List.Find returns null if no entry has the id. Once the map exists, the live
            // characters' ID and Icon are copied into new PreloadPlayerData objects.
            if (MapManage.GetInstance().m_NowMap == null)
            {
                selfPlayerData = MapManage.GetInstance().preloadPlayerDataList.Find(item => item.id == StaticData.userId);
                otherPlayerData = MapManage.GetInstance().preloadPlayerDataList.Find(item => item.id == userId);
            }
            else
            {
                selfPlayerData = new PreloadPlayerData();
                otherPlayerData = new PreloadPlayerData();
                player = MapManage.GetInstance().m_CharacterManage.GetPlayerofIndex(StaticData.userId);
                otherPlayer = MapManage.GetInstance().m_CharacterManage.GetPlayerofIndex(userId);
                selfPlayerData.id = player.ID;
                selfPlayerData.icon = player.Icon;
                otherPlayerData.id = otherPlayer.ID;
                otherPlayerData.icon = otherPlayer.Icon;
            }

            switch (msgType)
            {
                case "0":
                    Debug.Log(hashtable["msgContent"]);
                    string msgContent = hashtable["msgContent"].ToString();
                    // The isSelf argument is true when the sender's id equals the local player's
                    // id, and the sender's icon is passed either way.
                    ChatRoomPanel.GetInstance().DisplayTalkMessage(msgContent, selfPlayerData.id == userId.ToString(), msgId, userId, otherPlayerData.icon);
                    // The 3D variant hands back the created object. The callback attaches it to
                    // every scene character whose ID equals the sender's, so each character with
                    // that ID gets it.
                    ChatRoomPanel.GetInstance().KB3DDisplayTalkMessage(msgContent, selfPlayerData.id == userId.ToString(), msgId, userId, (go) =>
                    {
                        var playerList = MapManage.GetInstance().m_CharacterManage.GetAllPlayer();
                        for (int i = 0; i < playerList.Length; i++)
                        {
                            if (playerList[i].ID == userId.ToString())
                            {
                                playerList[i].AddChatMsg(go.transform, false);
                            }
                        }
                    });
                    break;
                case "2":
                    // The voice bytes are read from data["byteData"] at the top level of the
                    // reply, not from the result table.
                    Debug.Log("语音==>" + data["byteData"]);
                    Debug.Log("语音==>" + (data["byteData"] as byte[]).Length);
                    byte[] buf = data["byteData"] as byte[];
                    // micInputNotice turns the received bytes into the AudioClip that the voice
                    // bubble plays.
                    AudioClip audioClip = MicroPhoneInput.GetSingleton().micInputNotice(buf);
                    ChatRoomPanel.GetInstance().DisplayVoiceMessage(audioClip, selfPlayerData.id == userId.ToString(), msgId, userId, otherPlayerData.icon);
                    break;
                case "5":
                    // System notices use only nickName and msgContent from the result and ignore
                    // the looked-up player data.
                    ChatRoomPanel.GetInstance().DisplaySystemMessage(hashtable["nickName"].ToString(), hashtable["msgContent"].ToString());
                    break;
            }

        }
        else
        {
            Debug.LogError("推送消息，message：" + data["message"].ToString());
        }
    }

    /// <summary>
    /// Adds another user to the room. It reads model key, id, position, name and icon from the
    /// result, spawns the character through MapManage, and adds the same result table to the player
    /// selector.
    /// </summary>
    private void OnPlayerJoinIn(Hashtable data)
    {
        string modelKey = (data["result"] as Hashtable)["modelKey"].ToString();
        string id = (data["result"] as Hashtable)["id"].ToString();
        string position = (data["result"] as Hashtable)["position"].ToString();
        string nikeName = (data["result"] as Hashtable)["name"].ToString();
        string icon = (data["result"] as Hashtable)["icon"].ToString();
        // The local user's own join is skipped, so this path never spawns or lists the local
        // player.
        if (id == StaticData.userId)
        {
            return;
        }
        MapManage.GetInstance().AddPlayer(modelKey, id, position, icon, nikeName);
        ChatSceneManager.GetSingleton().m_SelectPlayer.AddData(data["result"] as Hashtable);

    }

    /// <summary>
    /// Removes the character and the selector entry for any user other than the local one.
    /// </summary>
    private void OnPlayerQuit(Hashtable data)
    {
        string id = (data["result"] as Hashtable)["id"].ToString();
        if (id == StaticData.userId)
        {
            return;
        }
        MapManage.GetInstance().RemovePlayer(id);
        ChatSceneManager.GetSingleton().m_SelectPlayer.RemData(data["result"] as Hashtable);
    }

    /// <summary>
    /// Passes the clicking user and the target id from the push to
    /// MapManage.ChangePlayeToInteractionPos.
    /// </summary>
    private void OnGetInteraction(Hashtable data)
    {
        string clickUser = (data["result"] as Hashtable)["clickUser"].ToString();
        string id = (data["result"] as Hashtable)["id"].ToString();
        MapManage.GetInstance().ChangePlayeToInteractionPos(clickUser, id);
    }

    /// <summary>
    /// Plays a two-person action, where each user has an animation key plus optional position and
    /// rotation offsets.
    /// </summary>
    private void OnGetAction(Hashtable data)
    {
        string oneUser = (data["result"] as Hashtable)["oneUser"].ToString();
        string twoUser = (data["result"] as Hashtable)["twoUser"].ToString();
        string oneKey = (data["result"] as Hashtable)["oneKey"].ToString();
        string twoKey = (data["result"] as Hashtable)["twoKey"].ToString();

        Vector3 oneOffsetPos = new Vector3();
        Vector3 oneOffsetRotate = new Vector3();
        Vector3 twoOffsetPos = new Vector3();
        Vector3 twoOffsetRotate = new Vector3();

        // A missing offset stays Vector3.zero. A present one is a table with x, y and z, so {x:0,
        // y:0, z:1.5} gives (0, 0, 1.5). float.Parse follows the current culture's decimal
        // separator.
        if ((data["result"] as Hashtable).ContainsKey("oneOffsetPos"))
        {
            Hashtable _oneOffsetPosData = (data["result"] as Hashtable)["oneOffsetPos"] as Hashtable;
            oneOffsetPos = new Vector3(float.Parse(_oneOffsetPosData["x"].ToString()), float.Parse(_oneOffsetPosData["y"].ToString()), float.Parse(_oneOffsetPosData["z"].ToString()));
        }
        if ((data["result"] as Hashtable).ContainsKey("oneOffsetRotate"))
        {
            Hashtable _oneOffsetRotateData = (data["result"] as Hashtable)["oneOffsetRotate"] as Hashtable;
            oneOffsetRotate = new Vector3(float.Parse(_oneOffsetRotateData["x"].ToString()), float.Parse(_oneOffsetRotateData["y"].ToString()), float.Parse(_oneOffsetRotateData["z"].ToString()));
        }
        if ((data["result"] as Hashtable).ContainsKey("twoOffsetPos"))
        {
            Hashtable _twoOffsetPosData = (data["result"] as Hashtable)["twoOffsetPos"] as Hashtable;
            twoOffsetPos = new Vector3(float.Parse(_twoOffsetPosData["x"].ToString()), float.Parse(_twoOffsetPosData["y"].ToString()), float.Parse(_twoOffsetPosData["z"].ToString()));
        }
        if ((data["result"] as Hashtable).ContainsKey("twoOffsetRotate"))
        {
            Hashtable _twoOffsetRotateData = (data["result"] as Hashtable)["twoOffsetRotate"] as Hashtable;
            twoOffsetRotate = new Vector3(float.Parse(_twoOffsetRotateData["x"].ToString()), float.Parse(_twoOffsetRotateData["y"].ToString()), float.Parse(_twoOffsetRotateData["z"].ToString()));
        }


        MapManage.GetInstance().PlayAnim(
            oneUser, twoUser, oneKey, twoKey,
            oneOffsetPos, oneOffsetRotate, twoOffsetPos, twoOffsetRotate
            );
    }

    /// <summary>
    /// Handles the &lt;dropLine&gt; event: it marks the session as logged out and shows the server
    /// message. Confirming sets quitRoom to 2 and returns to scene 0.
    /// </summary>
    private void OnDropLine(Hashtable data)
    {
        Hashtable hashtable = data["result"] as Hashtable;
        NetReconnect.IsLogin = false;
        ChatSceneManager.GetSingleton().commonPopup.ShowPanel(hashtable["message"].ToString(), () =>
         {
             StaticData.quitRoom = 2;
             UnityEngine.SceneManagement.SceneManager.LoadScene(0);
         });
    }
    /// <summary>
    /// Asks the chat panel to recall message msgId, labelled with the nickname from the result.
    /// </summary>
    private void OnGetWithdrawMsg(Hashtable data)
    {
        string msgId = (data["result"] as Hashtable)["msgId"].ToString();
        string nickName = (data["result"] as Hashtable)["nickName"].ToString();
        ChatRoomPanel.GetInstance().RecallMessage(msgId, nickName);
    }


    /// <summary>
    /// A code of "401" ends handling before success is read. The null check lets replies without a
    /// code go on to the success check.
    /// </summary>
    private void OnReciveUserIconResult(Hashtable hashtable)
    {
        if (hashtable["code"] != null)
        {
            if (hashtable["code"].ToString() == "401")
            {
                return;
            }
        }

        bool success = (bool)hashtable["success"];
        if (!success)
        {
            return;
        }
        var result_data = hashtable["result"] as Hashtable;
        // The inner result has its own success field, compared as the string "0". Only in that
        // case is the reason shown, in a popup with no callback.
        if (result_data["success"].ToString() == "0")
        {
            ChatSceneManager.GetSingleton().commonPopup.ShowPanel(result_data["reason"].ToString(), null);
        }
    }
    /// <summary>
    /// A type of "0" only shows a notice. A type of "1" logs out, and confirming sets quitRoom to
    /// 1, not the 2 used by dropLine and failed login, before loading scene 0. Other types are
    /// ignored.
    /// </summary>
    private void OnRoomEndCountdown(Hashtable hashtable)
    {
        var result_data = hashtable["result"] as Hashtable;
        if (result_data["type"].ToString() == "0")
        {
            ChatSceneManager.GetSingleton().commonPopup.ShowPanel(result_data["message"].ToString(), null);
        }
        else if (result_data["type"].ToString() == "1")
        {
            NetReconnect.IsLogin = false;
            ChatSceneManager.GetSingleton().commonPopup.ShowPanel(result_data["message"].ToString(), () =>
            {
                StaticData.quitRoom = 1;
                UnityEngine.SceneManagement.SceneManager.LoadScene(0);
            });
        }
    }
    #region     SendData
    /// <summary>
    /// Sends the phone and token that OnAutoLogin writes to PlayerPrefs. The reply returns to
    /// OnAutoLogin, which then rejoins the room.
    /// </summary>
    public void SendAutoLogin()
    {
        string phone = PlayerPrefs.GetString("userPhone");
        string token = PlayerPrefs.GetString("token");
        NetMngr
           .GetSingleton()
           .Send("login/tokenLogin", new object[] { phone, token }, null);
    }
    /// <summary>
    /// 发送进入房间
    /// </summary>
    /// <param name="roomId"></param>
    public void SendGetRoomPlayerInfo(string roomId)
    {
        // The reply goes to OnGetRoomPlayerInfo, which uses isReconnect to choose the reconnect or
        // the normal path.
        NetMngr
            .GetSingleton()
            .Send("room/joinRoom", new object[] { roomId }, null);

    }
    /// <summary>
    /// 发送文本消息
    /// </summary>
    public void SendTextMsg(string content)
    {
        // The reply reaches OnSendMsg, which does nothing with it.
        NetMngr
           .GetSingleton()
           .Send("room/sendMsg", new object[] { content }, null);

    }

    /// <summary>
    /// 发送音频
    /// </summary>
    /// <param name="content"></param>
    public void SendAudioMsg(byte[] content)
    {
        Debug.Log("发送语音==>" + content);
        Debug.Log("发送语音==>" + content.Length);
        // The voice bytes travel as the third Send argument with an empty parameter array, while
        // text travels inside the array.
        NetMngr
           .GetSingleton()
           .Send("room/sendVoice", new object[] { }, content);
    }

    /// <summary>
    /// 发送退出房间
    /// </summary>
    public void SendQuitRoom()
    {
        // On a successful reply, OnSendQuitRoom loads scene 0.
        NetMngr
            .GetSingleton()
            .Send("room/quitRoom", new object[] { }, null);
    }
    /// <summary>
    /// 房间信息
    /// </summary>
    /// <param name="roomId"></param>
    public void SendGetRoomInfo(string roomId)
    {
        // The reply fills the details panel through OnGetRoomInfo.
        NetMngr
            .GetSingleton()
            .Send("room/roomInfo", new object[] { roomId }, null);
    }
    public void SendWithdrawMsg(string msgId)
    {
        // The msgId names the message to withdraw, and the reply goes to the empty
        // OnSendWithdrawMsg.
        NetMngr
            .GetSingleton()
            .Send("room/withdrawMsg", new object[] { msgId }, null);
    }

    /// <summary>
    /// 发送做出点击互动的消息
    /// </summary>
    /// <param name="id"></param>
    public void SendInteractive(string id)
    {
        // A failed reply is logged by OnSendInteraction.
        NetMngr
           .GetSingleton()
           .Send("room/clickInteractive", new object[] { id }, null);
    }

    /// <summary>
    /// 发送做出动作的消息
    /// </summary>
    /// <param name="actionId"></param>
    /// <param name="targetId"></param>
    public void SendDoAction(string actionId, string targetId)
    {
        // The parameters go in the order actionId, then targetId.
        NetMngr
           .GetSingleton()
           .Send("room/doAction", new object[] { actionId, targetId }, null);
    }
    #endregion

    /// <summary>
    /// 获取动作列表
    /// </summary>
    public void SendGetAnimList()
    {
        // The parameter 1 is sent as given, and the reply fills the ActionPicker through
        // OnGetAnimList.
        NetMngr.GetSingleton().Send("other/modelList", new object[] { 1 }, null);
    }
}
