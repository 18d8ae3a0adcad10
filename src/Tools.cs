using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using GIFHead;

/// <summary>
/// Shared helpers: event-trigger entries and picture downloads through the LoadTexture cache.
/// </summary>
public class Tools
{
    private static Tools _instance = new Tools();

    public static Tools GetSingleton()
    {
        return _instance;
    }

    //添加事件处理器
    public void AddEventTriggerEvent(UnityAction<BaseEventData> baseEvent, EventTriggerType type, EventTrigger trigger)
    {
        EventTrigger.Entry Event = new EventTrigger.Entry();
        Event.eventID = type;
        Event.callback.AddListener(baseEvent);
        if (trigger != null)
        {
            trigger.triggers.Add(Event);
        }
    }

    /// <summary>
    /// 下载网络图片，已缓存的直接返回
    /// </summary>
    public void LoadWWWTexture(string url, Action<Texture> callback)
    {
        LoadTexture.GetSingleton().LoadWWWTextureInDic(url, callback);
    }

    /// <summary>
    /// 下载网络图片，isReload 为 true 时重新下载
    /// </summary>
    public void LoadWWWTextureInDic(string url, Action<Texture> callback, bool isReload = false)
    {
        LoadTexture.GetSingleton().LoadWWWTextureInDic(url, callback, null, isReload);
    }

    /// <summary>
    /// 清除图片缓存
    /// </summary>
    public void ClearWWWTextureBuff()
    {
        LoadTexture.GetSingleton().ClearHeadOfAll();
    }
}
