/*
 * Runs the chat room's 3D map and the characters placed on it. Awake asks the server for room
 * data, and OnGetRoomPlayerInfo turns the reply into queued player entries, downloads the map
 * scene, opens it additively and spawns every queued player at its interaction point. Until
 * m_NowMap is set, AddPlayer only queues players, and the map-open callback spawns that queue,
 * clears it and sets it to null. Later server events move, add, remove and animate characters by
 * matching InteractionPos.ID against string position ids. They also switch scene props between
 * their anim and stopAnim controllers and reframe the camera through ResetCamearToForward. After a
 * reconnect, OnReconnect tears the room down and GetReconnectSceneData rebuilds it.
 */
using DigitalRubyShared;
using ICSharpCode.SharpZipLib.Zip;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
/// <summary>
/// 场景数据管理
/// </summary>
public class MapManage : MonoBehaviour
{
    /// <summary>
    /// Singleton backing field, set only by the first instance whose Awake runs while it is still
    /// null.
    /// </summary>
    private static MapManage m_mapMange;
    /// <summary>
    /// 人物管理
    /// </summary>
    public CharacterModelManager m_CharacterManage;
    /// 预加载数据
    public List<PreloadPlayerData> preloadPlayerDataList;
    /// <summary>
    /// 当前地图
    /// </summary>
    public Map m_NowMap;

