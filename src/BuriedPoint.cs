/*
 * Holds a fixed set of string labels, one for each user action such as login steps, avatar choice,
 * camera use, chat and social actions, written as Chinese text. The class has no state or methods,
 * and callers read the constants by name. Because they are const, their values are copied into the
 * calling code at compile time, so changing a value needs that code rebuilt.
 */
using UnityEngine;

/// <summary>
/// Each value is distinct, so one label maps to one action; keep new values distinct too, because
/// the text, not the constant name, is what a caller passes on.
/// </summary>
public class BuriedPoint
{
    //登录界面手机号码点击下一步
    public const string LOGIN_PHONE_CHECK = "登录手机号下一步";
    //登录界面邀请码点击下一步
    public const string LOGIN_CODE_CHECK = "登录邀请码下一步";
    //请求验证码
    public const string REQUEST_VERIFICATION_CODE = "获取验证码";
    //重新获取验证码
    public const string AGAIN_VERIFICATION_CODE = "重新获取验证码";
    //输入验证码界面点击下一步
    public const string LOGIN = "登录验证码下一步";
    //性别选择界面
    public const string STE_SEX = "设置性别";
    //设置虚拟形象
    public const string SELECT_MODEL = "选择形象";
    //确定虚拟形象
    public const string SAVE_MODEL = "确认形象";
    //输入用户名的界面(加入房间)
    public const string JOIN_FAMILY = "欢迎加入";
    //用户加入房间
    public const string ENTER_THE_ROOM = "进入房间";
    //打开虚拟相机界面
    public const string OPEN_CAMERA = "打开虚拟相机";
    //点击聊天栏用户头像
    public const string CLICK_USER_HEAD = "点击聊天栏用户头像";
    //发送语音
    public const string SEND_VOICE = "发送语音";
    //输入文字聊天
    public const string INPUT_TEXT = "发送文字";
    //选择具体动作
    public const string SELECT_ACTION = "选择具体动作";
    //选择动作键
    public const string SELECT_ACTION_KEY = "选择动作键";
    // 虚拟相机拍照
    public const string CAMERA_SHOOT = "虚拟相机拍照";
    //关闭虚拟相机
    public const string CLOSE_CAMERA = "关闭虚拟相机";
    //使用滤镜
    public const string PHOTO_FILTER = "使用滤镜";
    //分享照片
    public const string SHART_PHOTO = "分享照片";
    //关注用户
    public const string FOLLOW_USER = "关注用户";
    //点赞用户
    public const string LIKE_USER = "点赞用户";
    //隐藏形象选择键
    public const string HIDE_MODEL_SELECT = "隐藏形象选择栏键";
    //打开粉丝列表
    public const string FANS_LIST = "打开粉丝列表";
    //打开关注列表
    public const string FOLLOW_LIST = "打开关注列表";
    //打开用户协议
    public const string USER_AGREEMENT = "打开用户协议";
    //隐私政策
    public const string PRIVACY_POLICY = "打开隐私政策";
    //版本信息
    public const string VERSION_INFORMATION = "打开版本信息";
    //退出账号
    public const string QUIT_ACCOUNT = "退出账号";
    //打开QQ粉丝群
    public const string QQ_GROUP = "打开QQ粉丝群";
    //点击了更换头像
    public const string HEAD_IMAGE = "点击了更换头像";
    //打开用户展示页面
    public const string OPEN_USER_DISPLAY = "打开用户展示页面";
}
