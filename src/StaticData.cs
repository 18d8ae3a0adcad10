using UnityEngine;

public class SkinSetData
{
    public string id;
    public string key;
}

/// <summary>
/// Global session state shared across scenes; it is filled after login and the room has been
/// joined.
/// </summary>
public static class StaticData
{
    /// <summary>
    /// 该用户所在的房间Id
    /// </summary>
    public static string chatRoomId;
    /// <summary>
    /// 该用户所在的场景名
    /// </summary>
    public static string sceneName;
    /// <summary>
    /// 该用户所在的场景图片路径
    /// </summary>
    public static string sceneImg;
    /// <summary>
    /// 该用户的昵称
    /// </summary>
    public static string userName;
    /// <summary>
    /// 该用户的手机号
    /// </summary>
    public static string userPhone;
    /// <summary>
    /// 该用户的Id
    /// </summary>
    public static string userId;
    /// <summary>
    /// 该用户的登陆token
    /// </summary>
    public static string token;
    /// <summary>
    /// 该用户的模型Id
    /// </summary>
    public static string modelId;
    /// <summary>
    /// 该用户的模型的素材包路径
    /// </summary>
    public static string modelKey;
    /// <summary>
    /// 该用户的模型素材包中选择模型的路径
    /// </summary>
    public static string showModelKey;

    /// <summary>
    /// 该用户是否是性别男
    /// </summary>
    public static bool isMale = false;

    /// <summary>
    /// The default ids are constants, while the default keys are mutable statics.
    /// </summary>
    public const string defaultFemaleId = "baseFemale0";
    public const string defaultMaleId = "baseMale0";
    public static string defaultFemaleKey = "defaultFemale";
    public static string defaultMaleKey = "defaultMale";
    public static string standardAnim = "standardAnim";



    public static SkinSetData skinSetData;

    public static int quitRoom = 0;

    public static bool isDebug = false;
}