    /// <summary>
    /// 单例调用
    /// </summary>
    /// <returns></returns>
    public static MapManage GetInstance()
    {
        // Returns null until some MapManage has run Awake.
        return m_mapMange;
    }
    /// <summary>
    /// Set to true by PlayAnim when the local user is either participant. Nothing in this class
    /// sets it back to false.
    /// </summary>
    public static bool IsInAction { get; set; }
    /// <summary>
    /// Finds and initializes the character manager before sending the room request, so
    /// m_CharacterManage is already set when later calls use it.
    /// </summary>
    private void Awake()
    {
        // A second instance does not replace the singleton, but it still runs the rest of Awake
        // and sends its own request.
        if (m_mapMange == null)
        {
            Debug.Log("初始化MapManage管理");
            m_mapMange = this;
        }
        // Requires a child named exactly "CharacterModelManager". Find returns null otherwise, and
        // the chained GetComponent call then throws.
        m_CharacterManage = transform.Find("CharacterModelManager").GetComponent<CharacterModelManager>();
        m_CharacterManage.Init();

        //获取房间数据
        ChatSceneNetManager.GetInstance().SendGetRoomPlayerInfo(StaticData.chatRoomId);
    }
    /// <summary>
    /// 获取房间信息返回
    /// </summary>
    /// <param name="data"></param>
    public void OnGetRoomPlayerInfo(Hashtable data)
    {
        // On a failed reply the room flag quitRoom is set to 1 and the scene at build index 0 is
        // loaded, leaving the chat scene.
        if (!(bool)data["success"])
        {
            Debug.LogError("获取房间信息失败，错误：" + data["message"]);
            StaticData.quitRoom = 1;
            SceneManager.LoadScene(0);
        }
        else
        {
            // From here on, data is the inner "result" table. The select-player UI receives that
            // whole table.
            data = (Hashtable)data["result"];
            ChatSceneManager.GetSingleton().m_SelectPlayer.SetData(data);
            // The list is created only when null, so players already queued by AddPlayer before
            // this reply are kept and spawned with the rest.
            if (preloadPlayerDataList == null) preloadPlayerDataList = new List<PreloadPlayerData>();
            // Captured now because it is read later inside the map-open callback.
            string interactiveStr = data["interactive"].ToString();
            ArrayList userArray = data["users"] as ArrayList;
            // Each user entry must have modelKey, id, name, position and icon keys, or ToString
            // throws. The "position" value becomes posId and must equal some InteractionPos.ID.
            for (int i = 0; i < userArray.Count; i++)
            {
                PreloadPlayerData temp = new PreloadPlayerData();
                Hashtable user = userArray[i] as Hashtable;
                temp.modelKey = user["modelKey"].ToString();
                temp.id = user["id"].ToString();
                temp.nickName = user["name"].ToString();
                temp.posId = user["position"].ToString();
                temp.icon = user["icon"].ToString();
                preloadPlayerDataList.Add(temp);
            }

            // DownloadObj gets three callbacks in order: completion, progress (p) and download
            // failure.
            StartCoroutine(GetAssetFromAAS.DownloadObj(StaticData.sceneName, () =>
            {
                // The panel is told the download finished even when the map is not opened
                // afterwards.
                ChatRoomPanel.GetInstance().MapLoadComplete();
                // If the user has already left ChatScene, the map is not opened and the queued
                // players stay in the list.
                if (SceneManager.GetActiveScene().name != "ChatScene")
                {
                    return;
                }
                // Opened additively so the chat scene with its UI and camera stays loaded beside
                // the map.
                GetAssetFromAAS.OpenScene(StaticData.sceneName, LoadSceneMode.Additive, () =>
                {
                    //创建交互点

                    FingersCameraMove3DComponentScript.IsUserUpDown = true;

                    // The map root must be a scene object named "Map". It is reset to the origin
                    // at unit scale before the points are read from it.
                    GameObject mapgObj = GameObject.Find("Map");
                    m_NowMap = mapgObj.GetComponent<Map>();
                    m_NowMap.transform.position = Vector3.zero;
                    m_NowMap.transform.localScale = Vector3.one;
                    m_NowMap.mapName = StaticData.sceneName;
                    // Scene index 1 is taken to be the map just opened. Making it active means
                    // parentless GameObjects created later go into it, and its lighting settings
                    // apply.
                    SceneManager.SetActiveScene(SceneManager.GetSceneAt(1));
                    // Here the server's interactive string is passed in. The other calls pass an
                    // empty string to get the points already set up.
                    InteractionPos[] allInteractionPos = m_NowMap.GetInteractionInfo(interactiveStr);
                    for (int i = 0; i < allInteractionPos.Length; i++)
                    {
                        // A per-iteration copy is needed because a C# for-loop variable is shared
                        // by all closures, which would otherwise all see the final value of i.
                        int index = i;
                        allInteractionPos[index].AddClickTip(() =>
                        {
                            Debug.LogError("点击交互点:" + index);
                            OnClickTip(allInteractionPos[index].ID);
                        });
                    }
                    for (int i = 0; i < preloadPlayerDataList.Count; i++)
                    {
                        string modelKey = preloadPlayerDataList[i].modelKey;
                        string id = preloadPlayerDataList[i].id;
                        string nickName = preloadPlayerDataList[i].nickName;
                        string posId = preloadPlayerDataList[i].posId;
                        string icon = preloadPlayerDataList[i].icon;

                        // Array.Find returns null when no point has this ID, and pos.transform
                        // then throws, so every queued posId must exist on the map.
                        InteractionPos pos = System.Array.Find(allInteractionPos, (InteractionPos item) =>
                        {
                            return item.ID == posId;
                        });
                        Transform targetTrs = pos.transform;
                        // A Special point puts the player on the prop's "PlayerPos" child and
                        // gives the prop its anim controller. Otherwise, a point with a SceneAnim
                        // name starts that prop's animation while the player stands on the point's
                        // own transform.
                        if (pos.PosType == PosType.Special)
                        {
                            Animator animator = m_NowMap.GetSpecialPoint(pos.PosName).GetComponent<Animator>();
                            GetAssetFromAAS.GetObject<RuntimeAnimatorController>(m_NowMap.GetSpecialPointData(pos.PosName).anim, (anim) =>
                            {
                                animator.runtimeAnimatorController = anim;
                            });
                            // The target transform is taken at once. It does not wait for the
                            // controller load, which finishes in its own callback.
                            targetTrs = animator.transform.Find("PlayerPos");
                        }
                        else if (!string.IsNullOrEmpty(pos.SceneAnim))
                        {
                            Animator animator = m_NowMap.GetSceneAnim(pos.SceneAnim).GetComponent<Animator>();
                            GetAssetFromAAS.GetObject<RuntimeAnimatorController>(m_NowMap.GetSceneAnimData(pos.SceneAnim).anim, (anim) =>
                            {
                                animator.runtimeAnimatorController = anim;
                            });
                        }
                        // Runs when the model has loaded. Root motion is off on Special points so
                        // the animation cannot move the character away from PlayerPos.
                        m_CharacterManage.LoadPlayer(modelKey, id, nickName, posId, icon, targetTrs, pos, (target) =>
                        {
                            target.GetComponent<Animator>().applyRootMotion = pos.PosType == PosType.Special ? false : true;
                            // Only the local user's character gets the camera framing, the
                            // follow-button refocus callback, the avatar binding and removal of
                            // the background cover.
                            if (id == StaticData.userId)
                            {
                                ResetCamearToForward(target.transform);
                                ChatSceneManager.GetSingleton().m_FollowUIPlayer.AddBtnPlayerCallBack(() => { ResetCamearToForward(target.transform); });
                                ChatSceneManager.GetSingleton().m_FollowUIPlayer.SetPlayer(target.transform, icon);
                                Destroy(ChatSceneManager.GetSingleton().bg.gameObject);
                            }
                        });
                        // The point is marked occupied and its tip hidden at once, before the
                        // model finishes loading.
                        pos.IsHavePlayer = true;
                        pos.HideTip();
                    }
                    // Setting the list to null marks the queue as drained. With m_NowMap now set,
                    // AddPlayer spawns directly from then on.
                    preloadPlayerDataList.Clear();
                    preloadPlayerDataList = null;
                });
            }, (p) =>
            {
                // Download progress value p is logged and passed to the loading panel.
                Debug.LogWarning(p);
                ChatRoomPanel.GetInstance().MapLoading(p);
            }, () =>
                       {
                           // On download failure a popup is shown. Confirming it sends a quit
                           // request and returns to scene 0.
                           Debug.LogError("场景文件下载失败");
                           ChatSceneManager.GetSingleton().commonPopup.ShowPanel("房间加载失败", () =>
                           {
                               StaticData.quitRoom = 1;
                               ChatSceneNetManager.GetInstance().SendQuitRoom();
                               SceneManager.LoadScene(0);
                           });
                       }));
        }


    }
    /// <summary>
    /// 点击交互点
    /// </summary>
    /// <param name="index"></param>
    private void OnClickTip(string index)
    {
        // The point ID travels as the index argument to the network layer.
        ChatSceneNetManager.GetInstance().SendInteractive(index);
    }

