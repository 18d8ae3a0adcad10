/*
 * One member head in the chat room details list. Init finds its parts and sends clicks on both the
 * attention button and the avatar to ChangeImg. SetData then fills in the name, id, fan flag and
 * avatar, and hides the attention button. Follow results broadcast by the details panel are
 * filtered so only the matching head reacts.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public class GameObjectPeople : MonoBehaviour {

    private Button btnAttention;

    private Button btnHead;

    private Image imgBtnAttention;

    private Text txtName;

    private RawImage heatImg;

    [SerializeField]
    private Sprite sprite_1;

    [SerializeField]
    private Sprite sprite_2;

    private string icon;

    private string id;

    private string userName;

    private bool isFans;
    /// <summary>
    /// 初始化
    /// </summary>
    public void Init() {
        btnAttention = transform.Find("BtnAttention").GetComponent<Button>();
        btnAttention.onClick.AddListener(ChangeImg);
        imgBtnAttention = transform.Find("BtnAttention").GetComponent<Image>();
        txtName = transform.Find("TxtName").GetComponent<Text>();
        heatImg = transform.Find("ImgHead").GetComponent<RawImage>();
        btnHead = heatImg.GetComponent<Button>();
        btnHead.onClick.AddListener(ChangeImg);

    }
    /// <summary>
    /// 设置数据
    /// </summary>
    /// <param name="data"></param>
    public void SetData(Hashtable data) {
        userName = data["name"].ToString();
        // Without an icon, icon keeps its earlier value, which is null on a fresh head.
        if (data["icon"] != null)
        {
            icon = data["icon"].ToString();

        }
        id = data["id"].ToString();
        isFans = data["isFans"].ToString() == "1" ? true : false;
        txtName.text = userName;
        imgBtnAttention.gameObject.SetActive(false);
        Tools.GetSingleton().LoadWWWTexture(icon, SetTexture);
    }
    /// <summary>
    /// 设置头像
    /// </summary>
    private void SetTexture(Texture texture)
    {
        heatImg.texture = texture;
    }

    private void ChangeImg() {
        // Clicking your own head does nothing.
        if(StaticData.userId == id)
        {
            return;
        }
        ChatSceneManager.GetSingleton().m_UserDisplayView.ShowView(new GameObject[] { ChatSceneManager.GetSingleton().m_ChatRoomPanel.gameObject, GameObject.Find("Canvas/ScnenFollow"), ChatSceneManager.GetSingleton().m_ChatRoomDetailsPanel.gameObject}, id,3);
    }
    /// <summary>
    /// 关注回调
    /// </summary>
    /// <param name="hashtable"></param>
    public void SendFollowUserCallback(Hashtable hashtable) {
        if (!(bool)hashtable["success"])
        {
            return;
        }
        Hashtable result = hashtable["result"] as Hashtable;
        // Only results coming from page "1" that name this head's user id count; for example, a
        // follow of user 42 updates just the head whose id is "42".
        if (result["fromPage"].ToString() != "1")
            return;
        if (result["targetUserId"].ToString() != id)
            return;
        isFans = true;
        // isFans was just set, so this always picks sprite_1.
        imgBtnAttention.sprite = isFans ? sprite_1 : sprite_2;
        ChatSceneManager.GetSingleton().commonPopup.ShowPanel("关注成功",null);
    }
}
