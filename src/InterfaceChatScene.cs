/// <summary>
/// 聊天服务器接口
/// </summary>
public static class InterfaceChatScene
{
    //-------------------------- 用于发送请求 --------------------------
    /// <summary>
    /// 获取用户信息接口
    /// </summary>
    public const string USER_INFO = "user/userInfo";
    /// <summary>
    /// 关注用户
    /// </summary>
    public const string USER_FOLLOW = "user/followUser";
    /// <summary>
    /// 进入房间接口
    /// </summary>
    public const string JOIN_ROOM_INFO = "room/joinRoom";
    /// <summary>
    /// 发送文本消息
    /// </summary>
    public const string SEND_MSG = "room/sendMsg";
    /// <summary>
    /// 发送语音消息
    /// </summary>
    public const string SEND_VOICE = "room/sendVoice";
    /// <summary>
    /// 退出房间
    /// </summary>
    public const string QUIT_ROOM = "room/quitRoom";
    /// <summary>
    /// 获取房间信息接口
    /// </summary>
    public const string GET_ROOM_INFO = "room/roomInfo";
    /// <summary>
    /// 请求撤回消息
    /// </summary>
    public const string WITHDRAW_MSG = "room/withdrawMsg";
    /// <summary>
    /// 进入交互（点击角色）
    /// </summary>
    public const string INTERACTIVE = "room/clickInteractive";
    /// <summary>
    /// 做花时动作
    /// </summary>
    public const string DO_ACTION= "room/doAction";
    /// <summary>
    /// 获取动画动作列表
    /// </summary>
    public const string GET_ANIM_LIST = "other/modelList";
    /// <summary>
    /// 自动登录接口
    /// </summary>
    public const string AUTO_LOGIN = "login/tokenLogin";

    //-------------------------- UserDataManager接收的推送 --------------------------
    /// <summary>
    /// 发送聊天消息推送
    /// </summary>
    public const string CHAT_MSG_PUSH = "<chatMsgPush>";
    /// <summary>
    /// 用户进入房间推送
    /// </summary>
    public const string USER_JOIN_ROOM = "<userJoinRoom>";
    /// <summary>
    /// 用户退出房间推送
    /// </summary>
    public const string USER_QUIT_ROOM = "<userQuitRoom>";
    /// <summary>
    /// 点击交互推送
    /// </summary>
    public const string INTERACTIVE_PUSH = "<clickInteractive>";
    /// <summary>
    /// 做花时动作推送
    /// </summary>
    public const string DO_ACTION_PUSH = "<doAction>";
    /// <summary>
    /// 断线推送
    /// </summary>
    public const string DROP_LINE = "<dropLine>";
    /// <summary>
    /// 撤回消息推送
    /// </summary>
    public const string WITHDRAW_MSG_PUSH= "<withdrawMsg>";
    /// <summary>
    /// 获取用户形象推送结果
    /// </summary>
    public const string USER_ICON_RESULT = "<userIconResult>";
    /// <summary>
    /// Push keys are wrapped in angle brackets while request routes are bare slash paths, so the
    /// two sets cannot collide. New push keys should keep the bracketed form.
    /// </summary>
    public const string ROOM_END_COUNTDOWN = "<roomEndCountdown>";
}