    /// <summary>
    /// 切换人到指定的交互点
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="id"></param>
    public void ChangePlayeToInteractionPos(string uid, string id)
    {
        // isTouch becomes true only when the main camera, or its "PointerCamera" child, draws the
        // UI layer. When neither does, the move is skipped entirely.
        bool isTouch = false;
        if (Camera.main != null)
        {
            // x != (x & ~bit) is true exactly when the bit is set. If UI is layer 5, the bit is
            // 32, and a mask of 33 gives 33 & ~32 = 1, which differs, so the layer counts as
            // drawn.
            if (Camera.main.cullingMask != (Camera.main.cullingMask & ~(1 << LayerMask.NameToLayer("UI"))))
            {
                isTouch = true;
            }
            Transform touchCamera = Camera.main.transform.Find("PointerCamera");
            if (touchCamera != null)
            {
                int m = touchCamera.GetComponent<Camera>().cullingMask;
                if (m != (m & ~(1 << LayerMask.NameToLayer("UI"))))
                {
                    isTouch = true;
                }
            }
        }
        // Returns before any point or character is touched.
        if (!isTouch) return;
        //获取该的人物对象,获取目标位置
        SceneCharacter[] allPlayers = m_CharacterManage.GetAllPlayer();
        // Stays empty if uid matches no character, and then no old point is freed. If several
        // match, the last one wins.
        string oldId = string.Empty;
        for (int i = 0; i < allPlayers.Length; i++)
        {
            if (allPlayers[i].ID == uid)
            {
                oldId = allPlayers[i].PosId;
            }
        }
        InteractionPos[] allInteractionPos = m_NowMap.GetInteractionInfo("");
        if (!string.IsNullOrEmpty(oldId))
        {
            InteractionPos oldPos = System.Array.Find(allInteractionPos, (InteractionPos item) =>
            {
                return item.ID == oldId;
            });
            // The old point becomes free again: its tip shows and its prop animation is stopped.
            oldPos.IsHavePlayer = false;
            oldPos.ShowTip();
            StopSceneAnim(oldPos);
        }
        // The destination must exist, since pos is dereferenced right away.
        InteractionPos pos = System.Array.Find(allInteractionPos, (InteractionPos item) =>
                              {
                                  return item.ID == id;
                              });
        pos.HideTip();
        Debug.Log("点击交互点:" + pos.AnimName);
        Transform targetTrs = pos.transform;
        if (pos.PosType == PosType.Special)
        {
            Animator animator = m_NowMap.GetSpecialPoint(pos.PosName).GetComponent<Animator>();
            GetAssetFromAAS.GetObject<RuntimeAnimatorController>(m_NowMap.GetSpecialPointData(pos.PosName).anim, (anim) =>
            {
                animator.runtimeAnimatorController = anim;
            });
            targetTrs = animator.transform.Find("PlayerPos");
        }
        else if (!string.IsNullOrEmpty(pos.SceneAnim))
        {
            Animator animator = m_NowMap.GetSceneAnim(pos.SceneAnim).GetComponent<Animator>();
            GetAssetFromAAS.GetObject<RuntimeAnimatorController>(m_NowMap.GetSceneAnimData(pos.SceneAnim).anim, (anim) =>
            {
                animator.runtimeAnimatorController = anim;
            });
        }
        // The character manager moves the character to the target transform and returns it, and
        // the result is used without a null check.
        SceneCharacter player = m_CharacterManage.ChangePlayerToPos(uid, targetTrs);
        player.GetComponent<Animator>().applyRootMotion = pos.PosType == PosType.Special ? false : true;
        // The stored PosId is what PlayAnim, ResetPlayerPos, RemovePlayer and the next move use to
        // find this character's point.
        player.PosId = id;
        player.PlayAnimation(pos.AnimName);
        // Height is the point's camera height plus 0.7. For example, an m_CameraHeight of 0.6
        // gives 1.3.
        player.ResetHegiht(pos.m_CameraHeight + 0.7f);
        pos.IsHavePlayer = true;
        // For the local user the camera frames the point's transform, not the character, using the
        // point's camera height.
        if (uid == StaticData.userId)
        {
            ResetCamearToForward(pos.transform, CameraPosType.Def, pos.m_CameraHeight);
        }
    }

