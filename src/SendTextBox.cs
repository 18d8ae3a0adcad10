/*
 * Runs the chat input bar. The send button hands the field's text to ChatRoomPanel and clears it.
 * The motion button requests the animation list, opens the action picker and reports the click
 * through an analytics call and a network message. InputFieldClick and InputFieldClose tween the
 * field and buttons between two layouts over 0.5 seconds.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SendTextBox : MonoBehaviour
{
    public InputField m_InputUserMsg;
    public Button m_BtnMotion, m_BtnSend;
    bool isFocusRecord;
    private void Awake()
    {
        m_InputUserMsg = transform.Find("InputField").GetComponent<InputField>();
       
        m_BtnMotion = transform.Find("BtnMotion").GetComponent<Button>();
        m_BtnSend = transform.Find("send").GetComponent<Button>();
        m_BtnSend.onClick.AddListener(SendTalkMeassage);
        m_BtnMotion.onClick.AddListener(OnClickMotion);
       

    }



    public void InputFieldClick()
    {
        // The field narrows by 142 and both buttons slide left by the same 142; InputFieldClose
        // reverses each value.
        m_InputUserMsg.gameObject.GetComponent<RectTransform>().DOSizeDelta(new Vector2(403, 60), 0.5f);
        m_BtnMotion.GetComponent<RectTransform>().DOAnchorPosX(-197, 0.5f);
        m_BtnSend.GetComponent<RectTransform>().DOAnchorPosX(-77, 0.5f);
    }
    public void InputFieldClose()
    {
        m_InputUserMsg.gameObject.GetComponent<RectTransform>().DOSizeDelta(new Vector2(545, 60), 0.5f);
        m_BtnMotion.GetComponent<RectTransform>().DOAnchorPosX(-55, 0.5f);
        m_BtnSend.GetComponent<RectTransform>().DOAnchorPosX(65, 0.5f);
    }
    void SendTalkMeassage()
    {
        ChatRoomPanel.GetInstance().SendTalkMeassage(m_InputUserMsg.text);
        // The text is passed on as is, even when empty.
        m_InputUserMsg.text = "";
    }
    void OnClickMotion()
    {
        ChatSceneNetManager.GetInstance().SendGetAnimList();
        ChatSceneManager.GetSingleton().m_ActionPicker.ShowActionPicker();
        TalkingDataPlugin.TrackEvent("选择动作键");
        NetMngr.GetSingleton().Send("other/buriedPoint", new object[] { BuriedPointEnum.room_room_action.ToString() }, null);
        Debug.Log("点击动作");
    }
}
