/*
 * Drives the chat room screen. Init looks up the child UI and prefabs, wires the buttons, the drag
 * handle and the hold-to-talk button, and asks the server for room info. Outgoing text and voice
 * go through ChatSceneNetManager. Incoming messages are built from prefabs under the scroll
 * content, kept in infoList (capped at 100) and sized by TextFieldUpdate. Voice recording is
 * driven by the m_TogVoice toggle: press and release set it, its change event starts or stops
 * MicroPhoneInput, and Update counts the seconds and ends the recording at the limit. The chat box
 * height moves among three sizes, tracked in chatBoxState.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;
using UnityEngine.Networking;

public class ChatRoomPanel : MonoBehaviour
{
    public bool m_GUI;

    /// <summary>
    /// Avatar sprites that GetPlayerPic looks up with a 1-based index.
    /// </summary>
    public List<Sprite> PlayerPic;
    [SerializeField]
    private GameObject infoPrefabs; //创建文字的预案

    [SerializeField]
    private GameObject infoVoicePrefabs; //创建语音的预案

    [SerializeField]
    private GameObject infoPrefabs3D;    //创建文字的预案

    [SerializeField]
    private GameObject infoContent;     //聊天消息内容框

    [SerializeField]
    private InputField m_IputMessgBox;    //输入框
    public int sceneId;
    public int roomPlayerId;
    /// <summary>
    /// Message bubbles in arrival order, oldest first. The list is created on the first message and
    /// holds at most 100. Recall and system lines are never added to it.
    /// </summary>
    private List<GameObject> infoList;
    /// <summary>
    /// Set only by Init, so GetInstance returns null until Init has run, and a later Init on
    /// another panel replaces it.
    /// </summary>
    private static ChatRoomPanel _instance;

    [SerializeField]
    private ScrollRect m_SRShowTextField;  //聊天框
    [SerializeField]
    private Toggle m_TogVoice; 
    /// <summary>
    /// Seconds since recording started. StartRecordVoice resets it and Update grows it while the
    /// toggle is on.
    /// </summary>
    private float timeVoice = 0;//录音记录时间
    private float voiceRecordMinTime = 1; //语音限制最少长度
    private float voiceRecordMaxTime = 30;//语音限制最大长度
    private InputField inputField;
    private MicroPhoneInput phoneInput;
    [SerializeField]
    private Button m_BtnBack;  //返回按钮
    [SerializeField]
    private Button m_BtnCamera;  //相机按钮
    [SerializeField]
    private Button m_BtnRooInfo;  //房间信息按钮

    private Image controlBtnImg;  //更改状态按钮的Img

    private Image progressBar;//进度条
    private GameObject progressBarObject;//进度条管理

    [SerializeField] private MouseDragUpOrDown m_MouseCtrl; //鼠标管理
    private Button dragBtn; //鼠标管理按钮

    private RectTransform m_content;  //聊天框体
    public string playerName = "";
    /// <summary>
    /// Chat box size state: 1 is 152 high, 2 is 537, 3 is tall. It starts at 2. OnChangeChatBox
    /// keeps it within 1 to 3, while OnClickChangeChatBox cycles it and stores 0 after its third
    /// step.
    /// </summary>
    private int chatBoxState = 2;
    TouchScreenKeyboard keyboard;

    private InteractionPos[] posList;

    public void Init()
    {
        _instance = this;

        // The keyboard handle is opened and hidden at once so that Update can poll its status for
        // Done, which is what sends the typed text.
        this.keyboard = TouchScreenKeyboard.Open("");
        this.keyboard.active = false;
        //找到实例化的预制体
        infoPrefabs = Resources.Load<GameObject>("Prefabs/ChatScene/TalkInfo");
        infoVoicePrefabs = Resources.Load<GameObject>("Prefabs/ChatScene/VoiceInfo");
        infoPrefabs3D = Resources.Load<GameObject>("Prefabs/ChatScene/TalkInfo3D");

        infoContent = transform.Find("content/ShowTextField/Viewport/Content").gameObject; //实例化预制体的父类

        m_SRShowTextField = transform.Find("content/ShowTextField").GetComponent<ScrollRect>();
        m_TogVoice = transform.Find("content/InputField/TogVoice").GetComponent<Toggle>();

        inputField = transform.Find("content/InputField/InputField").GetComponent<InputField>();
        // The hold-to-talk button reports pointer down and pointer up through EventTrigger. Both
        // handlers only set the toggle, and the toggle's change event does the recording work.
        EventTrigger VoiceBtnEventTrigger = transform.Find("content/InputField/TogVoice/BtnVoice").GetComponent<EventTrigger>();//录音按钮用instance获取方式无效
        Tools.GetSingleton().AddEventTriggerEvent(OnClickSendVlueDown, EventTriggerType.PointerDown, VoiceBtnEventTrigger);
        Tools.GetSingleton().AddEventTriggerEvent(OnClickSendVlueUp, EventTriggerType.PointerUp, VoiceBtnEventTrigger);
        phoneInput = base.GetComponent<MicroPhoneInput>();
        m_TogVoice.onValueChanged.AddListener(ToggleVlueChange);

        m_BtnBack = transform.Find("BoxTop/BtnReturn").GetComponent<Button>();
        m_BtnCamera = transform.Find("BoxTop/BtnCamera").GetComponent<Button>();
        m_BtnRooInfo = transform.Find("BoxTop/BtnMore").GetComponent<Button>();

        controlBtnImg = transform.Find("content/ControlBtn/Img").GetComponent<Image>();
        m_content = transform.Find("content").GetComponent<RectTransform>();
        m_IputMessgBox = transform.Find("content/InputField/InputField").GetComponent<InputField>();
        progressBarObject = transform.Find("BoxTop/ProgressBar").gameObject;
        progressBar = transform.Find("BoxTop/ProgressBar/Image").GetComponent<Image>();

        //给对应的固定按钮添加拖拽功能
        m_MouseCtrl = transform.Find("content/ControlBtn").gameObject.AddComponent<MouseDragUpOrDown>();
        dragBtn = transform.Find("content/ControlBtn").GetComponent<Button>();
        dragBtn.onClick.AddListener(OnClickChatBox);
        m_MouseCtrl.AddMousMoveListener(() => { OnChangeChatBox(true); }, () => { OnChangeChatBox(false); });

        m_BtnBack.onClick.AddListener(ReturnMainScene);
        m_BtnCamera.onClick.AddListener(OnClickCamera);
        m_BtnRooInfo.onClick.AddListener(OnClickRoomInfo);
        // Requests the current room's info as soon as the panel is set up.
        GetRoomInfo();
    }

    public void MapLoadComplete()
    {
        progressBarObject.SetActive(false);
    }
    /// <summary>
    /// Takes a fill value from 0 to 1 for the load bar and hides the bar once the value reaches 1.
    /// </summary>
    public void MapLoading(float f)
    {
        progressBar.fillAmount = f;

        if (f == 1)
        {
            MapLoadComplete();
        }
    }
    /// <summary>
    /// 获取实例
    /// </summary>
    /// <returns></returns>
    public static ChatRoomPanel GetInstance()
    {
        return _instance;
    }

    private void Update()
    {
        // While the toggle is on, the counter grows each frame and the label shows whole seconds.
        // Past 30 seconds the toggle is switched off, which fires ToggleVlueChange(false) and so
        // stops and sends the clip.
        if (m_TogVoice.isOn)
        {
            timeVoice += Time.deltaTime;
            inputField.transform.Find("Image").gameObject.SetActive(true);  //是否显示录音中图标
            UpdateRecordVoice(timeVoice);

            if (timeVoice > voiceRecordMaxTime)
            {
                m_TogVoice.isOn = false;//录音 到达最长时间时 录音结束
            }
        }
        else
        {
            inputField.transform.Find("Image").gameObject.SetActive(false);
        }

        // Sends the trimmed input once the touch keyboard reports Done and the field holds
        // non-blank text. The field is then cleared so the next frame does not send it again.
        if (this.keyboard.status != TouchScreenKeyboard.Status.Visible
            && !string.IsNullOrEmpty(m_IputMessgBox.text.Trim())
            && this.keyboard.status == TouchScreenKeyboard.Status.Done)
        {
            //需要在键盘完成输入之后调用
            SendTalkMeassage(m_IputMessgBox.text.Trim());
            m_IputMessgBox.text = "";
        }
    }

    /// <summary>
    /// Finds the first listed message with msgId, removes it from infoList, puts a recall line
    /// naming userId in its place and destroys the original. Returns false when nothing matches,
    /// including before any message has arrived.
    /// </summary>
    public bool RecallMessage(string msgId, string userId)
    {
        bool isSuccess = false;
        for (int i = 0; infoList != null && i < infoList.Count; i++)
        {
            GameObject item = infoList[i];
            string infoMsgId = item.GetComponent<CreateChatInfo>().messageId;
            if (msgId == infoMsgId)
            {
                isSuccess = true;
                infoList.Remove(item);
                GameObject divedeline = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/ChatScene/WithDrawMessage"), item.transform.parent);
                Text textName = divedeline.transform.Find("Text/TextName").GetComponent<Text>();
                textName.SetTextWithEllipsis( userId);
                divedeline.transform.Find("Text").GetComponent<Text>().text = textName.text + " 撤回了一条消息";
                // The divider is created as the last child, so it is moved into the recalled
                // item's slot before that item is destroyed.
                divedeline.transform.SetSiblingIndex(item.transform.GetSiblingIndex());
                GameObject.Destroy(item);
                TextFieldUpdate();
                break;
            }
        }
        return isSuccess;
    }

    public void ReturnMainScene()
    {
        // Sets StaticData.quitRoom to 1 before asking the server to leave, then clears the cached
        // downloaded textures.
        StaticData.quitRoom = 1;
        ChatSceneNetManager.GetInstance().SendQuitRoom();
        Tools.GetSingleton().ClearWWWTextureBuff();
    }

    private void OnClickCamera()
    {
        ChatSceneManager.GetSingleton().m_CameraPanel.ShowView();
        NetMngr.GetSingleton().Send("other/buriedPoint", new object[] { BuriedPointEnum.room_room_photo_button.ToString() });
        TalkingDataPlugin.TrackEventWithLabel("打开虚拟相机", "房间页面");
        Debug.LogError("点击相机");
    }

    private void OnClickRoomInfo()
    {
        // Without a room id, nothing is requested and the details panel is not shown.
        if (StaticData.chatRoomId == "") return;
        ChatSceneNetManager.GetInstance().SendGetRoomInfo(StaticData.chatRoomId);
        Debug.LogError("房间信息");
        ChatSceneManager.GetSingleton().m_ChatRoomDetailsPanel.ShowPanel();
    }

    private void GetRoomInfo()
    {
        ChatSceneNetManager.GetInstance().SendGetRoomInfo(StaticData.chatRoomId);
    }

    public void OnClickSendVlueDown(BaseEventData eventData)
    {
        Debug.Log("按下录音");
        m_TogVoice.isOn = true;
    }

    public void OnClickSendVlueUp(BaseEventData eventData)
    {
        Debug.Log("松开录音");
        m_TogVoice.isOn = false;
    }

    /// <summary>
    /// Each call steps the box. From 2 it goes to 3, which sets height 152 and stores 0, so the
    /// next calls give 1 (537) and then 2 (tall). The tall height uses integer math: on 1080×1920,
    /// 750*1920/1080 = 1333, minus 150 gives 1183. Each tween takes one second.
    /// </summary>
    public void OnClickChangeChatBox()
    {
        chatBoxState++;
        switch (chatBoxState)
        {
            case 1:
                m_content.GetComponent<RectTransform>().DOSizeDelta(new Vector2(m_content.GetComponent<RectTransform>().sizeDelta.x, 537), 1);

                break;
            case 2:
                float hight = 750 * Screen.height / Screen.width;
                m_content.GetComponent<RectTransform>().DOSizeDelta(new Vector2(m_content.GetComponent<RectTransform>().sizeDelta.x, hight - 150), 1);

                break;
            case 3:
                m_content.GetComponent<RectTransform>().DOSizeDelta(new Vector2(m_content.GetComponent<RectTransform>().sizeDelta.x, 152), 1);
                chatBoxState = 0;

                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Steps one size up or down and clamps to 1..3, so dragging past either end re-applies the end
    /// size. The tall size is 750/width*height*0.88, about 1173 on 1080×1920. The handle sprite
    /// changes with each state.
    /// </summary>
    private void OnChangeChatBox(bool isUp)
    {
        Debug.Log("MoveType"+isUp);
        chatBoxState += isUp? 1 : -1;
        Debug.Log("MoveVule"+ chatBoxState);
        chatBoxState = Mathf.Clamp(chatBoxState,1,3);
        Debug.Log("MoveClamp" + chatBoxState);

        switch (chatBoxState)
        {
            case 1:
                m_content.GetComponent<RectTransform>().DOSizeDelta(new Vector2(m_content.GetComponent<RectTransform>().sizeDelta.x, 152), 0.5f);
                controlBtnImg.sprite = Resources.Load<Sprite>("SceneUI/ChatRoom/button_up");
                controlBtnImg.SetNativeSize();
                break;
            case 2:
                m_content.GetComponent<RectTransform>().DOSizeDelta(new Vector2(m_content.GetComponent<RectTransform>().sizeDelta.x, 537), 0.5f);
                controlBtnImg.sprite = Resources.Load<Sprite>("SceneUI/ChatRoom/button_sf");
                controlBtnImg.SetNativeSize();
                break;
            case 3:
                m_content.GetComponent<RectTransform>().DOSizeDelta(new Vector2(m_content.GetComponent<RectTransform>().sizeDelta.x, 750f / Screen.width * Screen.height * 0.88f), 0.5f);
                controlBtnImg.sprite = Resources.Load<Sprite>("SceneUI/ChatRoom/button_down");
                controlBtnImg.SetNativeSize();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// A tap returns the box to the medium height of 537 unless it is already there.
    /// </summary>
    private void OnClickChatBox()
    {
        if (chatBoxState == 2) return;

        chatBoxState = 2;
        m_content.GetComponent<RectTransform>().DOSizeDelta(new Vector2(m_content.GetComponent<RectTransform>().sizeDelta.x, 537), 0.5f);
        controlBtnImg.sprite = Resources.Load<Sprite>("SceneUI/ChatRoom/button_sf");
        controlBtnImg.SetNativeSize();
    }

    public void ToggleVlueChange(bool isChange)
    {
        if (isChange)
        {
            StartRecordVoice();
        }

        else
        {
            StopRecordVoice();
        }
    }

    /// <summary>
    /// Resets the counter, starts the microphone and swaps the input field's text for the recording
    /// indicator. Disabling the field blocks typing during recording.
    /// </summary>
    private void StartRecordVoice()
    {
        timeVoice = 0;
        phoneInput.StartRecord();
        Debug.Log("StartRecordVoice");
        inputField.enabled = false;
        inputField.transform.Find("Image").gameObject.SetActive(true);  //是否显示录音中图标
        inputField.transform.Find("Placeholder").gameObject.SetActive(false);  //显示未录音文字
        inputField.transform.Find("Text").gameObject.SetActive(false);  //显示未录音文字
    }

    private void UpdateRecordVoice(float time)
    {

        inputField.transform.Find("Image/Text").GetComponent<Text>().text = "正在录音:" + Mathf.FloorToInt(time) + " S";
    }

    /// <summary>
    /// Undoes StartRecordVoice's UI changes first, so the field comes back even when the clip is
    /// dropped. A long enough clip is taken from StopRecord and passed to SendVoiceMessage, which
    /// ignores null.
    /// </summary>
    private void StopRecordVoice()
    {
        inputField.enabled = true;
        inputField.transform.Find("Image").gameObject.SetActive(false);  //是否显示录音中图标
        inputField.transform.Find("Placeholder").gameObject.SetActive(true);  //显示未录音文字
        inputField.transform.Find("Text").gameObject.SetActive(true);  //显示未录音文字
        // Recordings shorter than voiceRecordMinTime are stopped and dropped, and timeVoice is not
        // reset here.
        if (timeVoice < voiceRecordMinTime)
        {
            Debug.LogWarning("语音过短");
            phoneInput.StopRecord();
            return;
        }
        Debug.Log("StopRecordVoice");
        byte[] clip = phoneInput.StopRecord();
        timeVoice = 0;
        SendVoiceMessage(clip);
    }

    public Sprite GetPlayerPic(int index)
    {
        // Index is 1-based: index n returns PlayerPic[n-1]; past Count gives null. Index 0 or
        // below throws.
        if (index > PlayerPic.Count) return null;
        else return PlayerPic[index-1];
    }

    /// <summary>
    /// Builds a text bubble under the scroll content. Own messages are mirrored with an x scale of
    /// -1 so they sit on the other side, and they get a press handler and the recall hook. When an
    /// add makes 101 entries, the oldest is destroyed before the content is resized.
    /// </summary>
    public void DisplayTalkMessage(string info, bool isSelf, string infoNumber, string userRoomId ,string head)
    {
        //在场景中实例化预制体
        GameObject TextGo = GameObject.Instantiate(infoPrefabs);

        TextGo.GetComponent<CreateChatInfo>().SetMessageIsSelfe(isSelf);
        if (isSelf)
        {
            TextGo.transform.Find("TextAndBG/TextBG").gameObject.AddComponent<OnButtonPressed>(); 
            TextGo.GetComponent<CreateChatInfo>().RegisterRecallEvent();
        }

        TextGo.transform.SetParent(infoContent.transform);  //预制体的爹
        TextGo.transform.localScale = isSelf ? new Vector3(-1, 1, 1) : Vector3.one;  //预制体的大小

        TextGo.GetComponent<CreateChatInfo>().SetInfo(info, userRoomId, infoNumber , head);

        if (infoList == null)
        {
            infoList = new List<GameObject>();
        }
        infoList.Add(TextGo);
        if (infoList.Count > 100)
        {
            GameObject item = infoList[0];
            infoList.Remove(item);
            GameObject.Destroy(item);
        }

        TextFieldUpdate();
    }

    /// <summary>
    /// Creates the 3D bubble in a coroutine and hands it to act one frame later. The object is not
    /// parented here, so act decides where it goes.
    /// </summary>
    public void KB3DDisplayTalkMessage(string info, bool isSelf, string infoNumber, string userRoomId, System.Action<GameObject> act)
    {
        StartCoroutine(SceneCreatChatInfo(info, isSelf, infoNumber, userRoomId ,act));
    }

    private IEnumerator SceneCreatChatInfo(string info, bool isSelf, string infoNumber, string userRoomId, System.Action < GameObject > act)
    {
        GameObject go = Instantiate(infoPrefabs3D);
        go.GetComponent<CreateChatInfo>().KB3DSetInfo(info, userRoomId, infoNumber);
        go.GetComponent<CreateChatInfo>().SetMessage3DIsSelfe(isSelf);

        // Waits one frame before act receives the object.
        yield return null;

        act?.Invoke(go);

        yield break;
    }

    /// <summary>
    /// Uses the same layout as text bubbles, but on own messages the duration text gets its own -1
    /// x scale, so the double flip keeps it readable.
    /// </summary>
    public void DisplayVoiceMessage(AudioClip clip, bool isSelf, string infoNumber, string userRoomId, string userHead)
    {
        GameObject go = GameObject.Instantiate(infoVoicePrefabs);

        if (isSelf)
        {
            go.transform.Find("TextAndBG/TextBG").gameObject.AddComponent<OnButtonPressed>();
            go.GetComponent<CreateChatInfo>().RegisterRecallEvent();
        }
        // Every voice message stops the other clips when it plays.
        go.GetComponent<CreateChatInfo>().AddPlayAudioCallback(StopOtherAudio);
        go.transform.SetParent(infoContent.transform);
        go.transform.localScale = isSelf ? new Vector3(-1, 1, 1) : Vector3.one;
        go.transform.Find("TextAndBG/Text").localScale = isSelf ? new Vector3(-1, 1, 1) : Vector3.one; //语音时长文字不翻转

        go.GetComponent<CreateChatInfo>().SetInfo(clip, userRoomId, infoNumber, userHead);

        if (infoList == null)
        {
            infoList = new List<GameObject>();
        }
        infoList.Add(go);
        if (infoList.Count > 100)
        {
            GameObject item = infoList[0];
            infoList.Remove(item);
            GameObject.Destroy(item);
        }
        TextFieldUpdate();

    }

    /// <summary>
    /// Adds a line with the name followed by the message. Like recall lines, it is not put in
    /// infoList, so the 100 cap never removes it, though its height still counts in
    /// TextFieldUpdate.
    /// </summary>
    public void DisplaySystemMessage(string userId, string message)
    {
        GameObject divedeline = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/ChatScene/WithDrawMessage"), infoContent.transform);
        Text textName = divedeline.transform.Find("Text/TextName").GetComponent<Text>();
        textName.SetTextWithEllipsis(userId);
        divedeline.transform.Find("Text").GetComponent<Text>().text = textName.text + " " + message;

        TextFieldUpdate();
    }

    /// <summary>
    /// Stops every listed message whose id differs from msgID, text bubbles included.
    /// </summary>
    private void StopOtherAudio(string msgID)
    {
        for (int i = 0; i < infoList.Count; i++)
        {
            var audio = infoList[i].GetComponent<CreateChatInfo>();
            if (audio.messageId != msgID)
            {
                audio.StopAudio();
            }
        }
    }

    /// <summary>
    /// Grows the content to the children's total height, and shrinks it to that total only when the
    /// current height is above 560. With height 400 and children totalling 300 it stays 400; with
    /// 800 and 700 it becomes 700. If the view was within 5% of the bottom, it is pinned to the
    /// bottom.
    /// </summary>
    private void TextFieldUpdate()
    {
        Vector2 fieldSize = m_SRShowTextField.transform.Find("Viewport/Content").GetComponent<RectTransform>().sizeDelta;

        Transform chatInfoTr = m_SRShowTextField.transform.Find("Viewport/Content");
        float chatY = GetChildHightSum(chatInfoTr);

        m_SRShowTextField.transform.Find("Viewport/Content").GetComponent<RectTransform>().sizeDelta = new Vector2(fieldSize.x, chatY > fieldSize.y ? chatY : fieldSize.y > 560 ? chatY : fieldSize.y);
        if (m_SRShowTextField.verticalNormalizedPosition < 0.05f)
        {
            m_SRShowTextField.verticalNormalizedPosition = 0;
        }
    }

    /// <summary>
    /// Sums the heights of all children. GetChild past the end throws, and the catch ends the
    /// loop.
    /// </summary>
    private float GetChildHightSum(Transform tr)
    {
        float sumHight = 0;
        for (int i = 0; i < tr.childCount; i++)
        {
            try
            {
                if (tr.GetChild(i)) sumHight += tr.GetChild(i).GetComponent<RectTransform>().sizeDelta.y;
            }
            catch
            {
                break;
            }

        }

        return sumHight;
    }

    /// <summary>
    /// A null clip is dropped. Otherwise a tracking point and event are sent and the bytes go to
    /// ChatSceneNetManager.
    /// </summary>
    public void SendVoiceMessage(byte[] info)
    {
        if (info == null) { Debug.LogWarning("发送的语音为空"); return; }

        NetMngr.GetSingleton().Send("other/buriedPoint", new object[] { BuriedPointEnum.room_room_voice.ToString() });
        TalkingDataPlugin.TrackEvent("发送语音");
        ChatSceneNetManager.GetInstance().SendAudioMsg(info);
    }

    /// <summary>
    /// Blank or whitespace-only text is dropped. The text passed on is not trimmed here, though
    /// Update trims it before calling.
    /// </summary>
    public void SendTalkMeassage(string info)
    {
        if (string.IsNullOrEmpty(info.Trim())) { Debug.LogWarning("发送的信息为空"); return; }

        NetMngr.GetSingleton().Send("other/buriedPoint", new object[] { BuriedPointEnum.room_room_input.ToString() });
        TalkingDataPlugin.TrackEvent("发送文字");
        ChatSceneNetManager.GetInstance().SendTextMsg(info);
    }

    public void PlayAudio(AudioClip clip)
    {
        Debug.Log("Playing");
        SoundManager.GetSingleton().PlaySound(clip, false, 1, true);
    }

    /// <summary>
    /// The back key closes the action picker when it is open; otherwise it leaves the room.
    /// </summary>
    public void ViewBackKey()
    {
        if (ChatSceneManager.GetSingleton().m_ActionPicker.gameObject.activeSelf)
        {
            ChatSceneManager.GetSingleton().m_ActionPicker.ViewBackKey();
            return;
        }

        ReturnMainScene();
    }

    private void OnMouseDown()
    {
        Debug.Log("点击啪啪啪啪");
    }
}