    /// <summary>
    /// Same spawn steps as the initial load, but without the local-user camera and UI setup. If the
    /// map is not open yet, the player is only queued.
    /// </summary>
    public void AddPlayer(string modelKey, string id, string posId, string icon, string nickName)
    {
        if (m_NowMap == null)
        {
            if (preloadPlayerDataList == null) preloadPlayerDataList = new List<PreloadPlayerData>();
            PreloadPlayerData temp = new PreloadPlayerData();
            temp.modelKey = modelKey;
            temp.id = id;
            temp.posId = posId;
            temp.icon = icon;
            temp.nickName = nickName;
            preloadPlayerDataList.Add(temp);
            return;
        }
        InteractionPos[] allInteractionPos = m_NowMap.GetInteractionInfo("");
        InteractionPos pos = System.Array.Find(allInteractionPos, (InteractionPos item) =>
                       {
                           return item.ID == posId;
                       });
        Transform targetTrs = pos.transform;
        if (pos.PosType == PosType.Special)
        {
            Animator animator = m_NowMap.GetSpecialPoint(pos.PosName).GetComponent<Animator>();
            GetAssetFromAAS.GetObject<RuntimeAnimatorController>(m_NowMap.GetSpecialPointData(pos.PosName).anim, (anim) =>
            {
                animator.runtimeAnimatorController = anim;
            });
            targetTrs = animator.transform.Find("PlayerPos");
        }
        else if (!string.IsNullOrEmpty(pos.SceneAnim))
        {
            Animator animator = m_NowMap.GetSceneAnim(pos.SceneAnim).GetComponent<Animator>();
            GetAssetFromAAS.GetObject<RuntimeAnimatorController>(m_NowMap.GetSceneAnimData(pos.SceneAnim).anim, (anim) =>
            {
                animator.runtimeAnimatorController = anim;
            });
        }
        m_CharacterManage.LoadPlayer(modelKey, id, nickName, posId, icon, targetTrs, pos, (target) =>
        {
            target.GetComponent<Animator>().applyRootMotion = pos.PosType == PosType.Special ? false : true;
        });
        pos.IsHavePlayer = true;
        pos.HideTip();
    }
    /// <summary>
    /// UnloadPlayer returns true only if the character existed, and outputs its point id. Only then
    /// is that point freed and its prop animation stopped.
    /// </summary>
    public void RemovePlayer(string id)
    {
        // A player who leaves before the map opens is dropped from the queue.
        if (preloadPlayerDataList != null) preloadPlayerDataList.RemoveAll(p => p.id == id);
        string posId;
        // m_NowMap is needed only on this branch.
        if (m_CharacterManage.UnloadPlayer(id, out posId))
        {
            InteractionPos[] allInteractionPos = m_NowMap.GetInteractionInfo("");
            //进行对应交互点的操作
            var temp = System.Array.Find(allInteractionPos, (InteractionPos item) =>
                       {
                           return item.ID == posId;
                       });
            temp.IsHavePlayer = false;
            temp.ShowTip();
            StopSceneAnim(temp);
        }
    }

