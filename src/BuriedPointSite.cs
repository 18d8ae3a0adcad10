/*
 * Defines fixed text labels, one for each app screen: phone entry, invitation code, verification,
 * gender, model and info setup, room list and room, camera, filter, share, user display, personal
 * info, action picker, and the fan and follow lists. They are public constants, so callers can
 * name a screen at compile time instead of repeating its text.
 */
using UnityEngine;

public class BuriedPointSite
{
    public const string LOGIN_PHONE_CODE = "填手机号页面";
    public const string LOGIN_INVITATION_CODE = "填邀请码页面";
    public const string VERIFICATION_VIEW = "验证码页面";
    public const string SEX_VIEW = "选择性别页面";
    public const string LOGIN_MODEL = "登录选择形象页面";
    public const string LOGIN_INFO_SET = "登录设置信息页面";
    public const string ROOM_LIST = "房间列表页面";
    public const string ROOM_VIEW = "房间页面";
    public const string CAMERA_VIEW = "相机页面";
    public const string FILTER_VIEW = "滤镜页面";
    public const string SHARE_VIEW = "分享页面";
    public const string ROOM_INTRODUCE = "房间介绍页";
    public const string USER_DISPLAY = "用户展示页面";
    public const string MODEL_VIEW = "主页形象选择页面";
    public const string USER_INFO = "个人信息页面";
    public const string SELECT_ACTION_WIN = "选择动作页面";
    public const string FANS_LIST = "粉丝列表页面";
    public const string FOLLOW_LIST = "关注列表页面";
}
