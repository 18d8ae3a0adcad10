/*
 * Tracks the SceneCharacter instances placed in the scene, keyed by their ID. LoadPlayer
 * instantiates a model asynchronously through GetAssetFromAAS, attaches and initializes a
 * SceneCharacter, parents it, starts its animation and appends it to the list. Lookups, moves and
 * unloads scan that list linearly, so with duplicate IDs the earliest entry wins. Init must run
 * before loading because it creates the list and the container object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterModelManager : MonoBehaviour
{

    /// <summary>
    /// Container object created by Init and parented under this manager.
    /// </summary>
    [SerializeField]
    private Transform m_ObjBoxCharater;             //预置模型
                                                    //玩家模型列表
    [SerializeField]
    private List<SceneCharacter> m_ListCharater;
    /// <summary>
    /// 记录下自己，减少索引
    /// </summary>
    private SceneCharacter m_Player;

    /// <summary>
    /// 初始化管理对象
    /// </summary>
    public void Init()
    {
        // Replaces the list, so calling Init again drops references to existing characters without
        // destroying them.
        m_ListCharater = new List<SceneCharacter>();
        m_ObjBoxCharater = new GameObject("ObjBoxPlayers").transform;
        m_ObjBoxCharater.transform.SetParent(transform);
    }
    /// <summary>
    /// 把玩家放到指定位置位置，自己使用
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="parent"></param>
    public SceneCharacter ChangePlayerToPos(string uid, Transform parent)
    {
        SceneCharacter result = GetCharacterOfUID(uid);
        //这个人还没有进入房间，不用管他
        if (result == null) { return null; }

        result.transform.SetParent(parent);
        result.transform.localPosition = Vector3.zero;
        result.transform.localEulerAngles = Vector3.zero;
        if (result)
        {
            // Stores the new parent's world position on the character.
            result.pos = parent.position;
        }
        return result;
    }

    /// <summary>
    /// Matches on ID just like GetCharacterOfUID and returns null when no entry matches.
    /// </summary>
    public SceneCharacter GetPlayerofIndex(string id)
    {
        for (int i = 0; i < m_ListCharater.Count; ++i)
        {
            if (m_ListCharater[i].ID == id)
            {
                return m_ListCharater[i];
            }
        }
        return null;
    }


    /// <summary>
    /// 加载角色
    /// </summary>
    /// <param name="parent"></param>
    public void LoadPlayer(string modelKey, string id, string nickName, string posId,string icon, Transform parent, InteractionPos pos, Action<SceneCharacter> callback=null)
    {

        // Completion is asynchronous. The character joins the list and the callback runs only once
        // the asset arrives; until then lookups for this id return null.
        GetAssetFromAAS.GetInstantiateObj<GameObject>(modelKey, (target) =>
        {
            var sArchitecture = target.AddComponent<SceneCharacter>();
            sArchitecture.Init(id, nickName, posId,icon);
            target.transform.SetParent(parent.transform);
            target.transform.localPosition = Vector3.zero;
            target.transform.localEulerAngles = Vector3.zero;
            // Starts the animation named by the interaction position, so the character appears
            // already in that pose.
            sArchitecture.PlayAnimation(pos.AnimName);
            // No duplicate check is made; loading the same id twice adds two entries.
            m_ListCharater.Add(sArchitecture);

            callback?.Invoke(sArchitecture);
        });
    }

    /// <summary>
    /// 去掉模型
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool UnloadPlayer(string id, out string posId)
    {
        int index = -1;
        bool result = ContainsPlayer(id, out index);
        // posId stays "" when no character has this id.
        posId = "";
        if (result)
        {
            var sArchitecture = m_ListCharater[index];
            posId = sArchitecture.PosId;
            m_ListCharater.RemoveAt(index);
            // The entry leaves the list before its GameObject is destroyed, so lookups never
            // return it afterwards.
            UnityEngine.Object.Destroy(sArchitecture.gameObject);
        }
        return result;
    }
    /// <summary>
    /// 人物玩家是否在列表
    /// </summary>
    /// <param name="id"></param>
    /// <param name="playerIndex"></param>
    /// <returns></returns>
    private bool ContainsPlayer(string id, out int playerIndex)
    {
        for (int i = 0; i < m_ListCharater.Count; ++i)
        {
            if (m_ListCharater[i].ID == id)
            {
                playerIndex = i;
                return true;
            }
        }
        playerIndex = -1;
        return false;
    }
    /// <summary>
    /// 获取所有人
    /// </summary>
    /// <returns></returns>
    public SceneCharacter[] GetAllPlayer()
    {
        // Returns a copy, so later loads and unloads do not change an array already handed out.
        return m_ListCharater.ToArray();
    }
    /// <summary>
    /// 获取角色信息
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
    public SceneCharacter GetCharacterOfUID(string uid)
    {
        for (int i = 0; i < m_ListCharater.Count; ++i)
        {
            if (m_ListCharater[i].ID == uid)
            {
                return m_ListCharater[i];
            }
        }
        return null;
    }
    /// <summary>
    /// 移除所有人物
    /// </summary>
    public void RemoveAllPlayer()
    {
        // Returns early when the list is null.
        if (m_ListCharater == null) { return; }

        for (int i = 0; i < m_ListCharater.Count; ++i)
        {
            Destroy(m_ListCharater[i].gameObject);
        }
        // Clears the list after destroying each object, so no references to destroyed characters
        // remain.
        m_ListCharater.Clear();
    }
}