    /// <summary>
    /// userKey and targetKey are animator controller keys. The position and rotation pairs are
    /// local offsets around a shared anchor placed at the target's point.
    /// </summary>
    public void PlayAnim(string userId, string targetId, string userKey, string targetKey, Vector3 userPos, Vector3 userRotate, Vector3 targetPos, Vector3 targetRotate)
    {
        if (userId == StaticData.userId || targetId == StaticData.userId)
        {
            IsInAction = true;
        }
        SceneCharacter user = m_CharacterManage.GetCharacterOfUID(userId);
        SceneCharacter target = m_CharacterManage.GetCharacterOfUID(targetId);
        InteractionPos[] allInteractionPos = m_NowMap.GetInteractionInfo("");
        // target is null when targetId is not a loaded character, and then only the user plays a
        // solo animation. The user must exist in both cases.
        if (target == null)
        {
            // The user's point is looked up inside the load callback, so it uses the PosId current
            // at that time.
            GetAssetFromAAS.GetObject<RuntimeAnimatorController>(userKey, (userAnim) =>
            {
                InteractionPos userPosTemp = System.Array.Find(allInteractionPos, (InteractionPos item) =>
                {
                    return item.ID == user.PosId;
                });
                StartCoroutine(SingleResetAnimPos(user.transform, userPosTemp));
                user.PlayAnimation(userAnim);
            });
            return;
        }
        // The target's controller is requested only after the user's arrives, so both characters
        // start playing in the same callback.
        GetAssetFromAAS.GetObject<RuntimeAnimatorController>(userKey, (userAnim) =>
        {
            GetAssetFromAAS.GetObject<RuntimeAnimatorController>(targetKey, (targetAnim) =>
            {
                //循环设置动画起始位置
                AnimOffset userOffset = new AnimOffset { key = userKey, pos = userPos, rotate = userRotate };
                AnimOffset targetOffset = new AnimOffset { key = targetKey, pos = targetPos, rotate = targetRotate };
                Transform parent = user.transform.parent;
                Transform parent2 = target.transform.parent;
                // Anchor shared by both characters. It is destroyed after three frames plus 0.6 s,
                // later than the one frame plus 0.5 s after which DoubleResetAnimPos moves each
                // character back to its own parent, so neither is destroyed with it.
                GameObject posObj = new GameObject();
                InteractionPos targetPosTemp = System.Array.Find(allInteractionPos, (InteractionPos item) =>
                  {
                      return item.ID == target.PosId;
                  });
                InteractionPos userPosTemp = System.Array.Find(allInteractionPos, (InteractionPos item) =>
                  {
                      return item.ID == user.PosId;
                  });
                // Both characters are placed relative to the target's point AnimPos and
                // AnimRotate.
                posObj.transform.position = targetPosTemp.AnimPos;
                Debug.Log("userKey: " + userKey);
                Debug.Log("targetKey: " + targetKey);
                posObj.transform.eulerAngles = targetPosTemp.AnimRotate;
                StartCoroutine(DoubleResetAnimPos(user.transform, userPosTemp, posObj, parent, userOffset));
                StartCoroutine(DoubleResetAnimPos(target.transform, targetPosTemp, posObj, parent2, targetOffset));
                StartCoroutine(DoubleResetAnimResetCam(posObj, user.transform));
                //播放动画
                user.PlayAnimation(userAnim);
                target.PlayAnimation(targetAnim);
                //停止场景动画
                StopSceneAnim(targetPosTemp);
                StopSceneAnim(userPosTemp);
            });
        });
    }

