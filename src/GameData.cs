using System;
using UnityEngine;

/// <summary>
/// 预加载角色的数据
/// </summary>
[Serializable]
public struct PreloadPlayerData
{
    //模型关键字
    public string modelKey;

    //用户ID
    public string id;
    //位置ID
    public string posId;
    //头像
    public string icon;
    //昵称
    public string nickName;
}
#region 食谱相关

/// <summary>
/// 食谱数据
/// </summary>
[Serializable]
public struct RecipeData
{
    public int id;
    /// <summary>
    /// slotType and isMale both describe the model's sex as separate fields, so nothing here keeps
    /// them in agreement.
    /// </summary>
    public int slotType;//模型类型 0:W男 1:Ｍ女
    public int isMale;//是否是男性
    public string recipeName; //ID
    public string showName; //名称
    /// <summary>
    /// Counted in the currency that type selects, so price and type must be read together.
    /// </summary>
    public int price; //价格
    public int type;  //类型 0 爱心 1 星星
    public int rank;  //排行
    public string imgPath;  //图片路径
}

#endregion

#region 动画数据

/// <summary>
/// 动作动画偏移数据
/// </summary>
[Serializable]
public struct AnimOffset
{
    public string key;//动画的Key
    public Vector3 pos;//位置
    public Vector3 rotate;//旋转值
}
#endregion
