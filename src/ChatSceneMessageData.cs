/// <summary>
/// Data for one chat message in the scene.
/// </summary>
public class ChatSceneMessageData
{
    /// <summary>
    /// 消息内容
    /// </summary>
    public string msg;

    public string msgId;
    /// <summary>
    /// 当前房间id
    /// </summary>
    public int placeId;
    /// <summary>
    /// 发送用户的id
    /// </summary>
    public string userId;
    public int actionId;

}