    /// <summary>
    /// Turns the animator off for one frame, then places the character under the anchor at its
    /// offset and turns the animator back on. After 0.5 s it restores the original parent and
    /// enables root motion.
    /// </summary>
    IEnumerator DoubleResetAnimPos(Transform target, InteractionPos pos, GameObject posObj, Transform parent, AnimOffset offset)
    {
        StopSceneAnim(pos);
        Animator anim = target.GetComponent<Animator>();
        anim.enabled = false;
        yield return 0;

        target.transform.SetParent(posObj.transform);
        target.transform.localPosition = offset.pos;
        target.transform.localEulerAngles = offset.rotate;
        anim.enabled = true;
        yield return new WaitForSeconds(0.5f);


        // SetParent keeps world position by default, so the character stays where the animation
        // left it.
        target.transform.SetParent(parent);
        // Root motion is turned on here even on Special points, where spawning turned it off.
        anim.applyRootMotion = true;
    }
    /// <summary>
    /// The three frames let DoubleResetAnimPos finish repositioning, which happens after one frame,
    /// before the camera frames the user with the DoubleAni offsets.
    /// </summary>
    IEnumerator DoubleResetAnimResetCam(GameObject posObj, Transform target)
    {
        yield return 0;
        yield return 0;
        yield return 0;
        ResetCamearToForward(target, CameraPosType.DoubleAni, 0.6f);
        yield return new WaitForSeconds(0.6f);
        Destroy(posObj);
    }

    /// <summary>
    /// Solo version: builds its own anchor at the point's AnimPos, zeroes the character onto it,
    /// reframes the camera a frame later, then after 0.5 s restores the parent and destroys the
    /// anchor.
    /// </summary>
    IEnumerator SingleResetAnimPos(Transform target, InteractionPos pos)
    {
        StopSceneAnim(pos);
        Animator anim = target.GetComponent<Animator>();
        anim.enabled = false;
        yield return 0;
        GameObject posObj = new GameObject();
        posObj.transform.position = pos.AnimPos;
        posObj.transform.eulerAngles = pos.AnimRotate;
        Transform parent = target.parent;

        target.transform.SetParent(posObj.transform);
        target.transform.localEulerAngles = Vector3.zero;
        target.transform.localPosition = Vector3.zero;
        anim.enabled = true;
        yield return 0;
        // The camera is refocused on whichever character plays, not only the local user.
        ResetCamearToForward(target);
        yield return new WaitForSeconds(0.5f);
        target.transform.SetParent(parent);
        Destroy(posObj);
        anim.applyRootMotion = true;
    }
    /// <summary>
    /// Mirrors the start branches but loads stopAnim. The Special check wins, and a point with
    /// neither a Special type nor a SceneAnim does nothing.
    /// </summary>
    private void StopSceneAnim(InteractionPos pos)
    {
        if (pos.PosType == PosType.Special)
        {
            Animator animator = m_NowMap.GetSpecialPoint(pos.PosName).GetComponent<Animator>();
            GetAssetFromAAS.GetObject<RuntimeAnimatorController>(m_NowMap.GetSpecialPointData(pos.PosName).stopAnim, (anim) =>
            {
                animator.runtimeAnimatorController = anim;
            });
            return;
        }
        if (!string.IsNullOrEmpty(pos.SceneAnim))
        {
            Animator animator = m_NowMap.GetSceneAnim(pos.SceneAnim).GetComponent<Animator>();
            GetAssetFromAAS.GetObject<RuntimeAnimatorController>(m_NowMap.GetSceneAnimData(pos.SceneAnim).stopAnim, (anim) =>
            {
                animator.runtimeAnimatorController = anim;
            });
        }
    }


    /// <summary>
    /// Caches Camera.main lazily. Unity's == null is also true for a destroyed camera, so a
    /// replaced main camera is fetched again.
    /// </summary>
    Camera MainCamera { get { if (mainCamera == null) { mainCamera = Camera.main; } return mainCamera; } set { mainCamera = value; } }
    Camera mainCamera;

    /// <summary>
    /// 重置相机位置到目标的正前方
    /// </summary>
    /// <param name="taget"></param>
    public void ResetCamearToForward(Transform taget, CameraPosType type = CameraPosType.Def, float height = 0.6f)
    {
        Vector3 offset = Vector3.zero;
        Vector3 offset1 = Vector3.zero;
        if (type == CameraPosType.DoubleAni)
        {
            offset = new Vector3(-2, 1, -7);
            offset1 = new Vector3(0, 0, 0.5f);
        }
        GameObject diffPosObj = new GameObject("TempObj");
        diffPosObj.transform.SetParent(taget);
        diffPosObj.transform.localPosition = new Vector3(0, height, 3.5f) + offset;
        Vector3 targetCamPos = diffPosObj.transform.position;
        diffPosObj.transform.localPosition = new Vector3(0, height, 0) + offset1;
        Vector3 targetLookPos = diffPosObj.transform.position;
        // Destroy only takes effect at the end of the frame, but both positions have already been
        // read.
        GameObject.Destroy(diffPosObj);
        // The main camera must carry a TouchCameraCtrl component.
        MainCamera.GetComponent<TouchCameraCtrl>().ResetTaget(taget, targetCamPos, targetLookPos);
    }

