/*
 * Drives one chat message row that shows either a text bubble or a voice clip beside the sender's
 * avatar. Awake adds the AudioSource and finds the avatar button and image, so it must run before
 * either SetInfo overload. The text overload fits the bubble to its text, wrapping at 500 units,
 * and sizes the row to match. The AudioClip overload wires the bubble button to PlayAudio.
 * PlayAudio, StopAudio, Update and the animation coroutine share isPlay, voicAniIndex and
 * m_CAniCtrl to keep playback and the three voice icons in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CreateChatInfo : MonoBehaviour
{
    public string messageId;
    public Text voiceText;

    public RawImage pic;
    private AudioClip voiceInfo;

    /// <summary>
    /// Set by PlayAudio and cleared by Update's countdown, the animation coroutine or StopAudio;
    /// while true, taps don't restart the clip.
    /// </summary>
    private bool isPlay;

    private float time;
    private float timeRecord;
    Button m_BtnHead;
    public string           m_UserRoomID;
    /// <summary>
    /// Index 0 is the bubble for others' messages and index 1 for the user's own, so at least two
    /// sprites are needed.
    /// </summary>
    public Sprite[]         m_ResImgPopBG;
    [SerializeField]
    AudioSource             m_AudoSource;
    Coroutine               m_CAniCtrl;

    System.Action<string>   m_ActPlayAudio;

    private int voicAniIndex;

    private void Awake()
    {
        m_AudoSource = gameObject.AddComponent<AudioSource>();
        m_AudoSource.loop = false;
        m_AudoSource.volume = 1;
        m_BtnHead = transform.Find("RIHead/BtnHead").GetComponent<Button>();
        pic = transform.Find("RIHead").GetComponent<RawImage>();
        m_BtnHead.onClick.AddListener(onClickHead);
    }

    void Update()
    {
        if (isPlay)
        {
            time = time - Time.deltaTime;
            if (time <= 0)
            {
                isPlay = false;
                time = timeRecord;
            }
        }
    }

    public void HeadImagePass()
    {
    }

    public void HeadImageFailed(string iconPath)
    {
    }

   public void SetInfo(string info,string userRoomId ,string messageId,string head="")
    {
        transform.Find("TextAndBG").GetComponent<Text>().text = info;
        transform.Find("TextAndBG/Text").GetComponent<Text>().text = info;
        this.messageId = messageId;
        m_UserRoomID = userRoomId;
        // The avatar texture arrives in the callback, which may run after SetInfo has returned.
        Tools.GetSingleton().LoadWWWTextureInDic(head,  t2d =>
        {
             pic.texture = t2d;
        },false);
        RectTransform rectTrans = transform.Find("TextAndBG").GetComponent<RectTransform>();
        ContentSizeFitter csf = transform.Find("TextAndBG").GetComponent<ContentSizeFitter>();

        // Forces the fitter to resize now, so sizeDelta below reflects the new text rather than
        // the previous layout.
        RefishContentSizeFitter(csf);


        const float MAX_WIDTH = 500;
        // Example: text measuring 620 wide switches the fitter to Unconstrained, pins the width at
        // 500 and refreshes again so any vertical fit is recomputed for the wrapped lines.
        if (rectTrans.sizeDelta.x >= MAX_WIDTH)
        {
            Debug.Log("超出宽度，进行折叠");
            csf.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            rectTrans.sizeDelta = new Vector2(MAX_WIDTH, rectTrans.sizeDelta.y);
            RefishContentSizeFitter(csf);
        }

       
        RectTransform meRect = GetComponent<RectTransform>();
        Vector2 size = meRect.sizeDelta;
        // Row height follows the bubble plus 50, so a 120 high bubble gives a 170 high row; width
        // is kept.
        meRect.sizeDelta = new Vector2(size.x, rectTrans.sizeDelta.y+ 50);
       

    }

    public void SetMessageIsSelfe(bool bo)
    {
        // For the user's own message the whole row is mirrored, and the text and its background
        // are flipped again so they read unmirrored on the other side.
        GetComponent<RectTransform>().localScale = new Vector3(bo ? -1f : 1f, 1, 1);
        transform.Find("TextAndBG/Text").localScale = new Vector3(bo ? -1f : 1f, 1, 1);
        transform.Find("TextAndBG/TextBG").localScale = new Vector3(bo ? -1f : 1f, 1, 1);

        transform.Find("TextAndBG/TextBG").GetComponent<Image>().sprite = m_ResImgPopBG[bo ?1:0];
    }

    public void SetMessage3DIsSelfe(bool bo)
    {
        transform.Find("TextAndBG/TextBG").GetComponent<Image>().sprite = m_ResImgPopBG[bo ? 1 : 0];
    }
    public void KB3DSetInfo(string info, string userRoomId, string messageId)
    {
        transform.Find("TextAndBG").GetComponent<Text>().text = info;
        transform.Find("TextAndBG/Text").GetComponent<Text>().text = info;
        this.messageId = messageId;
        m_UserRoomID = userRoomId;
    }

    public void SetInfo(AudioClip info, string userRoomId, string messageId, string head = "")
    {
        voiceInfo = info;
        this.messageId = messageId;
        m_UserRoomID = userRoomId;
        Tools.GetSingleton().LoadWWWTextureInDic(head, t2d =>
        {
            pic.texture = t2d;
        },false);
        // Shows whole seconds followed by two apostrophes, so a 3.7 second clip reads 3''.
        voiceText.text = Mathf.FloorToInt(info.length).ToString() + "''";
        time = info.length;
        timeRecord = info.length;
        // Clearing listeners first keeps a reused row from calling PlayAudio more than once per
        // tap.
        transform.Find("TextAndBG/TextBG").GetComponent<Button>().onClick.RemoveAllListeners();
        transform.Find("TextAndBG/TextBG").GetComponent<Button>().onClick.AddListener(PlayAudio);

        voicAniIndex = -1;
       VoiceAni(voicAniIndex);
    }
    public void AddPlayAudioCallback(System.Action<string> playAudioAct)
    {
        m_ActPlayAudio = playAudioAct;
    }

    /// <summary>
    /// 播放音频
    /// </summary>
    public void PlayAudio()
    {
        Debug.Log("startPlay");
        if (isPlay == false)
        {
            isPlay = true;
            Debug.Log("startPlay2");
            transform.GetChild(1).GetChild(3).gameObject.SetActive(false);
            m_AudoSource.clip = voiceInfo;
            m_AudoSource.Play();
            // Needs a clip from the AudioClip overload of SetInfo, since voiceInfo.length is read;
            // the handle lets StopAudio end the animation early.
            m_CAniCtrl = StartCoroutine(IEPlayVoiceAni(voiceInfo.length));
        }
        // The callback fires on every tap, including taps while the clip is already playing.
        m_ActPlayAudio?.Invoke(messageId);
    }
    /// <summary>
    /// 停止音频
    /// </summary>
    public void StopAudio()
    {
        // Returns early when no clip was ever assigned; otherwise resets playback, countdown and
        // icons to idle.
        if (m_AudoSource.clip == null) return;
        m_AudoSource.Stop();
        isPlay = false;
        time = timeRecord;
        if (m_CAniCtrl != null)
        {
            StopCoroutine(m_CAniCtrl);
            m_CAniCtrl = null;
        }
        voicAniIndex = -1;
        VoiceAni(voicAniIndex);
    }

    public void RegisterRecallEvent()
    {
        // Assigning replaces any earlier long-press handler; messageId is read when the popup is
        // confirmed, not when this is registered.
        transform.Find("TextAndBG/TextBG").GetComponent<OnButtonPressed>().firstLongTouchEnterEvent = () =>
        {
            ChatSceneManager.GetSingleton().confirmPopup.ShowPopup("确定撤回选中的消息？",()=>
            {
                ChatSceneNetManager.GetInstance().SendWithdrawMsg(messageId);
            });
        };
    }



    private void RefishContentSizeFitter(ContentSizeFitter csf)
    {
        csf.SetLayoutHorizontal();
        csf.SetLayoutVertical();
    }

    private void onClickHead()
    {
        Debug.Log("点击头像" + m_UserRoomID);
        if (m_UserRoomID== StaticData.userId)
        {
            Debug.Log("点击自己头像不做处理" + m_UserRoomID);
            return;
        }
        ChatSceneManager.GetSingleton().m_UserDisplayView.ShowView(new GameObject[2]
        {
            ChatSceneManager.GetSingleton().m_ChatRoomPanel.gameObject,
            GameObject.Find("Canvas/ScnenFollow")
   
        },m_UserRoomID, 0);
    }

    //频率刷新
    void VoiceAni(int index)
    {
        // A negative index lights all three icons; otherwise index % 3 picks how many are lit, so
        // 4 gives 1 and lights icons 1 and 2.
        if(index < 0)
        {
            index = 2;
        }
        GameObject[] arrllVoiceIcon =
        {
            transform.Find("TextAndBG/VoiceIcon/1").gameObject,
            transform.Find("TextAndBG/VoiceIcon/2").gameObject,
            transform.Find("TextAndBG/VoiceIcon/3").gameObject
        };
        index = index % 3;
        for (int i = 0; i < arrllVoiceIcon.Length; i++)
        {
            arrllVoiceIcon[i].SetActive(i <= index);
        }
    }
    /// <summary>
    /// 播放音频频率动画
    /// </summary>
    IEnumerator IEPlayVoiceAni(float t)
    {
        float nowtiem = 0f;
        float step = 0.3f;
        // For a 1 second clip the loop steps at 0.3, 0.6, 0.9 and 1.2 seconds, so the icons can
        // run up to 0.3 seconds past the clip before resetting.
        while (nowtiem < t)
        {

            yield return new WaitForSeconds(step);
            nowtiem += step;
            voicAniIndex++;
            VoiceAni(voicAniIndex);
        }
        voicAniIndex = -1;
        VoiceAni(voicAniIndex);
        isPlay = false;
    }
}
