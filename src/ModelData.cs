/*
 * Static fields, shared by all code, hold user details (null until assigned) and a debug flag.
 */
using UnityEngine;

public class ModelData
{
    //用户名
    public static string userName;

    public static string userPhone;

    public static string userId;

    //唯一秘钥
    public static string token;

    //是否为测试模式
    public static bool isDebug = true;
}