    /// <summary>
    /// 恢复人物到指定的位置
    /// </summary>
    internal void ResetPlayerPos()
    {
        InteractionPos[] allInteractionPos = m_NowMap.GetInteractionInfo("");
        for (int i = 0; i < allInteractionPos.Length; i++)
        {
            allInteractionPos[i].IsHavePlayer = false;
        }
        SceneCharacter[] allPlayers = m_CharacterManage.GetAllPlayer();
        for (int i = 0; i < allPlayers.Length; i++)
        {
            int posId = int.Parse(allPlayers[i].PosId);
            allPlayers[i].pos = allInteractionPos[posId].transform.position;
            allInteractionPos[posId].IsHavePlayer = true;
        }
    }

    /// <summary>
    /// Throws if no point has posId, because Find returns null.
    /// </summary>
    public string GetInteractionAnimName(string posId)
    {
        return System.Array.Find(m_NowMap.GetInteractionInfo(""), (InteractionPos item) =>
         {
             return item.ID == posId;
         }).AnimName;
    }

    /// <summary>
    /// The queue is dropped before the early returns, so it is cleared even when the manager or the
    /// map is not ready.
    /// </summary>
    public void OnReconnect()
    {
        if (preloadPlayerDataList != null)
        {
            preloadPlayerDataList.Clear();
            preloadPlayerDataList = null;
        }
        if (m_CharacterManage == null)
        {
            return;
        }
        m_CharacterManage.RemoveAllPlayer();
        if (m_NowMap == null)
        {
            return;
        }
        // Every point is freed, shows its tip and has its prop animation stopped, matching the
        // empty character set.
        InteractionPos[] allPos = m_NowMap.GetInteractionInfo("");
        foreach (var pos in allPos)
        {
            pos.IsHavePlayer = false;
            pos.ShowTip();
            StopSceneAnim(pos);
        }
    }

