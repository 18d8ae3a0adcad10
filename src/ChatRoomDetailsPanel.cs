/*
 * Shows a chat room's details: name, introduction, member count, a background image, a scrolling
 * banner strip and a list of member heads. Init must run first; it caches child references, hooks
 * the back button, gives the scroll view FlipPageCallBack to fill its cells, and hides the panel.
 * SetData fills everything from a server hashtable, loading images asynchronously into imgList and
 * updating a cell already on screen when its texture arrives. ShowPanel reactivates the panel and
 * slides its two halves in, and follow results reach the member heads through SendUserFollorw.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using CircularScrollView;
public class ChatRoomDetailsPanel : MonoBehaviour {

    [SerializeField]
    private GameObject userHead;
    private Transform chatRoomDetailsPanel;

    private Transform imgBG;

    private Transform bottomDetails;

    private Button btnBack;

    private Text txtChatRoomName;

    private Text txtIntroduction;

    private Text txtRoomNumberCount;

    private Transform headContent;

    /// <summary>
    /// One entry per user from the last SetData call; null until then, which SendUserFollorw
    /// checks.
    /// </summary>
    private GameObjectPeople[] heads;

    private ChatRoomScrollView ChatRoomScroll;

    private Transform content;

    /// <summary>
    /// Banner textures in server order; an entry stays null until its download calls back.
    /// </summary>
    private Texture[] imgList;
    /// <summary>
    /// 初始化
    /// </summary>
    public void Init() {
        chatRoomDetailsPanel = transform;
        imgBG = chatRoomDetailsPanel.Find("ImgBG");
        bottomDetails = chatRoomDetailsPanel.Find("BottomDetails");
        btnBack = chatRoomDetailsPanel.Find("TopDetails/BtnBack").GetComponent<Button>();
        btnBack.onClick.AddListener(HidePanel);
        txtChatRoomName = transform.Find("BottomDetails/ChatRoomName").GetComponent<Text>();
        txtIntroduction = transform.Find("BottomDetails/IntroductionContent").GetComponent<Text>();
        txtRoomNumberCount = transform.Find("BottomDetails/RoomNumberCount").GetComponent<Text>();
        ChatRoomScroll = transform.Find("BottomDetails/ScrollView").GetComponent<ChatRoomScrollView>();
        ChatRoomScroll.Init(FlipPageCallBack);
        content = transform.Find("BottomDetails/ScrollView/Content");
        headContent = transform.Find("BottomDetails/HeadPanel/View/PeopleInformation");
        gameObject.SetActive(false);
    }
    /// <summary>
    /// 滑动显示图片
    /// </summary>
    /// <param name="cell"></param>
    /// <param name="index"></param>
    private void FlipPageCallBack(GameObject cell, int index)
    {
        // The scroll view's index is treated as one-based here: index 1 shows imgList[0]. A
        // texture that is still loading is null and is filled in later by SetData's callback.
        cell.transform.Find("RawImage").GetComponent<RawImage>().texture = imgList[index - 1];
    }
    /// <summary>
    /// 显示面板
    /// </summary>
    public void ShowPanel() {
        gameObject.SetActive(true);
        ShowAnimation();
    }
    /// <summary>
    /// 刷新关注
    /// </summary>
    /// <param name="hashtable"></param>
    public void SendUserFollorw(Hashtable hashtable)
    {
        if(heads == null)
        {
            return;
        }
        for (int i = 0; i < heads.Length; i++)
        {
            // Every head gets the result, and each one decides for itself whether it is the
            // target.
            if (heads[i] != null)
                heads[i].SendFollowUserCallback(hashtable);
        }
    }
    /// <summary>
    /// 设置数据
    /// </summary>
    /// <param name="hashtable"></param>
    public void SetData(Hashtable hashtable) {
        txtChatRoomName.text = hashtable["name"].ToString();
        // The chat room panel's top title shows the same name.
        transform.Find("/Canvas/ChatRoomPanel/BoxTop/Title").GetComponent<Text>().text = hashtable["name"].ToString();
        if (hashtable["info"] == null)
        {
            txtIntroduction.text = "";
        }else
            txtIntroduction.text = hashtable["info"].ToString();

        txtRoomNumberCount.text = hashtable["number"].ToString();

        Tools.GetSingleton().LoadWWWTextureInDic(hashtable["img"].ToString(), (Texture t2d) => {
            imgBG.GetComponent<RawImage>().texture = t2d;
        });
        ArrayList picList = hashtable["banners"] as ArrayList;
        imgList = new Texture[picList.Count];
        for (int i = 0; i < picList.Count; i++)
        {
            // This per-iteration copy is needed because a for loop's variable is shared by all
            // lambdas, so each callback would otherwise read the final i.
            int index = i;
            Tools.GetSingleton().LoadWWWTextureInDic(picList[i].ToString(), (Texture t2d) => {
                imgList[index] = t2d;
                // If the cell named with this index already exists, the texture is shown at once;
                // otherwise the scroll callback picks it up from imgList.
                var img = GetRawImageToIndex(index);
                if (img != null)
                {
                    img.texture = t2d;
                }
            });
        }
        // The list is sized now, possibly before any texture has arrived.
        ChatRoomScroll.ShowList(imgList.Length);
        ChatRoomScroll.StartMove();
        for (int i = 0; i < headContent.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so childCount stays constant during
            // this loop.
            Destroy(headContent.GetChild(i).gameObject);
        }
        ArrayList list = hashtable["users"] as ArrayList;
        heads = new GameObjectPeople[list.Count];
        for (int i = 0; i < list.Count; i++)
        {
            var temp = Instantiate(userHead).transform;
            temp.SetParent(headContent);
            // SetParent keeps world scale by default, so the local scale is reset to 1.
            temp.localScale = new Vector3(1, 1, 1);
            heads[i] = temp.GetComponent<GameObjectPeople>();
            temp.GetComponent<GameObjectPeople>().Init();
            temp.GetComponent<GameObjectPeople>().SetData(list[i] as Hashtable);
        }
    }
    /// <summary>
    /// 获取图片
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    private RawImage GetRawImageToIndex(int index)
    {
        for (int i = 0; i < content.childCount; i++)
        {
            if (content.GetChild(i).name == index.ToString())
            {
                return content.GetChild(i).Find("RawImage").GetComponent<RawImage>();
            }
        }
        return null;
    }
    /// <summary>
    /// 隐藏面板
    /// </summary>
    private void HidePanel() {
        gameObject.SetActive(false);
    }
    /// <summary>
    /// 显示动画
    /// </summary>
    private void ShowAnimation() {
        
        // Both halves start off their rest positions, 500 units above and 962 below, then tween to
        // y 0 over one second with a bouncing ease.
        imgBG.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 500);
        bottomDetails.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -962);
        imgBG.GetComponent<RectTransform>().DOAnchorPosY(0, 1).SetEase(Ease.OutBounce);
        bottomDetails.GetComponent<RectTransform>().DOAnchorPosY(0, 1).SetEase(Ease.OutBounce) ;

    }

    /// <summary>
    /// 界面触发返回
    /// </summary>
    public void ViewBackKey()
    {
        HidePanel();
    }
}
