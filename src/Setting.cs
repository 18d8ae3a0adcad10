using System;

#region 角色动画数据

/// <summary>
/// 位置种类
/// </summary>
public enum PosType
{
    /// <summary>
    /// First member, so it is the value of any unset PosType.
    /// </summary>
    Normal,//普通
    Special,//特殊固定点
    Map = Normal,//the name Map.cs uses
}

/// <summary>
/// 机位类型
/// </summary>
public enum CameraPosType
{
    /// <summary>
    /// First member, so it is the value of any unset CameraPosType.
    /// </summary>
    Def,//默认
    DoubleAni,//双人动画
}

/// <summary>
/// 特殊固定点和场景动画数据
/// </summary>
[Serializable]
public struct SpecialPointAndSceneAnimData
{
    public string name;//名称
    public string stopAnim;//停止的动画Key
    public string anim;//动画Key
}

#endregion

#region 埋点

/// <summary>
/// 埋点
/// </summary>
enum BuriedPointEnum
{
    login_user_basic_info=0,//点击[用户信息确认界面 - 头像框]  参数:gender=可选 生成的形象性别:female/male/hermaphrodite
    login_choose_model=1,//点击[选择形象界面 - 头像框] 参数:gender=可选 生成的形象性别:female/male/hermaphrodite,nickname=输入的名称,
    room_room_photo_button,//点击[主界面 - 拍照按钮]
    room_room_voice,//点击[主界面 - 语音按钮]  参数:room_id=房间号,user_id=用户ID
    room_room_input,//点击[主界面 - 输入框]
    /// <summary>
    /// The explicit numbers act as checkpoints: the unnumbered members above must count up to
    /// exactly this value. Inserting a member higher up shifts every later implicit value by one,
    /// so two names can share a number with no compile error.
    /// </summary>
    room_room_action=5,//点击[主界面 - 花时角色选中]     参数:room_id=房间号 user_id=用户ID ,selected_user=动作目标用户ID(z类型)
    room_room_action_do=6,//点击[主界面 - 花时角色选中 - 送出按钮]     参数:room_id=房间号 user_id=用户ID ,selected_user=动作目标用户ID(z类型),action_name=动作ID
    room_photo_button,//点击[拍照界面 - 拍照快门按钮]   参数:photo_frame=选择滤镜值  参数:(WN.W)既无光感(频谱按钮显示) (N.N)既无光感(频谱按钮隐藏) (WN.N)有光感 (M再N体.N)镜头后效
    room_photo_cancel_button,//点击[拍照界面  - 右上角的X]   参数:photo_page_name=当前处于的拍摄界面
    room_photo_filter,//点击[拍照界面 - 切换滤镜]参数:photo_model=照片模式,user_id=用户ID,photo_frame=切换的滤镜值,(WN.W)既无光感(频谱按钮显示) (N.N)既无光感(频谱按钮隐藏) (WN.N)有光感 (M再N体.N)镜头后效,room_id=房间ID
    room_photo_save_local_button,//点击[ 拍照结果界面 - 本地保存按钮]
    room_photo_save_wechat_button,//点击[拍照结果界面 - 分享微信按钮]
    room_photo_save_qq_button,//点击[拍照结果界面 - 分享QQ按钮]
    room_photo_save_wechat_moments_button,//点击[拍照结果界面 - 分享微信朋友圈按钮]
    user_info_model_hide_button=14,//点击[用户信息界面 - 长按形象框 - 摁住1秒触发隐藏那户买文明]
    user_info_agreement, //点击[设置窗 - 用户协议]
    user_privacy,       //点击[设置窗 - 隐私条例]
    user_app_version,      //点击[设置窗 - 软件版本]
}

#endregion

#region 通用枚举

/// <summary>
/// 消息种类
/// </summary>
public enum MsgType
{
    /// <summary>
    /// Audio is pinned to 2, so 1 has no name; a 1 cast to MsgType is still a legal value that
    /// matches neither member.
    /// </summary>
    Text,//文字
    /// <summary>
    /// 语音
    /// </summary>
    Audio=2,
}
#endregion