    /// <summary>
    /// Failure is handled as in OnGetRoomPlayerInfo. On success the room is rebuilt right away if
    /// the map is open, or only queued if it is not.
    /// </summary>
    public void GetReconnectSceneData(Hashtable data)
    {
        if (!(bool)data["success"])
        {
            Debug.LogError("获取房间信息失败，错误：" + data["message"]);
            StaticData.quitRoom = 1;
            SceneManager.LoadScene(0);
        }
        else
        {
            // With no map yet, the new list replaces any queue. The map-open callback reads this
            // field when it runs and spawns these entries.
            if (m_NowMap == null)
            {
                data = (Hashtable)data["result"];
                //重新获取并存储角色数据
                ArrayList userArray = data["users"] as ArrayList;
                preloadPlayerDataList = new List<PreloadPlayerData>();
                for (int i = 0; i < userArray.Count; i++)
                {
                    PreloadPlayerData temp = new PreloadPlayerData();
                    Hashtable user = userArray[i] as Hashtable;
                    temp.modelKey = user["modelKey"].ToString();
                    temp.id = user["id"].ToString();
                    temp.nickName = user["name"].ToString();
                    temp.posId = user["position"].ToString();
                    temp.icon = user["icon"].ToString();
                    preloadPlayerDataList.Add(temp);
                }
            }
            else
            {
                // Unlike the branch above, the select-player UI is refreshed here.
                data = (Hashtable)data["result"];
                ChatSceneManager.GetSingleton().m_SelectPlayer.SetData(data);
                ArrayList userArray = data["users"] as ArrayList;
                preloadPlayerDataList = new List<PreloadPlayerData>();
                for (int i = 0; i < userArray.Count; i++)
                {
                    PreloadPlayerData temp = new PreloadPlayerData();
                    Hashtable user = userArray[i] as Hashtable;
                    temp.modelKey = user["modelKey"].ToString();
                    temp.id = user["id"].ToString();
                    temp.nickName = user["name"].ToString();
                    temp.posId = user["position"].ToString();
                    temp.icon = user["icon"].ToString();
                    preloadPlayerDataList.Add(temp);
                }

                // Spawns everyone with the same steps as the initial load.
                InteractionPos[] allInteractionPos = m_NowMap.GetInteractionInfo("");
                for (int i = 0; i < preloadPlayerDataList.Count; i++)
                {
                    string modelKey = preloadPlayerDataList[i].modelKey;
                    string id = preloadPlayerDataList[i].id;
                    string nickName = preloadPlayerDataList[i].nickName;
                    string posId = preloadPlayerDataList[i].posId;
                    string icon = preloadPlayerDataList[i].icon;

                    InteractionPos pos = System.Array.Find(allInteractionPos, (InteractionPos item) =>
                    {
                        return item.ID == posId;
                    });
                    Transform targetTrs = pos.transform;
                    if (pos.PosType == PosType.Special)
                    {
                        Animator animator = m_NowMap.GetSpecialPoint(pos.PosName).GetComponent<Animator>();
                        GetAssetFromAAS.GetObject<RuntimeAnimatorController>(m_NowMap.GetSpecialPointData(pos.PosName).anim, (anim) =>
                        {
                            animator.runtimeAnimatorController = anim;
                        });
                        targetTrs = animator.transform.Find("PlayerPos");
                    }
                    else if (!string.IsNullOrEmpty(pos.SceneAnim))
                    {
                        Animator animator = m_NowMap.GetSceneAnim(pos.SceneAnim).GetComponent<Animator>();
                        GetAssetFromAAS.GetObject<RuntimeAnimatorController>(m_NowMap.GetSceneAnimData(pos.SceneAnim).anim, (anim) =>
                        {
                            animator.runtimeAnimatorController = anim;
                        });
                    }
                    m_CharacterManage.LoadPlayer(modelKey, id, nickName, posId, icon, targetTrs, pos, (target) =>
                    {
                        target.GetComponent<Animator>().applyRootMotion = pos.PosType == PosType.Special ? false : true;
                        if (id == StaticData.userId)
                        {
                            ResetCamearToForward(target.transform);
                            ChatSceneManager.GetSingleton().m_FollowUIPlayer.AddBtnPlayerCallBack(() => { ResetCamearToForward(target.transform); });
                            ChatSceneManager.GetSingleton().m_FollowUIPlayer.SetPlayer(target.transform, icon);
                            // bg is destroyed by the first local spawn, and Unity's null check
                            // reports a destroyed object as null, so the check stops a second
                            // Destroy.
                            if (ChatSceneManager.GetSingleton().bg != null)
                                Destroy(ChatSceneManager.GetSingleton().bg.gameObject);
                        }
                    });
                    pos.IsHavePlayer = true;
                    pos.HideTip();
                }
                // Setting the list to null again marks the queue as drained.
                preloadPlayerDataList.Clear();
                preloadPlayerDataList = null;
            }
        }
    }

    /// <summary>
    /// Reverse of StopSceneAnim: restarts the point's prop anim controller. It then sets root
    /// motion on the given animator as spawning does, off for Special points and on otherwise.
    /// </summary>
    public void ResetSceneAnim(string posId, Animator targetAnim)
    {
        InteractionPos pos = System.Array.Find(m_NowMap.GetInteractionInfo(""), (InteractionPos item) =>
                          {
                              return item.ID == posId;
                          });
        if (pos.PosType == PosType.Special)
        {
            Animator animator = m_NowMap.GetSpecialPoint(pos.PosName).GetComponent<Animator>();
            GetAssetFromAAS.GetObject<RuntimeAnimatorController>(m_NowMap.GetSpecialPointData(pos.PosName).anim, (anim) =>
            {
                animator.runtimeAnimatorController = anim;
            });
        }
        else if (!string.IsNullOrEmpty(pos.SceneAnim))
        {
            Animator animator = m_NowMap.GetSceneAnim(pos.SceneAnim).GetComponent<Animator>();
            GetAssetFromAAS.GetObject<RuntimeAnimatorController>(m_NowMap.GetSceneAnimData(pos.SceneAnim).anim, (anim) =>
            {
                animator.runtimeAnimatorController = anim;
            });
        }
        targetAnim.applyRootMotion = pos.PosType == PosType.Special ? false : true;
    }
}
