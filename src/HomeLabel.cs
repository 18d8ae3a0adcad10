/*
 * One room entry in the home list. Init caches its child objects and wires the click, and it must
 * run before SetData, which fills the texts, icon and room identifiers. ShowAnim slides the card
 * in from alternating sides. A click sends an analytics event, stores the room id, key and image
 * in StaticData, and loads ChatScene.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class HomeLabel : MonoBehaviour
{
    [SerializeField] private Sprite[] sprites;
    [HideInInspector] public Button button;
    [HideInInspector] public Text title;
    [HideInInspector] public Text introduce;
    [HideInInspector] public Text friends;
    [HideInInspector] public Text peoples;
    [HideInInspector] public string key;
    public bool isHaveData;

    //为了进入聊天室后调用动画后续逻辑
    private string sceneImg;

    public int Index {get; private set;}
    private Image bg;
    private GIFHead.GIFHead gifIcon;

    private Transform m_transform;
    public string id;

    private Transform bgTransform;
    private GameObject header;
    private GameObject label;
    public void Init()
    {
        m_transform = transform;
        bgTransform = m_transform.Find("BG");
        label = bgTransform.gameObject;
        bg = m_transform.Find("BG").GetComponent<Image>();
        button = m_transform.Find("BG").GetComponent<Button>();
        gifIcon = m_transform.Find("BG/GIFHead").GetComponent<GIFHead.GIFHead>();
        title = m_transform.Find("BG/Title").GetComponent<Text>();
        introduce = m_transform.Find("BG/Introduce").GetComponent<Text>();
        friends = m_transform.Find("BG/Friend").GetComponent<Text>();
        peoples = m_transform.Find("BG/NumberOfPeople/Text").GetComponent<Text>();
        header = m_transform.Find("Header").gameObject;

        button.onClick.RemoveAllListeners();

        button.onClick.AddListener(OnClickLabel);
    }

    public void PlayGif()
    {
        if (gifIcon!=null)
        {
            gifIcon.PlayGif();
        }
    }

    public void HideAll()
    {
        label.SetActive(false);
        header.SetActive(false);
    }

    public void ShowHeader()
    {
        label.SetActive(false);
        header.SetActive(true);
    }
    
    public void ShowLabel()
    {
        label.SetActive(true);
        header.SetActive(false);
    }

    //assertbundle到本地后
    //后面统一背景
    public void SetData(int index, string[] iconPath, string title, string introduce, string friends,
        string peoples,string id,string key,string sceneImg,int fps=24)
    {
        Index = index;

        // Backgrounds cycle through sprites, e.g. five sprites and index 7 give sprite 2.
        this.bg.sprite = sprites[index % sprites.Length];
        gifIcon.Init();
        // The icon animates only when more than one path is given.
        gifIcon.SetInfo(iconPath.Length>1,iconPath,fps);

        this.title.text = title;
        TextExtension.SetTextWithEllipsis(this.introduce, introduce);

        // A count of "0" clears the friends line instead of showing zero.
        if (friends == "0")
        {
            this.friends.text = "";
        }
        else
        {
            this.friends.text = "在线好友" + friends + "人";
        }
        
        // peoples must contain "/": the part before it is shown in white, and a value without one
        // throws on temp[1].
        string[] temp = peoples.Split('/');
        this.peoples.text = "<color=#fff>" + temp[0] + "</color>/" + temp[1];
        
        this.key = key;
        this.id = id;
        this.sceneImg = sceneImg;
    }

    public void ShowAnim(Action callback=null)
    {
        // Even indices start at -375 and odd ones at 1125; both slide to 375 over one second.
        if (Index % 2 == 0)
        {
            bgTransform.localPosition = new Vector3(-375, bgTransform.localPosition.y, bgTransform.localPosition.z);
        }
        else
        {
            bgTransform.localPosition = new Vector3(1125, bgTransform.localPosition.y, bgTransform.localPosition.z);
        }
        
        bgTransform.DOLocalMoveX(375, 1.0f)
            .SetEase(Ease.OutCubic)
            .OnComplete(()=>
            {
                callback?.Invoke();
            });
    }

    private void OnClickLabel()
    {
        //词典 房间ID、账户ID、时间
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("房间Id", id);
        data.Add("账户Id", StaticData.userId);
        data.Add("时间", DateTime.Now.ToString());
        TalkingDataPlugin.TrackEventWithParameters("进入房间", "房间列表页面", data);
        
        Debug.Log("id = " + id + "key = " + key);
        // These values are stored in StaticData before ChatScene is loaded, so they are available
        // to it.
        StaticData.chatRoomId = id;
        StaticData.sceneName = key;
        StaticData.sceneImg = sceneImg;
        SceneManager.LoadScene("ChatScene");
    }
}
